// The start: does the engine's part. It loads the first scene (Scenes), then runs frames until Application.Quit or the
// end of standard input. Each input line is one event of the keyboard and mouse stand-in:
//   a KeyCode name (Escape, Return, BackQuote, ...)  presses and releases that key
//   click NAME                                       clicks the active object of that name (a button, a panel, ...)
//   wait SECONDS                                     lets that much game time pass
// After each event it prints the panels that are shown.
// The first argument is the scene's build mode (DEV, DEMO or RELEASE; DEV when absent). The log goes to standard output.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
    const float Frame = 1f / 30f;

    public static int Main(string[] args)
    {
        BuildMode mode = args.Length > 0 ? (BuildMode)Enum.Parse(typeof(BuildMode), args[0], true) : BuildMode.DEV;
        Scenes.Start(mode);
        Run(1f);

        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            Console.WriteLine("> " + line);
            string[] words = line.Split(new[] { ' ' }, 2);
            KeyCode key;
            if (words[0] == "wait" && words.Length > 1) Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
            else if (words[0] == "click" && words.Length > 1) Click(words[1]);
            else if (Enum.TryParse(words[0], out key)) Press(key);
            else Console.WriteLine("? a KeyCode name, click NAME or wait SECONDS");
            Console.WriteLine("  shown: " + string.Join(", ", Shown()));
        }
        return 0;
    }

    static System.Collections.Generic.IEnumerable<string> Shown()
    {
        foreach (BasePanel panel in UnityEngine.Object.FindObjectsOfType<BasePanel>())
            if (panel.IsVisible()) yield return panel.ID;
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds && !Application.quitRequested; t += Frame) EngineLoop.Step(Frame);
    }

    static void Press(KeyCode key)
    {
        InputDevice.PressKey(key);
        EngineLoop.Step(Frame);
        InputDevice.ReleaseKey(key);
        Run(0.5f);
    }

    static void Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null) Console.WriteLine("? no active object named " + name);
        else PointerDevice.Click(target);
        Run(0.5f);
    }
}
