// Stand-in for the screen and the hands of a player: the commands that the host loop reads between
// frames (click, type, key, hold, release, axis, drag, wait, show, disconnect, quit).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.EventSystems;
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
                case "hold": Input.Hold(rest); return 1;
                case "release":
                    if (!Input.Release(rest)) Console.Out.WriteLine(rest + " is not held");
                    return 1;
                case "disconnect": PhotonNetwork.Drop(); return 1;
                case "axis":
                {
                    string[] a = rest.Split(' ');
                    float value;
                    if (a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value)) Input.SetAxis(a[0], value);
                    else Console.Out.WriteLine("usage: axis NAME VALUE");
                    return 1;
                }
                case "click": Click(rest); return 1;
                case "drag":
                {
                    string[] a = rest.Split(' ');
                    float x, y;
                    int count;
                    if (a.Length == 4 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
                        && int.TryParse(a[3], out count) && count > 0) Drag(a[0], new Vector2(x, y), count);
                    else Console.Out.WriteLine("usage: drag NAME DX DY FRAMES");
                    return 1;
                }
                case "type":
                {
                    string[] a = rest.Split(new[] { ' ' }, 2);
                    Type(a[0], a.Length > 1 ? a[1] : "");
                    return 1;
                }
                case "show": Show(rest); return 0;
                default:
                    Console.Out.WriteLine("unknown command: " + command + " (click, type, key, hold, release, axis, drag, wait, show, disconnect, quit)");
                    return 0;
            }
        }

        /// <summary>The scene's objects in hierarchy order: each root, then its children depth first.</summary>
        static IEnumerable<GameObject> Hierarchy()
        {
            foreach (GameObject root in Host.SceneObjects().Where(g => g.transform.parent == null).ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                    yield return t.gameObject;
        }

        /// <summary>The active objects that match: NAME is every one of that name, NAME#N the N-th of them (from 1) in hierarchy order.</summary>
        static IEnumerable<GameObject> Named(string name, Func<GameObject, string, bool> match = null)
        {
            match = match ?? ((g, n) => g.name == n);
            int hash = name.LastIndexOf('#'), nth = 0;
            if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out nth) || nth < 1) nth = 0;
            string plain = nth > 0 ? name.Substring(0, hash) : name;
            IEnumerable<GameObject> found = Hierarchy().Where(g => g.activeInHierarchy && match(g, plain));
            return nth > 0 ? found.Skip(nth - 1).Take(1) : found;
        }

        /// <summary>Whether the object shows that text (a Text or TMP text under it says just that).</summary>
        static bool Shows(GameObject go, string text)
        {
            return go.GetComponentsInChildren<Component>().Any(c => (c is Text t ? t.text : c is TMPro.TMP_Text tm ? tm.text : null)?.Trim() == text);
        }

        /// <summary>Clicks the active Button or Toggle of that name, else one that shows that text.</summary>
        public static bool Click(string name)
        {
            if (Named(name).Any(Press) || Named(name, (g, text) => (g.GetComponent<Button>() != null || g.GetComponent<Toggle>() != null) && Shows(g, text)).Any(Press)) return true;
            Console.Out.WriteLine("no active button named " + name);
            return false;
        }

        static bool Press(GameObject go)
        {
            var button = go.GetComponent<Button>();
            if (button != null && button.enabled && button.interactable) { button.onClick.Invoke(); return true; }
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null && toggle.enabled && toggle.interactable) { toggle.isOn = !toggle.isOn; return true; }
            return false;
        }

        /// <summary>
        /// Drags on the active object of that name by offset (screen pixels) over that many frames,
        /// from where it stands, handing its pointer and drag handlers one PointerEventData: the press,
        /// the drag's begin, a move a frame with its position and delta, the drag's end, the release
        /// (Unity's input module sends the release before the drag's end; none of the handlers here
        /// depends on the order). The frames pass inside the command.
        /// </summary>
        static void Drag(string name, Vector2 offset, int frames)
        {
            GameObject go = Named(name).FirstOrDefault();
            if (go == null) { Console.Out.WriteLine("no active object named " + name); return; }
            Vector2 at = go.transform.position;
            var pointer = new PointerEventData(EventSystem.current) { position = at, pressPosition = at };
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(pointer));
            for (int i = 0; i < frames; i++)
            {
                Host.Frames(1);
                pointer.delta = offset / frames;
                pointer.position += pointer.delta;
                if (i == 0) Send<IBeginDragHandler>(go, h => h.OnBeginDrag(pointer));
                Send<IDragHandler>(go, h => h.OnDrag(pointer));
            }
            Host.Frames(1);
            Send<IEndDragHandler>(go, h => h.OnEndDrag(pointer));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(pointer));
        }

        /// <summary>Calls each handler of that kind on the object; what one throws is logged, as Unity's ExecuteEvents does.</summary>
        static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (T handler in go.GetComponents<T>())
            {
                try { call(handler); }
                catch (Exception e) { Host.LogException(e); }
            }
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
                List<string> labels;
                if (c is MonoBehaviour mb && GUI.labels.TryGetValue(mb, out labels)) lines.AddRange(labels.Select(l => c.name + ": " + l));
            }
            string shown = string.Join("\n", lines);
            Console.Out.WriteLine(shown.Length == 0 ? name + ": (no text)" : shown);
            return shown;
        }
    }
}
