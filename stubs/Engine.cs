// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the frame loop, plus
// the few calls a host needs to drive it (Engine). No rendering and no physics beyond host-made contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // As in Unity, a destroyed object equals null.
    static bool Gone(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static bool operator ==(Object a, Object b) => Gone(a) ? Gone(b) : !Gone(b) && ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    internal Object Copy() => (Object)MemberwiseClone();

    public static GameObject Instantiate(GameObject original) => Engine.Copy(original, null);
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) =>
        Engine.Copy(original, t => { t.position = position; t.rotation = rotation; });
    public static void Destroy(Object obj) { if (!Gone(obj)) Engine.doomed.Add(obj); }
    public static T FindObjectOfType<T>() where T : Object =>
        Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    public string tag = "Untagged";
    public bool activeSelf { get; private set; } = true;

    public GameObject(string name)
    {
        this.name = name;
        Add(typeof(Transform));
        Engine.objects.Add(this);
    }

    public Transform transform => (Transform)components[0];
    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) { activeSelf = value; Engine.Changed(); }
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();
    public T AddComponent<T>() where T : Component => (T)Add(typeof(T));
    public void SendMessage(string methodName, params object[] value) => Engine.Send(this, methodName, value);
    /// <summary>
    /// A name containing '/' is compared whole here, unlike Unity, where it is read as a path
    /// through the hierarchy.
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();

    Component Add(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes<RequireComponent>())
            if (!components.Any(r.type.IsInstanceOfType)) Add(r.type);
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        Engine.Changed();
        return c;
    }

    internal GameObject Clone(Transform parent, Dictionary<Object, Object> map)
    {
        var go = new GameObject(name) { tag = tag, activeSelf = activeSelf };
        Transform t = go.transform;
        map[this] = go;
        map[transform] = t;
        t.SetParent(parent);
        (t.localPosition, t.localRotation, t.localScale) = (transform.localPosition, transform.localRotation, transform.localScale);
        foreach (Component c in components.Skip(1))
        {
            // Every field is copied shallowly, private ones too, so a list in the copy is the
            // original's own list, and Copy redirects only fields that hold an engine object
            // directly; Unity copies only serialized fields and gives the copy new lists whose
            // references are remapped too.
            var n = (Component)c.Copy();
            n.gameObject = go;
            if (n is Behaviour b) b.awoken = b.live = b.started = false;
            go.components.Add(n);
            map[c] = n;
        }
        foreach (Transform child in transform) child.gameObject.Clone(t, map);
        return go;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    public bool CompareTag(string tag) => gameObject.tag == tag;
    public void SendMessage(string methodName, params object[] value) => gameObject.SendMessage(methodName, value);
}

public class Behaviour : Component
{
    bool on = true;
    internal bool awoken, live, started;
    public bool enabled { get => on; set { on = value; Engine.Changed(); } }
}

public class MonoBehaviour : Behaviour
{
    /// <summary>
    /// The first step runs even when the object is inactive, unlike Unity, which logs an error and
    /// does not start a coroutine on an inactive object.
    /// </summary>
    public void StartCoroutine(IEnumerator routine) => Engine.Run(new Routine { owner = this, it = routine });
    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Engine.routines.Add(new Routine { owner = this, invoke = methodName, next = Time.time + time, rate = repeatRate });
    public static void print(object message) => Debug.Log(message);
}

public sealed class Transform : Component, IEnumerable
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Vector3 localScale = Vector3.one;
    Transform up_;
    readonly List<Transform> children = new List<Transform>();

    public Transform parent => up_;
    public int childCount => children.Count;
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    public Vector3 up => rotation * Vector3.up;

    /// <summary>
    /// Parent scale is ignored: world position is the parent's position plus its rotation applied
    /// to localPosition, unlike Unity, where the parents' localScale also scales it.
    /// </summary>
    public Vector3 position
    {
        get => up_ == null ? localPosition : up_.position + up_.rotation * localPosition;
        set => localPosition = up_ == null ? value : Quaternion.Inverse(up_.rotation) * (value - up_.position);
    }

    public Quaternion rotation
    {
        get => up_ == null ? localRotation : up_.rotation * localRotation;
        set => localRotation = up_ == null ? value : Quaternion.Inverse(up_.rotation) * value;
    }

    // Keeps the world position and rotation, as Unity's SetParent does by default.
    public void SetParent(Transform p)
    {
        (Vector3 pos, Quaternion rot) = (position, rotation);
        up_?.children.Remove(this);
        up_ = p;
        p?.children.Add(this);
        (position, rotation) = (pos, rot);
        Engine.Changed();
    }

    public void Translate(Vector3 translation) => position += rotation * translation;
    public void LookAt(Vector3 worldPosition)
    {
        Vector3 f = worldPosition - position;
        if (f.magnitude > 0)
            rotation = Quaternion.Euler((float)(-Math.Asin(f.y / f.magnitude) * 180 / Math.PI), (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI), 0);
    }
}

