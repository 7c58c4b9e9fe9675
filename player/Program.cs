// The stand-in player: it does the engine player's part and no more. It loads scene "Main", runs
// the frame loop and reads commands from standard input, one a line, until end of input or "quit":
//   click NAME     tap the button on the active GameObject named NAME, as the event system would
//   wait SECONDS   run frames at 60 per second for that long
//   pause | resume send OnApplicationPause(true|false) and OnApplicationFocus(false|true)
// After each command it prints the screen to standard output: the current panel's name, then
// "NAME: text" for every text on screen. The game's debug output goes to standard error.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Obvaria.BlipBlop;
using Obvaria.BlipBlop.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Public, so the tests drive the game through the same taps and screen as a user.
/// </summary>
public static class Program
{
    const float FRAME = 1f / 60f;

    static void Main()
    {
        Start();
        PrintScreen();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "quit": return;
                case "click": string why = Click(arg); if (why != null) Console.WriteLine(why); break;
                case "wait":
                    if (float.TryParse(arg, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds) && seconds >= 0) Run(seconds);
                    else Console.WriteLine("wait needs a number of seconds, e.g. wait 1.5");
                    break;
                case "pause": Engine.SendApplicationPause(true); break;
                case "resume": Engine.SendApplicationPause(false); break;
                default: Console.WriteLine("unknown command '" + words[0] + "' (click NAME, wait SECONDS, pause, resume, quit)"); break;
            }
            Engine.Step(FRAME);
            PrintScreen();
        }
    }

    /// <summary>
    /// Loads scene "Main" and runs its first two seconds, in which the New Game intro plays.
    /// </summary>
    public static void Start()
    {
        MainScene.Register();
        SceneManager.LoadScene("Main");
        Run(2f);
    }

    public static void Run(float seconds)
    {
        for (int i = 0, n = Mathf.RoundToInt(seconds * 60f); i < n; i++) Engine.Step(FRAME);
    }

    /// <summary>
    /// Taps the button named name; returns null, or one line saying why it could not.
    /// </summary>
    public static string Click(string name)
    {
        Button[] named = UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.gameObject.name == name).ToArray();
        Button button = named.FirstOrDefault(b => b.IsActive() && b.IsInteractable() && IsShown(b.gameObject));
        if (button != null)
        {
            // As in the engine, an exception in a click handler is logged and the game goes on.
            try { button.onClick.Invoke(); }
            catch (Exception e) { Debug.LogError(e); }
            return null;
        }
        if (named.Length == 0) return "no active button named '" + name + "'";
        if (!named.Any(b => IsShown(b.gameObject))) return "'" + name + "' is not on screen";
        return "'" + name + "' is not interactable now";
    }

    /// <summary>
    /// Active, under an enabled nearest canvas (if any) and no fully transparent canvas group.
    /// </summary>
    static bool IsShown(GameObject go)
    {
        if (!go.activeInHierarchy) return false;
        bool canvasFound = false;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            CanvasGroup group = t.GetComponent<CanvasGroup>();
            if (group != null && group.alpha <= 0f) return false;
            Canvas canvas = t.GetComponent<Canvas>();
            if (!canvasFound && canvas != null)
            {
                if (!canvas.enabled) return false;
                canvasFound = true;
            }
        }
        return true;
    }

    static void PrintScreen()
    {
        foreach (string line in Screen()) Console.WriteLine(line);
    }

    /// <summary>
    /// "== PANEL", then "NAME: text" for every text on screen.
    /// </summary>
    public static List<string> Screen()
    {
        UIController ui = UIController.instance;
        List<string> lines = new List<string> { "== " + (ui != null && ui.currentPanel != null ? ui.currentPanel.gameObject.name : "(none)") };
        foreach (Graphic g in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            string text = g is Text t ? t.text : g is TMP_Text tmp ? tmp.text : null;
            if (string.IsNullOrEmpty(text) || !g.enabled || g.color.a <= 0f || !IsShown(g.gameObject)) continue;
            // Rich-text tags are drawn, not shown, and a text on screen is printed on one line.
            text = Regex.Replace(text, "<[^>]*>", "").Replace("\n", " ");
            lines.Add(g.gameObject.name + ": " + text);
        }
        return lines;
    }
}
