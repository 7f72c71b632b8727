// The start: does the host's part for the game's scripts on the engine stand-in (stubs/). It builds
// scene "Init", then plays it from commands typed one a line on standard input (see README.md).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;
using ControlFreak2;
using UnityEngine;
using UnityEngine.SceneManagement;

// Offline unless told otherwise: the connection check goes to a closed port of this machine.
if (Environment.GetEnvironmentVariable("http_proxy") == null)
    WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
Scenes.Register();
Engine.Load("Init");
string line;
while (!Engine.Quitting && (line = Console.ReadLine()) != null)
{
    string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    try
    {
        switch (a.FirstOrDefault())
        {
            case null:
                break;
            case "wait":
                Engine.Play(Number(a[1]));
                break;
            case "key":
                CF2Input.Press(Enum.Parse<KeyCode>(a[1]));
                Engine.Frame();
                break;
            case "axis":
                CF2Input.Hold(string.Join(" ", a[1..^1]), Number(a[^1]));
                break;
            case "click":
                Click(Named(a[1]), a[2].Split('.'), a[3..]);
                break;
            case "touch":
                Engine.Touch(Named(a[1]), Named(a[2]));
                break;
            case "part":
                Engine.Part(Named(a[1]), Named(a[2]));
                break;
            case "load":
                // loads at the end of this frame; its scripts start in the next
                SceneManager.LoadScene(a[1]);
                Engine.Play(2 / 60f);
                break;
            case "look":
                Look(Named(a[1]));
                break;
            default:
                Console.WriteLine("commands: wait S, key K, axis NAME V, click OBJECT TYPE.METHOD [ARG], touch A B, part A B, load SCENE, look OBJECT");
                break;
        }
    }
    catch (Exception e)
    {
        Console.WriteLine("not understood: " + e.Message);
    }
}

static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

static GameObject Named(string name) => Engine.Named(name) ?? throw new ArgumentException("no object named " + name);

// What a UI button wired to that public method does.
static void Click(GameObject go, string[] typeMethod, string[] args)
{
    object target = typeMethod[0] == "GameObject" ? go : go.GetComponents<Component>().First(c => c.GetType().Name == typeMethod[0]);
    MethodInfo m = target.GetType().GetMethods().First(x => x.Name == typeMethod[1] && x.GetParameters().Length == args.Length);
    try
    {
        m.Invoke(target, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
    }
    catch (TargetInvocationException e)
    {
        Debug.LogException(e.InnerException);
    }
}

// The object as the Inspector shows it.
static void Look(GameObject go)
{
    Console.WriteLine($"{go.name}: {(go.activeSelf ? "active" : "inactive")}, position {go.transform.position}, rotation {go.transform.rotation}");
    foreach (Component c in go.GetComponents<Component>().Skip(1))
    {
        var fields = c.GetType().GetFields().Where(f => !f.IsStatic).Select(f => f.Name + " " + Show(f.GetValue(c)));
        string off = c is Behaviour b && !b.enabled ? " (disabled)" : "";
        Console.WriteLine($"  {c.GetType().Name}{off}: {string.Join(", ", fields)}");
    }
}

static string Show(object v) => v switch
{
    UnityEngine.Object o => o == null ? "None" : o.name,
    string s => '"' + s + '"',
    IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Show)) + "]",
    _ => v?.ToString() ?? "None",
};
