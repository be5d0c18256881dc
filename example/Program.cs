// The start: does the engine's part. It loads the first scene (Scenes), then runs frames until Application.Quit or the
// end of standard input, and quits as the engine does (OnApplicationQuit, then every object destroyed). Each input line
// is one event of the keyboard and mouse stand-in:
//   a KeyCode name (Escape, Return, BackQuote, ...)  presses and releases that key
//   click NAME                                       clicks the active object of that name (a button, a panel, ...)
//   wait SECONDS                                     lets that much game time pass
//   set NAME VALUE                                   moves a slider to VALUE (0..1), picks a dropdown's option by its
//                                                    text, or types VALUE into an input field, as the player would
//   read NAME                                        prints what that object shows (its text, value or option)
// After each event it prints the panels that are shown.
// The first argument is the scene's build mode (DEV, DEMO or RELEASE; DEV when absent). The log goes to standard output.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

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
            else if (words[0] == "set" && words.Length > 1) SetValue(words[1]);
            else if (words[0] == "read" && words.Length > 1) Console.WriteLine("  " + words[1] + ": " + Read(GameObject.Find(words[1])));
            else if (Enum.TryParse(words[0], out key)) Press(key);
            else Console.WriteLine("? a KeyCode name, click NAME, wait SECONDS, set NAME VALUE or read NAME");
            Console.WriteLine("  shown: " + string.Join(", ", Shown()));
        }
        // The end of input closes the game as the engine does on quit (a no-op when the game has quit itself).
        Application.Quit();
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

    static void SetValue(string nameAndValue)
    {
        string[] words = nameAndValue.Split(new[] { ' ' }, 2);
        GameObject target = GameObject.Find(words[0]);
        string value = words.Length > 1 ? words[1] : "";
        if (target == null) Console.WriteLine("? no active object named " + words[0]);
        else if (target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        else if (target.GetComponent<Dropdown>() != null)
        {
            Dropdown dropdown = target.GetComponent<Dropdown>();
            int index = dropdown.options.FindIndex(o => string.Equals(o.text, value, StringComparison.OrdinalIgnoreCase));
            if (index < 0) Console.WriteLine("? options: " + string.Join(", ", dropdown.options.ConvertAll(o => o.text)));
            else dropdown.value = index;
        }
        else if (target.GetComponent<TMPro.TMP_InputField>() != null) target.GetComponent<TMPro.TMP_InputField>().text = value;
        else Console.WriteLine("? " + words[0] + " is no slider, dropdown or input field");
        Run(0.5f);
    }

    static string Read(GameObject target)
    {
        if (target == null) return "? no active object of that name";
        if (target.GetComponent<Text>() != null) return target.GetComponent<Text>().text;
        if (target.GetComponent<TMPro.TextMeshProUGUI>() != null) return target.GetComponent<TMPro.TextMeshProUGUI>().text;
        if (target.GetComponent<Slider>() != null) return target.GetComponent<Slider>().value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (target.GetComponent<Dropdown>() != null)
        {
            Dropdown dropdown = target.GetComponent<Dropdown>();
            return dropdown.options.Count > 0 ? dropdown.options[dropdown.value].text : "";
        }
        if (target.GetComponent<TMPro.TMP_InputField>() != null) return target.GetComponent<TMPro.TMP_InputField>().text;
        return target.GetComponentInChildren<Text>() != null ? target.GetComponentInChildren<Text>().text : "(nothing to read)";
    }

    static void Click(string name)
    {
        GameObject target = GameObject.Find(name);
        if (target == null) Console.WriteLine("? no active object named " + name);
        else PointerDevice.Click(target);
        Run(0.5f);
    }
}
