using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SelriLia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test runs the app afresh: its own data folder, the engine reset, the hosts' settings at their
// defaults, and the app's log (stdout) captured.
public abstract class AppTest : IDisposable
{
    readonly TextWriter stdout = Console.Out;
    readonly StringWriter log = new StringWriter();
    int mark;
    protected readonly string Data = Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
    protected GameObject App;

    protected AppTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Data);
        DeviceInfo.ARKitSupported = true;
        OpenSettingsPlugin.CameraAccess = true;
        VisageTrackerNative.ClearFeaturePoints();
        UnityARSessionNativeInterface.GetARSessionNativeInterface().ResetSession();
        Console.SetOut(log);
        Engine.Reset();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(stdout);
        try { Directory.Delete(Data, true); } catch (IOException) { }
    }

    // Starts the app (again, as after a restart: the saved data stays).
    protected void Launch()
    {
        Engine.Reset();
        App = AppScene.Build();
    }

    // Started and past the splash.
    protected void ToMainMenu()
    {
        Launch();
        Wait(2.1f);
        Assert.Equal("MainMenu", Current());
    }

    protected static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }
    protected static void Wait(float seconds) => Engine.Run(seconds);

    // The app's log since the last call.
    protected string Log()
    {
        var all = log.ToString();
        var news = all.Substring(mark);
        mark = all.Length;
        return news;
    }

    // The active state of a machine: the state object under its "States".
    protected string Current(string machine = "App")
    {
        var states = Find(machine).transform.Find("States");
        var names = Children(states).Select(t => t.name.Replace("(Clone)", "")).ToArray();
        return string.Join(",", names);
    }

    static IEnumerable<Transform> Children(Transform t) =>
        Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf);

    static IEnumerable<Transform> All(Transform t) => new[] { t }.Concat(Children(t).SelectMany(All));

    // Active objects, depth first, as drawn.
    protected static IEnumerable<GameObject> Active() => UnityEngine.Object.FindObjectsOfType<Transform>()
        .Where(t => t.parent == null && t.gameObject.activeSelf).SelectMany(All).Select(t => t.gameObject);

    // The topmost active object of that name (a clone counts).
    protected static GameObject Find(string name) =>
        Active().LastOrDefault(g => g.name == name || g.name == name + "(Clone)");

    protected static T Get<T>(string name) => Find(name).GetComponent<T>();

    protected static string Text(string name)
    {
        var go = Find(name);
        return go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>().text;
    }

    // A tap on a button: its wired calls.
    protected static void Press(string name) => Get<Button>(name).onClick.Invoke();

    // A button press that changes screen, then the transition's time.
    protected static void Go(string button)
    {
        Press(button);
        Wait(1.1f);
    }

    // A message to the active object of that name, as the example's "click" does.
    protected static void Click(string name, string method, object arg = null) => Find(name).SendMessage(method, arg);

    protected void Back()
    {
        Click(Current(), "SendBackRequest");
        Wait(1.1f);
    }

    // The open dialogs' messages, oldest first.
    protected static string[] Dialogs() => Active().Where(g => g.name == "Dialog(Clone)")
        .Select(g => g.GetComponent<DialogBox>().MainText).ToArray();

    // Presses a button of the topmost dialog (whose message starts so).
    protected static void Answer(int button = 1, string message = "") =>
        Active().Last(g => g.name == "Dialog(Clone)" && g.GetComponent<DialogBox>().MainText.StartsWith(message))
            .transform.Find("Button" + button).GetComponent<Button>().onClick.Invoke();

    // A touch through the phases, a frame each, then none.
    protected static void Touch(Vector2 at, Vector2 delta, params TouchPhase[] phases)
    {
        foreach (var phase in phases)
        {
            Input.SetTouches(new UnityEngine.Touch { phase = phase, position = at, deltaPosition = phase == TouchPhase.Moved ? delta : Vector2.zero });
            Engine.Step();
        }
        Input.SetTouches();
        Engine.Step();
    }

    // A service the app bound by name in its root factory.
    protected T Service<T>(string name)
    {
        var bound = (Dictionary<string, object>)typeof(StateFactory).GetField("objectParams", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(App.GetComponent<StateFactory>());
        return (T)bound[name];
    }

    // Sets a serialized or injected field, as the engine's serializer or a factory does.
    protected static void Set(object target, string field, object value) => AppScene.Set(target, field, value);

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected.x},{expected.y},{expected.z} got {actual.x},{actual.y},{actual.z}");

    protected string DataFile(string name) => Path.Combine(Data, name);
}
