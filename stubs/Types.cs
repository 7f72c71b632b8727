// Stand-in for Unity's value types, components, PlayerPrefs and Resources: the members the scripts
// call, doing the plain work.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v / v.magnitude * max : v;
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Quaternion
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    // Degrees, applied z first, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
    static Quaternion Axis(float ax, float ay, float az, float degrees)
    {
        float s = (float)Math.Sin(degrees * Math.PI / 360);
        return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(degrees * Math.PI / 360));
    }

    internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
        return new Vector3(r.x, r.y, r.z);
    }
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2}, {3:F2})", x, y, z, w);
}

public struct Color
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color yellow => new Color(1, 0.92f, 0.016f);
    public static Color red => new Color(1, 0, 0);
    public static Color grey => new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// Components are compared exactly here, whereas Unity's Color equality treats colors within a
    /// tiny distance of each other as equal.
    /// </summary>
    public static bool operator ==(Color x, Color y) => (x.r, x.g, x.b, x.a) == (y.r, y.g, y.b, y.a);
    public static bool operator !=(Color x, Color y) => !(x == y);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public static class Mathf
{
    public static float Floor(float f) => (float)Math.Floor(f);
}

public static class Random
{
    static System.Random random = new System.Random();
    public static void InitState(int seed) => random = new System.Random(seed);
    public static int Range(int min, int max) => random.Next(min, max);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public enum KeyCode { C, Space }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    internal readonly Type type;
    public RequireComponent(Type requiredComponent) => type = requiredComponent;
}

public class HideInInspector : Attribute { }

/// <summary>Kept in a file beside the running program, so what one run saves the next run reads.</summary>
public static class PlayerPrefs
{
    static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
    static Dictionary<string, string> prefs;
    static Dictionary<string, string> Prefs => prefs ??= File.Exists(file)
        ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

    public static bool HasKey(string key) => Prefs.ContainsKey(key);
    public static float GetFloat(string key) => Prefs.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : 0;
    public static void SetFloat(string key, float value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
    /// <summary>
    /// Every set rewrites the whole file at once, whereas Unity keeps changes in memory until
    /// PlayerPrefs.Save or a normal quit.
    /// </summary>
    public static void SetString(string key, string value) { Prefs[key] = value; Save(); }
    public static void DeleteAll() { Prefs.Clear(); Save(); }
    static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "\t" + p.Value));
}

public static class Resources
{
    internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
    public static ResourceRequest LoadAsync(string path) => new ResourceRequest(assets.GetValueOrDefault(path));
}

/// <summary>Its progress rises over four frames; then it is done, with the asset (null for an unknown name).</summary>
public class ResourceRequest
{
    readonly int start = Time.frameCount;
    readonly Object found;
    internal ResourceRequest(Object found) => this.found = found;
    public float progress => Math.Min(1, (Time.frameCount - start) / 4f);
    public bool isDone => progress >= 1;
    public Object asset => isDone ? found : null;
}

public class Collision
{
    public Transform transform;
}

public class Collider : Component
{
    public bool enabled = true;
}

public class CapsuleCollider : Collider
{
    public float height = 2;
}

public class BoxCollider : Collider { }

/// <summary>Nothing moves it: AddForce only adds to its velocity.</summary>
public class Rigidbody : Component
{
    public Vector3 velocity;
    /// <summary>
    /// Unlike Unity's default ForceMode.Force, which divides by mass and scales by the physics time
    /// step, the force here becomes velocity unchanged, so a force of (0,5,0) reads back as
    /// velocity (0,5,0).
    /// </summary>
    public void AddForce(Vector3 force) => velocity += force;
}

public class AudioClip : Object { }

/// <summary>Plays nothing: each sound is one log line naming the object and the clip.</summary>
public class AudioSource : Behaviour
{
    public float pitch = 1;
    public AudioClip clip;
    public void Play() => Debug.Log(name + " plays " + clip?.name);
    public void PlayOneShot(AudioClip clip) => Debug.Log(name + " plays " + clip?.name);
}

public class Animator : Behaviour
{
    public readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
    public void SetBool(string name, bool value) => parameters[name] = value;
    public bool GetBool(string name) => parameters.GetValueOrDefault(name);
    /// <summary>
    /// The trigger stays true until overwritten, whereas in Unity a trigger resets once a
    /// transition consumes it.
    /// </summary>
    public void SetTrigger(string name) => parameters[name] = true;
}

public class Material : Object { }

public class SkinnedMeshRenderer : Component
{
    public Material material;
}