class Routine
{
    public MonoBehaviour owner;
    public IEnumerator it;
    public string invoke;
    public float next, rate;
    public int frame;
}

public static class Time
{
    public static float time { get; internal set; }
    public static float deltaTime { get; internal set; }
    public static float timeScale = 1;
    public static int frameCount { get; internal set; }
}

public static class Application
{
    public static int targetFrameRate;
    public static void Quit() { Debug.Log("Application quit"); Engine.Quitting = true; }
}

public static class Debug
{
    public static void Log(object message) => Engine.Log(message?.ToString());
    public static void LogException(Exception exception) => Engine.Log(exception.GetType().Name + ": " + exception.Message);
}

/// <summary>The host's side: scenes, frames, contacts; and the engine's own bookkeeping.</summary>
public static class Engine
{
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<Object> doomed = new List<Object>();
    internal static readonly List<Routine> routines = new List<Routine>();
    internal static readonly List<Action> later = new List<Action>();
    internal static string nextScene;
    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static readonly List<(GameObject, GameObject)> contacts = new List<(GameObject, GameObject)>();
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    static bool loading;
    static double clock, fixedClock;

    /// <summary>Every log line so far, each after the game time at which it was written.</summary>
    public static readonly List<string> Logs = new List<string>();
    public static bool Quitting { get; internal set; }

    public static void Scene(string name, Action build) => scenes[name] = build;
    public static void Resource(string name, Object asset) => Resources.assets[name] = asset;

    /// <summary>Takes an object and its children out of the scene, as a prefab is.</summary>
    public static GameObject Prefab(GameObject go)
    {
        objects.Remove(go);
        foreach (Transform child in go.transform) Prefab(child.gameObject);
        return go;
    }

    /// <summary>Finds a scene object by name, inactive ones too.</summary>
    public static GameObject Named(string name) => objects.FirstOrDefault(o => o.name == name);

    public static void Load(string name)
    {
        foreach (GameObject go in objects.ToArray()) Remove(go);
        routines.Clear();
        contacts.Clear();
        loading = true;
        if (scenes.TryGetValue(name, out Action build)) build();
        loading = false;
        Log("Loaded scene " + name);
        Sync();
    }

    public static void Touch(GameObject a, GameObject b)
    {
        contacts.Add((a, b));
        Collide(a, b, "OnCollisionEnter");
    }

    public static void Part(GameObject a, GameObject b)
    {
        contacts.Remove((a, b));
        Collide(a, b, "OnCollisionExit");
    }

    // Frames a second: Application.targetFrameRate, 60 where unset.
    static int Rate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

    public static void Play(float seconds)
    {
        for (int i = (int)Math.Round(seconds * Rate); i > 0; i--) Frame();
    }

    public static void Frame()
    {
        Time.frameCount++;
        Action[] due = later.ToArray();
        later.Clear();
        foreach (Action a in due) a();
        Sync();
        foreach (Behaviour b in Live())
            if (b.live && !b.started)
            {
                b.started = true;
                if (Call(b, "Start") is IEnumerator e) ((MonoBehaviour)b).StartCoroutine(e);
            }
        double now = clock + Time.timeScale / (double)Rate;
        while (fixedClock + 0.02 <= now + 1e-9)
        {
            fixedClock += 0.02;
            (Time.time, Time.deltaTime) = ((float)fixedClock, 0.02f);
            Each("FixedUpdate");
            foreach ((GameObject a, GameObject b) in contacts.ToArray()) Collide(a, b, "OnCollisionStay");
        }
        clock = now;
        (Time.time, Time.deltaTime) = ((float)clock, Time.timeScale / Rate);
        Each("Update");
        foreach (Routine r in routines.ToArray())
        {
            if (!routines.Contains(r) || Time.time < r.next || r.frame == Time.frameCount) continue;
            if (r.invoke == null) Step(r);
            else { r.frame = Time.frameCount; r.next += r.rate; Call(r.owner, r.invoke); }
        }
        foreach (Object o in doomed.ToArray()) Remove(o);
        doomed.Clear();
        if (nextScene != null) { string s = nextScene; nextScene = null; Load(s); }
    }

