using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The start: does Unity's part. It builds the scenes (Scenes.cs), runs frames of 1/60 s of game
/// time, takes typed commands and prints the screen after each.
/// </summary>
public static class Game
{
    public const float FrameTime = 1f / 60;

    private static readonly Dictionary<string, string> _keys = new Dictionary<string, string>
    {
        ["w"] = "<Keyboard>/w", ["a"] = "<Keyboard>/a", ["s"] = "<Keyboard>/s", ["d"] = "<Keyboard>/d",
        ["up"] = "<Keyboard>/upArrow", ["down"] = "<Keyboard>/downArrow",
        ["left"] = "<Keyboard>/leftArrow", ["right"] = "<Keyboard>/rightArrow",
        ["shift"] = "<Keyboard>/leftShift", ["esc"] = "<Keyboard>/escape",
    };

    public static void Main()
    {
        Boot();
        Console.WriteLine(Screen());
        string line;
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            string answer = Run(line);
            if (answer != null) Console.WriteLine(answer);
        }
        if (!Engine.quit) Application.Quit();
    }

    /// <summary>
    /// Starts at scene 0 with a fresh engine; tests pass their own PlayerPrefs file.
    /// </summary>
    public static void Boot(string prefsPath = null)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (prefsPath != null) PlayerPrefs.Path = prefsPath;
        Engine.Reset();
        UnityEngine.Random.InitState(1);
        Engine.buildScene = Scenes.Build;
        Engine.LoadScene(0);
        Step(FrameTime);
    }

    /// <summary>
    /// Runs one command line; returns the screen, one line for a refused command, or null.
    /// </summary>
    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return null;
        string refused = words[0] switch
        {
            "click" => Click(words),
            "key" => Key(words),
            "slider" => words.Length == 2 && Number(words[1], out float value) ? SetSlider(value) : "usage: slider VALUE",
            "wait" => words.Length == 2 && Number(words[1], out float seconds) ? Step(seconds) : "usage: wait SECONDS",
            "show" => null,
            "quit" => Quit(),
            _ => "unknown command: " + words[0],
        };
        return refused ?? (Engine.quit ? null : Screen());
    }

    private static bool Number(string word, out float value) =>
        float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value >= 0;

    private static string Step(float seconds)
    {
        for (int i = (int)Math.Round(seconds / FrameTime); i > 0 && !Engine.quit; i--) Engine.Frame(FrameTime);
        // A scene loaded at the end of the last frame is shown after its first frame, as in Unity.
        if (Time.timeSinceLevelLoad == 0 && !Engine.quit) Engine.Frame(FrameTime);
        return null;
    }

    private static string Quit()
    {
        Application.Quit();
        return null;
    }

    private static T Visible<T>(string name = null) where T : Component =>
        UnityEngine.Object.FindObjectsOfType(typeof(T)).Cast<T>()
            .FirstOrDefault(c => name == null || string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase));

    // click NAME [N [GAP]]: the numbers at the end are the count and the seconds between clicks.
    private static string Click(string[] words)
    {
        var numbers = new List<float>();
        int end = words.Length;
        while (end > 2 && numbers.Count < 2 && Number(words[end - 1], out float n))
        {
            numbers.Insert(0, n);
            end--;
        }
        string name = string.Join(" ", words, 1, end - 1);
        int times = numbers.Count > 0 ? (int)numbers[0] : 1;
        float gap = numbers.Count > 1 ? numbers[1] : 0.1f;
        for (int i = 0; i < times && !Engine.quit; i++)
        {
            Button button = Visible<Button>(name);
            if (button == null) return i == 0 ? "no button " + name + " on the screen" : null;
            if (!button.interactable) return i == 0 ? name + " is disabled" : null;
            button.onClick.Invoke();
            Step(i < times - 1 ? gap : FrameTime);
        }
        return null;
    }

    // key KEYS [SECONDS]: holds the keys (joined by +) down for the time, a quarter second at first.
    private static string Key(string[] words)
    {
        float seconds = 0.25f;
        if (words.Length < 2 || words.Length > 3 || words.Length == 3 && !Number(words[2], out seconds))
            return "usage: key KEYS [SECONDS]";
        string[] paths = words[1].Split('+').Select(k => _keys.GetValueOrDefault(k.ToLowerInvariant())).ToArray();
        if (paths.Contains(null)) return "unknown key in " + words[1] + " (keys: " + string.Join(" ", _keys.Keys) + ")";
        foreach (string path in paths) InputSystem.Press(path);
        Step(Math.Max(seconds, FrameTime));
        foreach (string path in paths) InputSystem.Release(path);
        return null;
    }

    private static string SetSlider(float value)
    {
        Slider slider = Visible<Slider>();
        if (slider == null) return "no slider on the screen";
        slider.value = value;
        return Step(FrameTime);
    }

    /// <summary>
    /// One line for each active object that shows something; copies with the same line are counted.
    /// </summary>
    public static string Screen()
    {
        var lines = new List<string>();
        foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy))
        {
            var parts = new List<string>();
            foreach (Component c in g.components)
            {
                switch (c)
                {
                    case Button b:
                        parts.Add(b.interactable ? "[button]" : "[button, disabled]");
                        break;
                    case TextMeshProUGUI t:
                        parts.Add(t.text);
                        break;
                    case Slider s:
                        parts.Add($"slider {s.value:0.00}");
                        break;
                    case Image i when i.enabled:
                        parts.Add(g.GetComponent<Fade>() ? $"alpha {i.color.a:0.00}" : $"bar {i.fillAmount * 100:0}%");
                        break;
                    case SkeletonAnimation k:
                        parts.Add($"at {(Vector2)k.transform.position} scale {k.transform.localScale.x:0.00}, tracks "
                            + string.Join(" | ", Enumerable.Range(0, 4).Select(n => k.AnimationState.GetCurrent(n)?.Animation.Name ?? "-")));
                        break;
                    case SpriteRenderer r:
                        Vector3 scale = g.transform.localScale;
                        parts.Add("sprite " + (r.sprite ? r.sprite.name : "-") + (scale == Vector3.one ? "" : $" scale ({scale.x:0.00}, {scale.y:0.00})"));
                        parts.Add("order " + r.sortingOrder);
                        break;
                    case MeshRenderer m:
                        parts.Add("order " + m.sortingOrder);
                        break;
                    case Animator a when a.state != null:
                        parts.Add("animator " + a.state);
                        break;
                }
            }
            if (parts.Count > 0) lines.Add(g.name + ": " + string.Join(", ", parts));
        }
        var screen = new StringBuilder($"== scene {Engine.scene}, {Time.timeSinceLevelLoad:0.00} s ==");
        foreach (IGrouping<string, string> same in lines.GroupBy(l => l))
            screen.Append("\n  ").Append(same.Key).Append(same.Count() > 1 ? " x" + same.Count() : "");
        return screen.ToString();
    }
}
