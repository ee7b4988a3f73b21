// Stand-in for the screen and the hands of a player: the commands that the host loop reads between
// frames (click, type, key, axis, wait, show, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class ConsoleDevice
    {
        /// <summary>Runs one command; answers how many frames to run after it, or -1 to end.</summary>
        public static int Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return 0;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string command = parts[0].ToLowerInvariant();
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (command)
            {
                case "quit": return -1;
                case "wait":
                    int frames;
                    return int.TryParse(rest, out frames) ? Math.Max(0, frames) : 1;
                case "key": Input.Press(rest); return 1;
                case "axis":
                {
                    string[] a = rest.Split(' ');
                    float value;
                    if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) Input.SetAxis(a[0], value);
                    else Console.Out.WriteLine("usage: axis NAME VALUE");
                    return 1;
                }
                case "click": Click(rest); return 1;
                case "type":
                {
                    string[] a = rest.Split(new[] { ' ' }, 2);
                    Type(a[0], a.Length > 1 ? a[1] : "");
                    return 1;
                }
                case "show": Show(rest); return 0;
                default:
                    Console.Out.WriteLine("unknown command: " + command + " (click, type, key, axis, wait, show, quit)");
                    return 0;
            }
        }

        static IEnumerable<GameObject> Named(string name)
        {
            return Host.SceneObjects().Where(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Clicks the active Button or Toggle of that name.</summary>
        public static bool Click(string name)
        {
            foreach (GameObject go in Named(name))
            {
                var button = go.GetComponent<Button>();
                if (button != null && button.enabled && button.interactable) { button.onClick.Invoke(); return true; }
                var toggle = go.GetComponent<Toggle>();
                if (toggle != null && toggle.enabled && toggle.interactable) { toggle.isOn = !toggle.isOn; return true; }
            }
            Console.Out.WriteLine("no active button named " + name);
            return false;
        }

        /// <summary>Types text into the active input field of that name.</summary>
        public static bool Type(string name, string text)
        {
            foreach (GameObject go in Named(name))
            {
                var field = go.GetComponent<InputField>();
                if (field != null) { field.text = text; field.onEndEdit.Invoke(text); return true; }
                var tmp = go.GetComponent<TMPro.TMP_InputField>();
                if (tmp != null) { tmp.text = text; tmp.onEndEdit.Invoke(text); return true; }
            }
            Console.Out.WriteLine("no active input field named " + name);
            return false;
        }

        /// <summary>Prints the texts under the active object of that name.</summary>
        public static string Show(string name)
        {
            GameObject go = Named(name).FirstOrDefault();
            if (go == null) { Console.Out.WriteLine("no active object named " + name); return null; }
            var lines = new List<string>();
            foreach (Component c in go.GetComponentsInChildren<Component>())
            {
                string text = c is Text t ? t.text : c is TMPro.TMP_Text tm ? tm.text : c is InputField f ? f.text : null;
                if (!string.IsNullOrEmpty(text)) lines.Add(c.name + ": " + text);
            }
            string shown = string.Join("\n", lines);
            Console.Out.WriteLine(shown.Length == 0 ? name + ": (no text)" : shown);
            return shown;
        }
    }
}
