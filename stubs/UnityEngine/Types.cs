// Stand-in for the Unity engine, written for this project: not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z = 0) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 back => new Vector3(0, 0, -1);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public Vector3 eulerAngles;

    public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };

    private static float Wrap(float angle) => (angle % 360 + 360) % 360;
}

public struct Color
{
    /// <summary>
    /// Red here has no channels at all, unlike Unity's opaque red.
    /// </summary>
    public static Color red => new Color();
}

// There is no scene view: gizmos draw nothing.
public static class Gizmos
{
    public static Color color;

    public static void DrawRay(Vector3 from, Vector3 direction)
    {
    }
}

public class Animator : Component
{
    private Dictionary<string, bool> bools = new();

    /// <summary>
    /// Triggers are ignored, and only bools are remembered.
    /// </summary>
    public void SetTrigger(string name)
    {
    }

    public void SetBool(string name, bool value) => bools[name] = value;

    public bool GetBool(string name) => bools.GetValueOrDefault(name);
}

public class AudioSource : Component
{
    public float volume = 1;
    public bool isPlaying { get; private set; }

    /// <summary>
    /// isPlaying stays true for good, whereas in Unity it turns false when the clip ends.
    /// </summary>
    public void Play() => isPlaying = true;
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }

    public void Play() => isPlaying = true;
}

public class Material : Object
{
}

public class Renderer : Component
{
    public Material material = new Material();
}

public static class Random
{
    private static System.Random random = new System.Random();

    public static void InitState(int seed) => random = new System.Random(seed);

    public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public struct Resolution
{
    public int width, height;
}

public static class Screen
{
    public static Resolution[] resolutions =
    {
        new Resolution { width = 1280, height = 720 },
        new Resolution { width = 1920, height = 1080 },
        new Resolution { width = 2560, height = 1440 }
    };
    public static int width, height;
    public static bool fullScreen;

    public static void SetResolution(int width, int height, bool fullscreen)
    {
        (Screen.width, Screen.height, fullScreen) = (width, height, fullscreen);
    }
}

public static class Application
{
    public static event Action quitting;

    /// <summary>
    /// Only raises the event and the process keeps running, whereas Unity would close the player.
    /// </summary>
    public static void Quit() => quitting?.Invoke();
}
