using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;
using Wikitude;

/// <summary>
/// The start: builds the scene, then reads typed input one command a line, feeds it to the input
/// stand-ins and runs the player loop. The output is the app's own log.
/// </summary>
public static class Program
{
    public static void Main()
    {
        AppScene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (words[0] == "quit") break;
            try { Command(words); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("Bad command: " + line); }
            Engine.Step();
        }
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static Vector3 V(string s)
    {
        var c = s.Split(',').Select(F).ToArray();
        return new Vector3(c[0], c[1], c[2]);
    }

    static void Command(string[] w)
    {
        switch (w[0])
        {
            case "frames": for (int i = int.Parse(w[1]); i > 0; i--) Engine.Step(); break;
            case "wait": Engine.Run(F(w[1])); break;
            case "click": Click(w[1], w[2], string.Join(" ", w.Skip(3))); break;
            case "screen": foreach (var root in Roots()) Print(root, 0); break;
            case "tap":
                var at = new Vector2(F(w[1]), F(w[2]));
                Input.SetMousePosition(at);
                Touches(at, Vector2.zero, TouchPhase.Began, TouchPhase.Ended);
                break;
            case "swipe":
                var centre = new Vector2(Screen.width / 2, Screen.height / 2);
                Touches(centre, new Vector2(F(w[1]), 0), TouchPhase.Began, TouchPhase.Moved, TouchPhase.Ended);
                break;
            case "location":
                Input.location.SetEnabledByUser(w[1] != "off");
                if (w[1] != "off") Input.location.SetLocation(F(w[1]), F(w[2]));
                break;
            case "camera": OpenSettingsPlugin.CameraAccess = w[1] == "yes"; break;
            case "arkit": DeviceInfo.ARKitSupported = w[1] == "yes"; break;
            case "plane": UnityARSessionNativeInterface.AddFloorPlane(F(w[1])); break;
            case "cloud": UnityARSessionNativeInterface.PushPointCloud(w.Skip(1).Select(V).ToArray()); break;
            case "recognize": ImageTracker.Recognize(w[1]); break;
            case "face":
                foreach (var point in w.Skip(1).Select(p => p.Split('=')))
                {
                    var gi = point[0].Split('.');
                    VisageTrackerNative.SetFeaturePoint(int.Parse(gi[0]), int.Parse(gi[1]), V(point[1]));
                }
                break;
            default: Console.WriteLine("Unknown command: " + w[0]); break;
        }
    }

    // One touch through the given phases, a frame each; the last frame has no touch.
    static void Touches(Vector2 position, Vector2 delta, params TouchPhase[] phases)
    {
        foreach (var phase in phases)
        {
            Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = phase == TouchPhase.Moved ? delta : Vector2.zero });
            if (phase == TouchPhase.Moved) position += delta;
            Engine.Step();
        }
        Input.SetTouches();
    }

    // What a button's wired call does: a message to the active object of that name (its clone
    // counts too); the topmost one, drawn last, when there are several.
    static void Click(string name, string method, string argument)
    {
        var target = Roots().SelectMany(All).LastOrDefault(t => t.name == name || t.name == name + "(Clone)");
        if (target == null)
        {
            Console.WriteLine("No active object named " + name);
            return;
        }
        if (argument.Length == 0) target.gameObject.SendMessage(method);
        else if (int.TryParse(argument, out int i)) target.gameObject.SendMessage(method, i);
        else if (float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) target.gameObject.SendMessage(method, f);
        else target.gameObject.SendMessage(method, argument);
    }

    static Transform[] Roots() =>
        UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null && t.gameObject.activeSelf).ToArray();

    static Transform[] Children(Transform t) =>
        Enumerable.Range(0, t.childCount).Select(t.GetChild).Where(c => c.gameObject.activeSelf).ToArray();

    static Transform[] All(Transform t) => new[] { t }.Concat(Children(t).SelectMany(All)).ToArray();

    // The renderer's stand-in: the active hierarchy with what each object shows.
    static void Print(Transform t, int depth)
    {
        var go = t.gameObject;
        var line = new StringBuilder(new string(' ', 2 * depth) + t.name);
        var tmp = go.GetComponent<TMP_Text>();
        var text = go.GetComponent<Text>();
        var image = go.GetComponent<Image>();
        var raw = go.GetComponent<RawImage>();
        var button = go.GetComponent<Selectable>();
        var slider = go.GetComponent<Slider>();
        var animator = go.GetComponent<Animator>();
        var camera = go.GetComponent<Camera>();
        var web = go.GetComponent<UniWebView>();
        if (tmp) line.Append(" \"" + tmp.text.Replace("\n", " ") + "\"");
        if (text) line.Append(" \"" + text.text.Replace("\n", " ") + "\"");
        if (image && image.enabled && image.sprite) line.Append(" [sprite " + image.sprite.name + "]");
        if (raw && raw.texture) line.Append(" [image " + raw.texture.width + "x" + raw.texture.height + "]");
        if (button && !button.interactable) line.Append(" (disabled)");
        if (slider) line.Append(" value=" + slider.value);
        if (go.GetComponent<Scrollbar>() is Scrollbar bar) line.Append(" value=" + bar.value);
        if (camera) line.Append(camera.enabled ? " [camera]" : " [camera off]");
        if (web) line.Append(web.Visible ? " [web view: " : " [hidden web view: ").Append(web.PageText == null ? "no page" : Regex.Match(web.PageText, "<title>(.*)</title>").Groups[1].Value).Append("]");
        if (t.localScale != Vector3.one) line.Append(" scale " + t.localScale);
        if (!(t is RectTransform) && t.localPosition != Vector3.zero) line.Append(" at " + t.position);
        bool closed = animator && t.name == "HamburgerMenu" && !animator.GetBool("Active");
        if (closed) line.Append(" (closed)");
        Console.WriteLine(line);
        if (!closed) foreach (var child in Children(t)) Print(child, depth + 1);
    }
}
