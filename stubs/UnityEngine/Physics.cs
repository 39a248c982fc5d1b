// Stand-in for the Unity engine, written for this project: not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public struct Bounds
{
    public Vector3 center;
    public Vector3 size;
    public Vector3 min => center - size * 0.5f;
    public Vector3 max => center + size * 0.5f;

    internal bool Touches(Bounds other)
    {
        for (int i = 0; i < 3; i++)
        {
            if (min[i] > other.max[i] + 0.001f || other.min[i] > max[i] + 0.001f)
            {
                return false;
            }
        }
        return true;
    }
}

// A box centred on its object.
public class Collider : Component
{
    public bool isTrigger;
    public Vector3 size;
    public Bounds bounds => new Bounds { center = transform.position, size = size };
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public float sleepThreshold;
    public bool isKinematic;

    internal void Fall(float dt, List<Collider> colliders)
    {
        velocity.y -= 9.81f * dt;
        var box = GetComponent<Collider>();
        float bottom = box.bounds.min.y;
        transform.position += velocity * dt;
        // Rests on top of a solid box that it falls into from above.
        foreach (var c in colliders.Where(c => !c.isTrigger && c.gameObject != gameObject))
        {
            // Only falling onto a top face is resolved, and sideways or upward overlaps pass
            // through, where Unity's solver would push the bodies apart.
            if (velocity.y <= 0 && bottom >= c.bounds.max.y - 0.01f && box.bounds.Touches(c.bounds))
            {
                transform.position += new Vector3(0, c.bounds.max.y - box.bounds.min.y);
                velocity.y = 0;
            }
        }
    }
}

public class Collision
{
    public Transform transform;
    public GameObject gameObject;

    internal Collision(Collider other) => (transform, gameObject) = (other.transform, other.gameObject);
}

public struct RaycastHit
{
    public Transform transform;
}

public static class Physics
{
    private static HashSet<(Collider, Collider)> touching = new();

    internal static void Step()
    {
        var colliders = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();
        foreach (var body in Object.FindObjectsOfType<Rigidbody>().Where(r => !r.isKinematic))
        {
            body.Fall(Time.deltaTime, colliders);
        }
        var bodies = colliders.Where(c => c.GetComponent<Rigidbody>()).ToHashSet();
        var now = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
        {
            for (int j = i + 1; j < colliders.Count; j++)
            {
                var (a, b) = (colliders[i], colliders[j]);
                if (a.gameObject != b.gameObject && (bodies.Contains(a) || bodies.Contains(b)) && a.bounds.Touches(b.bounds))
                {
                    now.Add((a, b));
                }
            }
        }
        foreach (var (a, b) in now.Where(p => !touching.Contains(p)))
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Send(trigger ? "OnTriggerEnter" : "OnCollisionEnter", a, b, trigger ? b : new Collision(b), trigger ? a : new Collision(a));
        }
        // Only trigger pairs get an exit message; Unity also sends OnCollisionExit and the Stay
        // messages, which never come here.
        foreach (var (a, b) in touching.Where(p => !now.Contains(p) && (p.Item1.isTrigger || p.Item2.isTrigger)))
        {
            Send("OnTriggerExit", a, b, b, a);
        }
        touching = now;
    }

    // Objects that were destroyed or switched off since the pair was found hear nothing.
    private static void Send(string message, Collider a, Collider b, object toA, object toB)
    {
        if (a.enabled && b.enabled && a.gameObject.activeInHierarchy && b.gameObject.activeInHierarchy)
        {
            a.gameObject.SendMessage(message, toA);
            b.gameObject.SendMessage(message, toB);
        }
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = default;
        float nearest = maxDistance;
        foreach (var c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
        {
            float enter = 0, exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (c.bounds.min[i] - origin[i]) / direction[i], t2 = (c.bounds.max[i] - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            // Boxes that hold the origin give enter 0 and are passed over.
            if (enter > 0 && enter <= exit && enter <= nearest)
            {
                nearest = enter;
                hitInfo.transform = c.transform;
            }
        }
        return hitInfo.transform != null;
    }
}
