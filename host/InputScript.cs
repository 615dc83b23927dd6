/*
 * Turns a text script into frame-stamped input actions and plays them back one frame at a time.
 * Parse splits each line into a frame, a verb and arguments, converts the arguments at once and
 * stores a closure with its frame in one list, so a bad line throws before any frame runs. Apply
 * is then called once per frame and runs the closures stamped with that frame. LastFrame grows
 * with each stored action, so a caller can tell when the script is used up. Find and its helper
 * look objects up by name for move, turn and where, which report a missing object on the console
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The input script: one event a line, "&lt;frame&gt; &lt;verb&gt; &lt;arguments&gt;", '#' starts a
    /// comment. Verbs: key, button, axis, mouse, click, mousebutton, move, turn, where, dump, quit (README).
    /// A line's event happens before its frame runs; click presses the left button at its frame and
    /// releases it at the next.
    /// </summary>
    public sealed class InputScript
    {
        /// <summary>
        /// Actions in script order, each with its frame; several may share a frame and keep the
        /// order they were added in, which Apply relies on.
        /// </summary>
        private readonly List<KeyValuePair<int, Action>> events = new List<KeyValuePair<int, Action>>();

        /// <summary>The frame of the last event; -1 for none.</summary>
        public int LastFrame { get; private set; } = -1;

        public static InputScript Load(string path)
        {
            return Parse(File.ReadAllLines(path), path);
        }

        /// <summary>Reads the lines; a line that is not understood throws a FormatException naming it.</summary>
        public static InputScript Parse(IEnumerable<string> lines, string source)
        {
            InputScript script = new InputScript();
            // Counts every line, blank and comment-only ones included, so error messages point at
            // the line as it stands in the file.
            int number = 0;
            foreach (string line in lines)
            {
                number++;
                int comment = line.IndexOf('#');
                // Splitting with a null separator splits on any whitespace, and dropping empty
                // entries lets words be separated by several spaces or tabs.
                string[] words = (comment < 0 ? line : line.Substring(0, comment))
                    .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                try
                {
                    int frame = Int(words[0]);
                    // With exactly two words the range 2.. is empty rather than out of range. A
                    // line holding only a frame gets the empty verb, which Event rejects as
                    // unknown.
                    string[] args = words.Length > 1 ? words[2..] : new string[0];
                    string verb = words.Length > 1 ? words[1].ToLowerInvariant() : string.Empty;
                    if (verb == "click")
                    {
                        // Click becomes two stored actions. For '5 click 100 200' the mouse moves
                        // to (100, 200) and button 0 goes down before frame 5, then up before
                        // frame 6; the release also lifts LastFrame to 6.
                        Need(args, 2);
                        float x = Float(args[0]), y = Float(args[1]);
                        script.Add(frame, () => { Input.SetMousePosition(x, y); Input.SetMouseButton(0, true); });
                        script.Add(frame + 1, () => Input.SetMouseButton(0, false));
                    }
                    else
                    {
                        // Arguments are parsed here and captured by the returned closure, so a bad
                        // number or key name fails at load time, not when its frame comes.
                        script.Add(frame, Event(verb, args));
                    }
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException)
                {
                    // Enum.Parse reports an unknown key name with ArgumentException and int.Parse
                    // a too-large frame with OverflowException; all are folded into one
                    // FormatException of the form 'source:line: message: text'.
                    throw new FormatException(source + ":" + number + ": " + e.Message + ": " + line.Trim());
                }
            }
            return script;
        }

        /// <summary>Plays the events of this frame, in the script's order.</summary>
        public void Apply(int frame)
        {
            // Scans the whole list on each call. Since events run in insertion order, a click's
            // release stored at frame + 1 runs before frame + 1 events from lines below it.
            foreach (KeyValuePair<int, Action> e in events)
            {
                if (e.Key == frame)
                {
                    e.Value();
                }
            }
        }

        private void Add(int frame, Action action)
        {
            events.Add(new KeyValuePair<int, Action>(frame, action));
            // Kept as a maximum because lines need not be in frame order.
            LastFrame = Math.Max(LastFrame, frame);
        }

        private static Action Event(string verb, string[] a)
        {
            switch (verb)
            {
                case "key":
                    Need(a, 2);
                    KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[0], true);
                    bool keyDown = Down(a[1]);
                    return () => Input.SetKey(key, keyDown);
                case "button":
                    Need(a, 2);
                    bool buttonDown = Down(a[1]);
                    return () => Input.SetButton(a[0], buttonDown);
                case "axis":
                    Need(a, 2);
                    float value = Float(a[1]);
                    return () => Input.SetAxis(a[0], value);
                case "mouse":
                    Need(a, 2);
                    float x = Float(a[0]), y = Float(a[1]);
                    return () => Input.SetMousePosition(x, y);
                case "mousebutton":
                    Need(a, 2);
                    int button = Int(a[0]);
                    bool mouseDown = Down(a[1]);
                    return () => Input.SetMouseButton(button, mouseDown);
                case "move":
                    if (a.Length < 4)
                    {
                        throw new FormatException("move needs an object and x y z");
                    }
                    // The object name is every word but the last three, rejoined with single
                    // spaces: '12 move Truck 1 900 0 50' moves 'Truck 1' to (900, 0, 50). Runs of
                    // whitespace inside a name thus collapse to one space.
                    string moved = string.Join(" ", a[..^3]);
                    Vector3 position = new Vector3(Float(a[^3]), Float(a[^2]), Float(a[^1]));
                    return () => Move(moved, position);
                case "turn":
                    if (a.Length < 2)
                    {
                        throw new FormatException("turn needs an object and a heading");
                    }
                    // Same scheme as move with one trailing number; Turn replaces the whole
                    // rotation with one about the vertical axis, so any pitch or roll is lost.
                    string turned = string.Join(" ", a[..^1]);
                    float heading = Float(a[^1]);
                    return () => Turn(turned, heading);
                case "where":
                    Need(a, 1);
                    string name = string.Join(" ", a);
                    return () => Where(name);
                case "dump":
                    return () =>
                    {
                        Console.WriteLine("DUMP frame " + EngineLoop.FrameCount);
                        GUIRecorder.DumpNextFrame = true;
                    };
                case "quit":
                    return Application.Quit;
                default:
                    throw new FormatException("unknown event '" + verb + "'");
            }
        }

        private static void Move(string name, Vector3 position)
        {
            // The object is looked up only when the action runs, so a name that is missing then is
            // reported and the script goes on.
            GameObject go = Find(name);
            if (go == null)
            {
                Console.WriteLine("MOVE: no object '" + name + "'");
                return;
            }
            go.transform.position = position;
        }

        private static void Turn(string name, float heading)
        {
            GameObject go = Find(name);
            if (go == null)
            {
                Console.WriteLine("TURN: no object '" + name + "'");
                return;
            }
            go.transform.rotation = Quaternion.Euler(0f, heading, 0f);
        }

        private static void Where(string name)
        {
            GameObject go = Find(name);
            Console.WriteLine(go == null
                ? "WHERE: no object '" + name + "'"
                : "WHERE: " + name + " " + go.transform.position + " rotation " + go.transform.eulerAngles
                    + (go.activeInHierarchy ? " active" : " inactive") + State(go));
        }

        /// <summary>What the jobs left on the object's light, sound, camera and bloom (nothing is drawn or heard).</summary>
        private static string State(GameObject go)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            string state = string.Empty;
            Light light = go.GetComponent<Light>();
            if (light != null)
            {
                state += string.Format(c, " light {0:0.###} {1} shadows {2}", light.intensity, light.enabled ? "on" : "off", light.shadows);
            }
            AudioSource sound = go.GetComponent<AudioSource>();
            if (sound != null)
            {
                state += string.Format(c, " sound {0:0.##} {1}", sound.volume, sound.isPlaying ? "playing" : "stopped");
            }
            Camera camera = go.GetComponent<Camera>();
            // Only a camera tagged MainCamera reports far plane and HDR, along with the global fog
            // density from RenderSettings.
            if (camera != null && camera.CompareTag("MainCamera"))
            {
                state += string.Format(c, " far {0:0.#} hdr {1} fog {2:0.#####}", camera.farClipPlane, camera.hdr ? "on" : "off", RenderSettings.fogDensity);
            }
            Bloom bloom = go.GetComponent<Bloom>();
            if (bloom != null)
            {
                state += " bloom " + (bloom.enabled ? "on" : "off");
            }
            return state;
        }

        /// <summary>The first object of that name in the scene, inactive ones included (templates not).</summary>
        public static GameObject Find(string name)
        {
            // FindObjectsOfType returns active objects only, so each is compared by name and then
            // its inactive descendants are searched; with duplicate names, whichever the engine
            // lists first wins.
            foreach (Transform t in (Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform)))
            {
                GameObject found = t.name == name ? t.gameObject : FindInactive(t, name, false);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>Searches the inactive children of t (all of them once below an inactive one), which
        /// FindObjectsOfType leaves out.</summary>
        private static GameObject FindInactive(Transform t, string name, bool inactive)
        {
            if (inactive && t.name == name)
            {
                return t.gameObject;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                // Active children of an active parent are skipped because FindObjectsOfType
                // already lists them; below an inactive child every descendant is taken, active or
                // not, since none of them is in that list.
                if (inactive || !child.gameObject.activeSelf)
                {
                    GameObject found = FindInactive(child, name, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static void Need(string[] args, int count)
        {
            // The count must match exactly, so extra arguments are rejected as well as missing
            // ones.
            if (args.Length != count)
            {
                throw new FormatException("expected " + count + " argument(s)");
            }
        }

        private static bool Down(string word)
        {
            switch (word.ToLowerInvariant())
            {
                case "down":
                    return true;
                case "up":
                    return false;
                default:
                    throw new FormatException("expected down or up");
            }
        }

        private static int Int(string word)
        {
            return int.Parse(word, CultureInfo.InvariantCulture);
        }

        private static float Float(string word)
        {
            // NumberStyles.Float with the invariant culture accepts a sign, a '.' decimal point
            // and an exponent such as 1e3, but no thousands separators.
            return float.Parse(word, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
