// Stand-in for the Unity player itself: runs the frames on a stepped or real clock, delivers typed input (click, hover, type, keys) and prints what the user would see; used by the example and the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityHost
{
    /// <summary>
    /// Drives a scene from text commands. Execute parses a line such as click, rclick, hover, type,
    /// key, look or wait and finds the target with Find, by name first and else by shown text, with
    /// the last created match winning. It then calls the matching handler interfaces directly and
    /// runs one frame, except after wait and quit. Run steps frames until the clock has advanced,
    /// on Engine.clock or, when RealTime is set, on the wall clock with a sleep per frame. Reset
    /// gives each run an empty scene, cleared input and selection, and a data folder. RunInput
    /// takes lines from a reader thread and keeps frames running between them.
    /// </summary>
    public static class Host
    {
        public static bool RealTime;
        public static float FrameSeconds = 0.05f;
        public static readonly List<string> Output = new List<string>();
        static GameObject hovered;

        public static void Print(string line)
        {
            Console.WriteLine(line);
            Output.Add(line);
        }

        // A fresh, empty scene on a clock at 0; the data folder is emptied unless keepData (the
        // example keeps the user's data from one start to the next).
        public static void Reset(string dataPath, bool keepData = false)
        {
            Engine.Reset();
            EventSystem.current = null;
            Selectable.allSelectables.Clear();
            Input.Clear();
            Screen.Reset();
            hovered = null;
            string full = Path.GetFullPath(dataPath);
            if (Directory.Exists(full) && !keepData)
            {
                Directory.Delete(full, true);
            }
            Directory.CreateDirectory(full);
            Application.persistentDataPath = full;
            PlayerPrefs.Drop();
            Output.Clear();
        }

        public static void Frame()
        {
            Engine.Frame();
        }

        public static void Run(float seconds)
        {
            if (RealTime)
            {
                double end = Engine.WallClock + seconds;
                while (Engine.WallClock < end)
                {
                    Thread.Sleep((int)(FrameSeconds * 1000));
                    Frame();
                }
                return;
            }
            // Unless RealTime is set, time is the engine clock, which advances only as frames run
            // back to back with no waiting, unlike a Unity player, whose frame times follow the
            // wall clock. The 1e-6 margin keeps float rounding from adding an extra frame.
            double target = Engine.clock + seconds;
            while (Engine.clock < target - 1e-6)
            {
                Frame();
            }
        }

        public static GameObject Prefab(string name, Func<GameObject> build)
        {
            return new GameObject(name, true) { build = build };
        }

        // Among active objects: the one with that name, else the one showing that text (on itself,
        // or on its children for a clickable object); the one created last wins.
        public static GameObject Find(string nameOrText)
        {
            string key = nameOrText.Trim();
            GameObject found = null;
            foreach (GameObject g in Engine.objects)
            {
                if (g.activeInHierarchy && string.Equals(g.name.Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    found = g;
                }
            }
            if (found != null)
            {
                return found;
            }
            foreach (GameObject g in Engine.objects)
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                bool clickable = g.GetComponent<IPointerClickHandler>() != null;
                if (Shows(g.GetComponent<Text>(), key) || (clickable && g.GetComponentsInChildren<Text>().Any(t => Shows(t, key))))
                {
                    found = g;
                }
            }
            return found;
        }

        static bool Shows(Text t, string key)
        {
            return t != null && t.isActiveAndEnabled && string.Equals(t.text.Trim(), key, StringComparison.OrdinalIgnoreCase);
        }

        public static bool Execute(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0)
            {
                return true;
            }
            Print("> " + line);
            string[] parts = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string command = parts[0].ToLowerInvariant();
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            if (command == "quit")
            {
                return false;
            }
            try
            {
                switch (command)
                {
                    case "wait":
                        float seconds;
                        if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        {
                            Run(seconds);
                        }
                        else
                        {
                            Print("no time " + arg);
                        }
                        return true;
                    case "click":
                        Click(arg, PointerEventData.InputButton.Left);
                        break;
                    case "rclick":
                        Click(arg, PointerEventData.InputButton.Right);
                        break;
                    case "hover":
                        Hover(arg);
                        break;
                    case "type":
                        TypeText(arg);
                        break;
                    case "key":
                        Key(arg);
                        break;
                    case "look":
                        Look();
                        break;
                    default:
                        Print("unknown command: " + command);
                        break;
                }
            }
            catch (Exception e)
            {
                Engine.Report(e);
            }
            Frame();
            return true;
        }

        // The nearest object, from g up through its parents, with an enabled handler of type T.
        static GameObject Handler<T>(GameObject g)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Any())
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        static IEnumerable<T> Handlers<T>(GameObject g)
        {
            if (g == null)
            {
                return Enumerable.Empty<T>();
            }
            return g.components.Where(c => !c.destroyed && c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToArray();
        }

        static void Click(string target, PointerEventData.InputButton button)
        {
            GameObject g = Find(target);
            if (g == null)
            {
                Print("no " + target);
                return;
            }
            // Handlers are called directly on the found object and its parents, with no raycast at
            // a pointer position as Unity's EventSystem does. An object covered by another one
            // still gets the click.
            PointerEventData data = new PointerEventData(EventSystem.current) { button = button };
            GameObject pressed = Handler<IPointerDownHandler>(g);
            foreach (IPointerDownHandler h in Handlers<IPointerDownHandler>(pressed))
            {
                h.OnPointerDown(data);
            }
            if (button == PointerEventData.InputButton.Left && EventSystem.current != null)
            {
                Selectable s = g.GetComponentInParent<Selectable>();
                EventSystem.current.SetSelectedGameObject(s != null && s.isActiveAndEnabled && s.interactable ? s.gameObject : null);
            }
            foreach (IPointerUpHandler h in Handlers<IPointerUpHandler>(pressed))
            {
                h.OnPointerUp(data);
            }
            foreach (IPointerClickHandler h in Handlers<IPointerClickHandler>(Handler<IPointerClickHandler>(g)))
            {
                h.OnPointerClick(data);
            }
        }

        static void Hover(string target)
        {
            GameObject g = Find(target);
            if (g == null)
            {
                Print("no " + target);
                return;
            }
            // Enter and exit go only to the nearest object with an enter handler. Unity's input
            // module sends them to every object up the hierarchy that the pointer enters or
            // leaves.
            GameObject enter = Handler<IPointerEnterHandler>(g);
            if (hovered == enter)
            {
                return;
            }
            PointerEventData data = new PointerEventData(EventSystem.current);
            foreach (IPointerExitHandler h in Handlers<IPointerExitHandler>(hovered))
            {
                h.OnPointerExit(data);
            }
            hovered = enter;
            foreach (IPointerEnterHandler h in Handlers<IPointerEnterHandler>(enter))
            {
                h.OnPointerEnter(data);
            }
        }

        static void TypeText(string arg)
        {
            string[] parts = arg.Split(new[] { ' ' }, 2);
            GameObject g = Find(parts[0]);
            InputField field = g == null ? null : g.GetComponentInParent<InputField>() ?? g.GetComponentInChildren<InputField>();
            if (field == null)
            {
                Print("no " + parts[0]);
                return;
            }
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(field.gameObject);
            }
            field.text = parts.Length > 1 ? parts[1] : "";
        }

        static void Key(string arg)
        {
            foreach (string name in arg.Split('+'))
            {
                string n = name.Trim().ToLowerInvariant();
                KeyCode key;
                if (n == "shift")
                {
                    key = KeyCode.LeftShift;
                }
                else if (n == "ctrl")
                {
                    key = KeyCode.LeftControl;
                }
                else if (n == "alt")
                {
                    key = KeyCode.LeftAlt;
                }
                else if (n == "enter")
                {
                    key = KeyCode.Return;
                }
                else if (!Enum.TryParse(n, true, out key))
                {
                    Print("no key " + name);
                    continue;
                }
                Input.Press(key);
            }
        }

        // One line per active object that shows a text or is a selectable, indented by depth.
        static void Look()
        {
            GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
            HashSet<Text> shown = new HashSet<Text>();
            foreach (GameObject g in Engine.objects.ToArray())
            {
                if (g.transform.parent == null)
                {
                    Look(g, 0, selected, shown);
                }
            }
        }

        static void Look(GameObject g, int depth, GameObject selected, HashSet<Text> shown)
        {
            if (!g.activeInHierarchy)
            {
                return;
            }
            string pad = new string(' ', 2 * depth);
            string mark = selected != null && g == selected ? " *" : "";
            Selectable s = g.GetComponent<Selectable>();
            Text text = g.GetComponent<Text>();
            if (s != null && s.isActiveAndEnabled)
            {
                string kind = s is Button ? "button" : s is InputField ? "input" : s is Toggle ? "toggle" : s is Slider ? "slider"
                    : s is Dropdown ? "dropdown" : s is Scrollbar ? "scrollbar" : "selectable";
                if (s is Toggle toggle)
                {
                    kind += toggle.isOn ? " on" : " off";
                }
                if (s is Slider slider)
                {
                    kind += " " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "/" + slider.maxValue.ToString("0.##", CultureInfo.InvariantCulture);
                }
                if (!s.interactable)
                {
                    kind += " disabled";
                }
                string label = null;
                if (s is InputField field)
                {
                    label = field.text;
                }
                else
                {
                    Text t = g.GetComponentInChildren<Text>();
                    if (t != null && t.enabled)
                    {
                        shown.Add(t);
                        label = t.text;
                    }
                }
                Print(pad + g.name + " [" + kind + "]" + (label == null ? "" : " \"" + OneLine(label) + "\"") + mark);
            }
            else if (text != null && text.enabled && text.text.Length > 0 && !shown.Contains(text))
            {
                Print(pad + g.name + " \"" + OneLine(text.text) + "\"" + mark);
            }
            foreach (Transform child in g.transform)
            {
                Look(child.gameObject, depth + 1, selected, shown);
            }
        }

        static string OneLine(string s)
        {
            return s.Replace("\r", "").Replace("\n", "\\n");
        }

        // The example's loop: a reader thread queues the typed lines, the main thread runs frames
        // and executes each line as it arrives; it ends at quit or at the end of the input.
        public static void RunInput(TextReader input)
        {
            ConcurrentQueue<string> queue = new ConcurrentQueue<string>();
            ManualResetEventSlim ended = new ManualResetEventSlim();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    queue.Enqueue(line);
                }
                ended.Set();
            });
            reader.IsBackground = true;
            reader.Start();
            while (true)
            {
                string line;
                while (queue.TryDequeue(out line))
                {
                    if (!Execute(line))
                    {
                        return;
                    }
                }
                if (ended.IsSet && queue.IsEmpty)
                {
                    return;
                }
                Thread.Sleep((int)(FrameSeconds * 1000));
                Frame();
            }
        }
    }
}
