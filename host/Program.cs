using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

// Starts the game: registers the scenes, loads the first one and plays it from stdin lines.
public static class Host
{
    static readonly List<InputDevice> pads = new List<InputDevice>();
    static bool quit;

    public static int Main(string[] args)
    {
        int seedAt = Array.IndexOf(args, "--seed");
        int? seed = seedAt >= 0 ? int.Parse(args[seedAt + 1]) : (int?)null;
        string scene = args.Where((a, i) => !a.StartsWith("--") && (seedAt < 0 || i != seedAt + 1)).FirstOrDefault() ?? "SplashScreen";
        Start(scene, seed);
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // A line that cannot be carried out is reported, and the next one read.
            try { Run(line); }
            catch (Exception e) { Console.WriteLine("Cannot run '" + line + "': " + e.Message); }
        }
        // The end of input closes the game as `quit` does.
        if (!quit) Application.Close();
        return 0;
    }

    public static void Start(string scene, int? seed = null)
    {
        Engine.Reset();
        pads.Clear();
        quit = false;
        Application.quitting -= Quit;
        Application.quitting += Quit;
        if (seed != null) UnityEngine.Random.InitState(seed.Value);
        Scenes.Register();
        SceneManager.Load(scene);
    }

    static void Quit() => quit = true;

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    public static void Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        // Input is read once the scripts of the scene and of what joined have started.
        Engine.StartPending();
        switch (w[0])
        {
            case "wait":
                for (int n = (int)Math.Round(F(w[1]) * 60); n > 0 && !quit; n--) Engine.Frame(1 / 60f);
                break;
            case "join":
                pads.Add(new InputDevice(pads.Count + 1));
                UnityEngine.Object.FindObjectOfType<PlayerInputManager>()?.Join(pads[^1]);
                break;
            case "unplug":
                InputSystem.RaiseDeviceChange(pads.FirstOrDefault(p => p.number == int.Parse(w[1])) ?? throw new InvalidDataException("No gamepad " + w[1]), InputDeviceChange.Removed);
                break;
            case "quit":
                Application.Close();
                break;
            case "focus":
                Engine.Focus(w[1] == "on");
                break;
            case "key":
                Input.SetKey(Enum.Parse<KeyCode>(w[1]), w[2] == "down");
                break;
            case "show":
                Show(Lookup(w[1]));
                break;
            case "list":
                foreach (GameObject go in Engine.Live.Where(g => g.activeInHierarchy && (w.Length < 2 || g.tag == w[1])))
                    Console.WriteLine(PathOf(go) + " " + go.transform.position);
                break;
            case "place":
                Lookup(w[1]).transform.position = new Vector3(F(w[2]), F(w[3]), F(w[4]));
                break;
            default:
                int pad = int.Parse(w[0]);
                bool up = w.Length == 3 && w[2] == "up";
                Vector2? axis = w.Length == 4 ? new Vector2(F(w[2]), F(w[3])) : (Vector2?)null;
                // A pad's own player; else, as each of a scene's PlayerInputs pairs with a pad of its own,
                // the pad's turn among those that no joined pad holds (a lone one takes every pad).
                var inputs = UnityEngine.Object.FindObjectsOfType<PlayerInput>();
                var own = inputs.Where(p => p.device?.number == pad).ToList();
                var free = inputs.Where(p => p.device == null).ToList();
                var to = own.Count > 0 ? own : free.Count == 1 ? free : free.Skip(pad - 1).Take(1).ToList();
                foreach (PlayerInput p in to) p.Deliver(w[1], up, axis);
                // The UI modules that read this pad: those with no asset of their own, or with its player's.
                foreach (var ui in UnityEngine.Object.FindObjectsOfType<UnityEngine.InputSystem.UI.InputSystemUIInputModule>())
                    if (ui.actionsAsset == null || to.Any(p => p.actions == ui.actionsAsset)) ui.Process(w[1], up, axis);
                break;
        }
    }

    // An object by name or path, active or not.
    static GameObject Lookup(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject go = Engine.Live.FirstOrDefault(g => g.name == parts[0] && (parts.Length == 1 || g.transform.parent == null));
        GameObject found = parts.Length == 1 || go == null ? go : go.transform.Find(parts[1])?.gameObject;
        return found ?? throw new InvalidDataException("No object " + path);
    }

    static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

    static void Show(GameObject go)
    {
        Transform t = go.transform;
        Console.WriteLine($"{PathOf(go)}: active {go.activeSelf} (in hierarchy {go.activeInHierarchy}), position {t.position}, rotation {t.eulerAngles}, scale {t.localScale}, tag {go.tag}, layer {go.layer}");
        foreach (Component c in go.GetComponents<Component>().Where(c => !(c is Transform)))
            Console.WriteLine("  " + c.GetType().Name + ": " + string.Join(", ", Values(c)));
    }

    // The serialized fields of the game's components and the plain properties of the stand-in's.
    static IEnumerable<string> Values(Component c)
    {
        foreach (var f in Serializer.Fields(c.GetType())) yield return f.Name + "=" + Format(f.GetValue(c));
        foreach (var p in c.GetType().GetProperties().Where(p => p.DeclaringType.Assembly == typeof(Component).Assembly && p.DeclaringType != typeof(Component)
            && p.DeclaringType != typeof(UnityEngine.Object) && p.CanWrite && p.GetIndexParameters().Length == 0 && !(c is Renderer && p.Name == "material")))
            yield return p.Name + "=" + Format(p.GetValue(c));
    }

    static string Format(object v) => v switch
    {
        null => "null",
        UnityEngine.Object o => o ? o.name : "null",
        string s => "\"" + s + "\"",
        System.Collections.IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Format)) + "]",
        LayerMask m => m.value.ToString(),
        _ when !v.GetType().IsPrimitive && !v.GetType().IsEnum && Serializer.Fields(v.GetType()).Length > 0 && !(v is Vector3 || v is Color || v is Vector2 || v is Quaternion)
            => "{" + string.Join(", ", Serializer.Fields(v.GetType()).Select(f => f.Name + "=" + Format(f.GetValue(v)))) + "}",
        _ => v.ToString(),
    };
}
