// Stand-in for the Unity engine, written for this project: not Unity's code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private string ownName;
    internal bool destroyed;

    public string name { get => (this as Component)?.gameObject.ownName ?? ownName; set => ownName = value; }

    public static implicit operator bool(Object o) => o != null && !o.destroyed;

    public static void Destroy(Object o)
    {
        // Destruction takes effect at once here, and only GameObjects are accepted; Unity can also
        // destroy a component, and it delays destruction until the end of the frame.
        var g = (GameObject)o;
        g.transform.Siblings.Remove(g.transform);
        foreach (var d in g.Tree(false).ToList())
        {
            d.destroyed = true;
            d.components.ForEach(c => c.destroyed = true);
        }
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        var copy = Copy(original, map);
        // Fields that point inside the original point at their copies.
        foreach (var c in map.Values.OfType<Component>())
        {
            foreach (var f in c.GetType().GetFields(Members))
            {
                if (f.GetValue(c) is Object o && map.TryGetValue(o, out var n))
                {
                    f.SetValue(c, n);
                }
            }
        }
        copy.transform.parent = null;
        Transform.roots.Add(copy.transform);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        copy.Tree(true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList().ForEach(b => b.Wake());
        return copy;
    }

    private static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        var g = (GameObject)(map[original] = (Object)original.MemberwiseClone());
        g.components = original.components.Select(c => (Component)(map[c] = (Object)c.MemberwiseClone())).ToList();
        g.components.ForEach(c => c.gameObject = g);
        g.transform.children = original.transform.children.Select(t => Copy(t.gameObject, map).transform).ToList();
        return g;
    }

    public static T[] FindObjectsOfType<T>() => GameObject.Live().SelectMany(g => g.components).OfType<T>().ToArray();

    public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
}

public class GameObject : Object
{
    internal List<Component> components = new();
    internal bool kept;

    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;
    public bool activeInHierarchy => activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public Transform transform => (Transform)components[0];

    public GameObject(string name)
    {
        this.name = name;
        AddComponent<Transform>();
        Transform.roots.Add(transform);
    }

    internal static IEnumerable<GameObject> Live() => Transform.roots.SelectMany(t => t.gameObject.Tree(true));

    // Itself and its children, in order; objects under an inactive one are left out when asked.
    internal IEnumerable<GameObject> Tree(bool activeOnly)
    {
        var all = transform.children.SelectMany(t => t.gameObject.Tree(activeOnly)).Prepend(this);
        return activeOnly && !activeSelf ? Enumerable.Empty<GameObject>() : all;
    }

    /// <summary>
    /// Only the flag changes here, and no OnEnable or OnDisable is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        components.Add(c);
        if (c is MonoBehaviour b && activeInHierarchy)
        {
            b.Wake();
        }
        return c;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    public static GameObject[] FindGameObjectsWithTag(string tag) => Live().Where(g => g.tag == tag).ToArray();

    public void SendMessage(string methodName, object value)
    {
        foreach (var b in components.OfType<MonoBehaviour>().ToList())
        {
            b.Call(methodName, value);
        }
    }
}

public class Component : Object
{
    public bool enabled = true;
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T[] GetComponentsInChildren<T>() => gameObject.Tree(true).SelectMany(g => g.components).OfType<T>().ToArray();
}

public class Transform : Component
{
    internal static List<Transform> roots = new();
    internal Transform parent;
    internal List<Transform> children = new();

    public Vector3 localPosition;
    public Quaternion rotation;

    public Vector3 position
    {
        // World position is the sum of the parent offsets and ignores rotation and scale, both of
        // which Unity applies.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }
    internal List<Transform> Siblings => parent == null ? roots : parent.children;

    public void SetParent(Transform parent)
    {
        var world = position;
        Siblings.Remove(this);
        this.parent = parent;
        Siblings.Add(this);
        position = world;
    }

    public Transform GetChild(int index) => children[index];

    /// <summary>
    /// Moves in world space, whereas Unity's Translate moves along the object's own axes by
    /// default.
    /// </summary>
    public void Translate(Vector3 translation) => position += translation;
}

public class MonoBehaviour : Component
{
    private static List<(MonoBehaviour owner, IEnumerator routine)> routines = new();
    internal bool started;

    internal void Call(string methodName, params object[] args)
    {
        GetType().GetMethods(Members).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length)?.Invoke(this, args);
    }

    internal void Wake()
    {
        Call("Awake");
        Call("OnEnable");
    }

    public void StartCoroutine(IEnumerator routine)
    {
        if (routine.MoveNext())
        {
            routines.Add((this, routine));
        }
    }

    public void StopAllCoroutines() => routines.RemoveAll(r => r.owner == this);

    internal static void RunCoroutines()
    {
        foreach (var r in routines.ToList().Where(routines.Contains))
        {
            bool waiting = r.routine.Current is WaitForSeconds w && Time.time < w.end;
            if (!r.owner.gameObject.activeInHierarchy || !waiting && !r.routine.MoveNext())
            {
                routines.Remove(r);
            }
        }
    }
}

public class WaitForSeconds
{
    internal float end;

    public WaitForSeconds(float seconds) => end = Time.time + seconds;
}

public static class Time
{
    public static float timeScale = 1;
    public static float fixedDeltaTime = 0.02f;
    public static float deltaTime;
    public static float time;

    // One frame of the engine's player loop.
    public static void Frame()
    {
        // Every frame is exactly one fixed step of fixedDeltaTime scaled by timeScale; in Unity
        // the frame length varies, and FixedUpdate may run zero or several times in a frame.
        deltaTime = fixedDeltaTime * timeScale;
        time += deltaTime;
        if (deltaTime > 0)
        {
            Run("FixedUpdate");
            Physics.Step();
        }
        Run("Update");
        MonoBehaviour.RunCoroutines();
        Input.down.Clear();
    }

    // Scripts new since the last call get Start first.
    private static void Run(string message)
    {
        var scripts = Object.FindObjectsOfType<MonoBehaviour>();
        // Start is called on disabled scripts too, which Unity skips until they are enabled.
        foreach (var b in scripts.Where(b => !b.started))
        {
            b.started = true;
            b.Call("Start");
        }
        foreach (var b in scripts.Where(b => b.enabled && b.gameObject.activeInHierarchy))
        {
            b.Call(message);
        }
    }
}

public enum KeyCode
{
    Space, E, Keypad1, Escape, LeftArrow, RightArrow
}

public static class Input
{
    internal static HashSet<KeyCode> down = new();
    private static HashSet<KeyCode> held = new();

    // Pressed in the next frame and held until the next call.
    public static void SetKeys(params KeyCode[] keys)
    {
        down = new HashSet<KeyCode>(keys);
        held = new HashSet<KeyCode>(keys);
    }

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);

    /// <summary>
    /// The axis name is ignored: any name reads the arrow keys, and there is none of the smoothing
    /// that Unity's axes have.
    /// </summary>
    public static float GetAxis(string axisName) => held.Contains(KeyCode.RightArrow) ? 1 : held.Contains(KeyCode.LeftArrow) ? -1 : 0;
}