    internal static void Log(string message)
    {
        string line = $"[{Time.time:F2}] {message}";
        Logs.Add(line);
        Console.WriteLine(line);
    }

    internal static void Changed() { if (!loading) Sync(); }

    // Awake once when first active, OnEnable/OnDisable on each change; an inactive object's coroutines stop.
    static void Sync()
    {
        foreach (GameObject go in objects.ToArray())
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray())
            {
                bool active = go.activeInHierarchy && !b.destroyed;
                if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
                if (active && b.enabled != b.live) { b.live = b.enabled; Call(b, b.live ? "OnEnable" : "OnDisable"); }
                if (!active && b.live) { b.live = false; Call(b, "OnDisable"); }
                if (!active) routines.RemoveAll(r => r.owner == b && r.invoke == null);
            }
    }

    static Behaviour[] Live() => objects.ToArray().SelectMany(o => o.components.OfType<Behaviour>()).Where(b => b.live).ToArray();

    static void Each(string method)
    {
        foreach (Behaviour b in Live())
            if (b.live && b.started) Call(b, method);
    }

    static void Collide(GameObject a, GameObject b, string method)
    {
        // Contacts come only from the host and need no collider or Rigidbody, unlike Unity, where
        // both objects need colliders and one of them a Rigidbody.
        foreach ((GameObject self, GameObject other) in new[] { (a, b), (b, a) })
            if (self.activeInHierarchy)
                foreach (Behaviour s in self.components.OfType<Behaviour>().ToArray())
                    Call(s, method, new Collision { transform = other.transform });
    }

    internal static void Run(Routine r)
    {
        routines.Add(r);
        Step(r);
    }

    static void Step(Routine r)
    {
        r.frame = Time.frameCount;
        bool more;
        try { more = r.it.MoveNext(); }
        catch (Exception e) { Debug.LogException(e); more = false; }
        if (!more) routines.Remove(r);
        else r.next = r.it.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
    }

    static MethodInfo Method(Type type, string name, int count)
    {
        if (!methods.TryGetValue((type, name, count), out MethodInfo m))
            methods[(type, name, count)] = m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
        return m;
    }

    // Calls a script's method by name, private ones too; what it throws is logged and the frame goes on.
    static object Call(object target, string name, params object[] args)
    {
        try { return Method(target.GetType(), name, args.Length)?.Invoke(target, args); }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
    }

    internal static void Send(GameObject go, string name, object[] args)
    {
        MonoBehaviour[] to = go.components.OfType<MonoBehaviour>().Where(b => Method(b.GetType(), name, args.Length) != null).ToArray();
        foreach (MonoBehaviour b in to) Call(b, name, args);
        if (to.Length == 0) Debug.Log("SendMessage " + name + " has no receiver!");
    }

    // A copy with its children and components, whose references into the copied hierarchy point at the copies.
    internal static GameObject Copy(GameObject original, Action<Transform> place)
    {
        var map = new Dictionary<Object, Object>();
        bool was = loading;
        loading = true;
        GameObject go = original.Clone(null, map);
        foreach (Component c in map.Values.OfType<Component>())
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
        go.name = original.name + "(Clone)";
        place?.Invoke(go.transform);
        loading = was;
        Changed();
        return go;
    }

    static void Remove(Object o)
    {
        if (o is GameObject go)
        {
            foreach (Transform child in go.transform) Remove(child.gameObject);
            objects.Remove(go);
            contacts.RemoveAll(c => c.Item1 == go || c.Item2 == go);
            go.components.ForEach(Drop);
            go.transform.SetParent(null);
        }
        else if (o is Component c) { c.gameObject.components.Remove(c); Drop(c); }
        o.destroyed = true;
    }

    static void Drop(Component c)
    {
        c.destroyed = true;
        if (c is Behaviour b) b.live = false;
        routines.RemoveAll(r => r.owner == c);
    }
}
