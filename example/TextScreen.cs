/*
 * Shows the app's UI as text and drives it with typed commands. Run executes one command, lets
 * frames run until the screen stops changing, then appends the log lines gathered since the last
 * call and a fresh snapshot. Visible walks the roots recorded by AppScenes, plus the marker's
 * active model, and collects the active texts, buttons, toggles and input fields. Snapshot and
 * Find both use that list, so commands address elements by the names a snapshot prints. Touch
 * commands feed touches one frame at a time through Host.
 */
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using WelveRa.Services.MixedReality;
using Object = UnityEngine.Object;

namespace Example
{
    /// <summary>
    /// Stands in for the phone's screen and touch: lists the visible UI by name and runs text commands.
    /// </summary>
    public sealed class TextScreen
    {
        /// <summary>
        /// SettleSeconds is the limit passed to RunUntil. QuietMilliseconds is measured on a
        /// real-time Stopwatch, not in frame time.
        /// </summary>
        public float SettleSeconds = 10f;
        public int QuietMilliseconds = 500;
        public bool Quit { get; private set; }

        private readonly List<string> _logs = new List<string>();

        public TextScreen()
        {
            // Both this handler and Run lock the list, so adding and draining never overlap.
            Host.LogReceived += (message, type) =>
            {
                lock (_logs)
                {
                    _logs.Add(type + ": " + message);
                }
            };
        }

        /// <summary>
        /// Runs one command, lets the app settle and returns the screen plus the new log lines.
        /// </summary>
        public string Run(string command)
        {
            var output = new StringBuilder();
            try
            {
                Execute(command.Trim());
                if (!Quit)
                {
                    // Settling is skipped after quit, because the roots have been destroyed.
                    Settle();
                }
            }
            catch (Exception e)
            {
                // Any exception from the command or from settling becomes a "! " line. The logs
                // and the snapshot are still appended after it.
                output.AppendLine("! " + e.Message);
            }

            lock (_logs)
            {
                foreach (var log in _logs)
                {
                    output.AppendLine("log " + log);
                }

                _logs.Clear();
            }

            if (!Quit)
            {
                output.Append(Snapshot());
            }

            return output.ToString();
        }

        private void Execute(string command)
        {
            // The limit of three keeps the rest of the line in the last part. For example, "type
            // Email a b" types "a b".
            var parts = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return;
            }

            var arg = parts.Length > 1 ? parts[1] : null;
            switch (parts[0])
            {
                case "tap":
                    var button = Find<Button>(arg);
                    // A disabled button is refused, and Run reports the refusal as a "! " line.
                    if (!button.interactable)
                    {
                        throw new InvalidOperationException(arg + " is not interactable");
                    }

                    // Raise turns listener exceptions into log lines instead of ending the
                    // command.
                    Raise(button.onClick.Invoke);
                    break;
                case "toggle":
                    var toggle = Find<Toggle>(arg);
                    // Flipping isOn fires the toggle's value-changed listeners inside Raise.
                    Raise(() => toggle.isOn = !toggle.isOn);
                    break;
                case "type":
                    // Sets the text directly, outside Raise. With no text after the name, the
                    // field is set to "".
                    Find<InputField>(arg).text = parts.Length > 2 ? parts[2] : "";
                    break;
                case "drag":
                    // The command is split again because the three-part split would merge the
                    // coordinates. "drag 0 0 100 50" drags from (0, 0) to (100, 50); fewer than
                    // four numbers makes the index throw.
                    var p = command.Split(' ').Skip(1).Select(Number).ToArray();
                    Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                    break;
                case "pinch":
                    Pinch(Number(arg), Number(parts[2]));
                    break;
                case "hold":
                    // With no argument, the hold lasts one second.
                    Hold(arg == null ? 1f : Number(arg));
                    break;
                case "gps":
                    Host.SetLocation(Number(arg), Number(parts[2]));
                    break;
                case "key":
                    Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    break;
                case "marker":
                    // Everything after "marker" becomes a JSON string. For example, "marker
                    // cases/a" sends {"Path":"cases/a"}.
                    VuforiaHost.SeeCloudTarget("{\"Path\":" + System.Text.Json.JsonSerializer.Serialize(command.Substring(6).Trim()) + "}");
                    break;
                case "track":
                    // Any word other than "found" marks the target as not found.
                    VuforiaHost.SetTrackableStatus(arg == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                    break;
                case "wait":
                    Host.RunFor(Number(arg));
                    break;
                case "quit":
                    // One frame is run after Destroy so that the deferred destruction takes place
                    // before Quit is set.
                    foreach (var root in AppScenes.Roots.Where(r => r != null))
                    {
                        Object.Destroy(root);
                    }

                    Host.RunFrame();
                    Quit = true;
                    break;
                default:
                    throw new ArgumentException("unknown command: " + parts[0]);
            }
        }

        /// <summary>
        /// Like Unity's event system, logs what a listener throws and goes on.
        /// </summary>
        private static void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // GetBaseException unwraps the TargetInvocationException that PersistentCall's
                // reflective Invoke adds, so the listener's own exception is the one logged.
                Debug.LogException(e.GetBaseException());
            }
        }

        private static float Number(string text)
        {
            // Always parses with a decimal point, so "1.5" reads the same on any system locale.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each call shows one set of touches for exactly one frame. Calling it with no touches
        /// clears them.
        /// </summary>
        private static void Touches(params Touch[] touches)
        {
            Host.SetTouches(touches);
            Host.RunFrame();
        }

        private static void Drag(Vector2 from, Vector2 to)
        {
            // From (0, 0) to (100, 50), each step is (10, 5). That gives a Began frame, ten Moved
            // frames ending at (100, 50), an Ended frame and an empty frame.
            const int steps = 10;
            Touches(Host.MakeTouch(0, from, Vector2.zero, TouchPhase.Began));
            var step = (to - from) * (1f / steps);
            for (var i = 1; i <= steps; i++)
            {
                Touches(Host.MakeTouch(0, from + step * i, step, TouchPhase.Moved));
            }

            Touches(Host.MakeTouch(0, to, Vector2.zero, TouchPhase.Ended));
            Touches();
        }

        private static void Pinch(float fromDistance, float toDistance)
        {
            const int steps = 10;
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var last = Vector2.zero;
            // The index runs from 0 to 11: 0 is Began, 1 to 10 are Moved and 11 is Ended.
            // Mathf.Lerp clamps t, so step 11 keeps the final distance. From 100 to 300, each
            // finger moves 10 pixels outward per Moved frame.
            for (var i = 0; i <= steps + 1; i++)
            {
                var offset = Vector2.right * (Mathf.Lerp(fromDistance, toDistance, (float)i / steps) / 2f);
                // Finger 1 gets the delta and finger 0 its negative, because the two fingers move
                // in mirror image along x.
                var delta = i == 0 || i > steps ? Vector2.zero : offset - last;
                var phase = i == 0 ? TouchPhase.Began : i > steps ? TouchPhase.Ended : TouchPhase.Moved;
                Touches(Host.MakeTouch(0, centre - offset, Vector2.zero - delta, phase), Host.MakeTouch(1, centre + offset, delta, phase));
                last = offset;
            }

            Touches();
        }

        private static void Hold(float seconds)
        {
            var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Touches(Host.MakeTouch(0, centre, Vector2.zero, TouchPhase.Began));
            // The touch stays put for one Stationary frame per frame time until the total reaches
            // the given seconds. With a frame time of 0.25, hold 1 gives four such frames.
            for (var t = 0f; t < seconds; t += Host.FrameTime)
            {
                Touches(Host.MakeTouch(0, centre, Vector2.zero, TouchPhase.Stationary));
            }

            Touches(Host.MakeTouch(0, centre, Vector2.zero, TouchPhase.Ended));
            Touches();
        }

        /// <summary>
        /// Runs frames until the screen has not changed for a while and no loading screen shows.
        /// </summary>
        public void Settle()
        {
            // Runs half a second first, so that a command's effects can begin before quiet is
            // measured.
            Host.RunFor(0.5f);
            var last = Snapshot();
            var quiet = Stopwatch.StartNew();
            Host.RunUntil(() =>
            {
                var now = Snapshot();
                if (now != last)
                {
                    last = now;
                    quiet.Restart();
                }

                // Settling stops when the screen has been unchanged for QuietMilliseconds of real
                // time and no loading text shows, or when RunUntil reaches SettleSeconds.
                return quiet.ElapsedMilliseconds > QuietMilliseconds && !now.Contains(AppScenes.LoadingText);
            }, SettleSeconds);
        }

        /// <summary>
        /// Line breaks in texts are shown as " / ". The final branch is an InputField, because
        /// Collect gathers only four component types.
        /// </summary>
        public string Snapshot()
        {
            var text = new StringBuilder();
            foreach (var item in Visible())
            {
                var c = item.Value;
                if (c is Text t)
                {
                    text.AppendLine("text " + item.Key + ": " + t.text.Replace("\n", " / "));
                }
                else if (c is Button button)
                {
                    var label = button.GetComponentInChildren<Text>();
                    text.AppendLine("button " + item.Key + (button.interactable ? "" : " (disabled)") +
                                    (label == null || label.text == "" ? "" : " \"" + label.text.Replace("\n", " / ") + "\""));
                }
                else if (c is Toggle toggle)
                {
                    text.AppendLine("toggle " + item.Key + (toggle.isOn ? " [x]" : " [ ]"));
                }
                else
                {
                    text.AppendLine("input " + item.Key + " = \"" + ((InputField)c).text + "\"");
                }
            }

            return text.ToString();
        }

        private T Find<T>(string name) where T : Component
        {
            // Names include any #n suffix, so a second Delete button is tapped as "Delete#2". When
            // nothing matches, the default pair has a null Value and the exception follows.
            var found = Visible().FirstOrDefault(v => v.Key == name && v.Value is T).Value;
            if (found == null)
            {
                throw new ArgumentException("no visible " + typeof(T).Name + " named " + name);
            }

            return (T)found;
        }

        /// <summary>
        /// Active texts, buttons, toggles and input fields in hierarchy order, named by their GameObject,
        /// with #n added where names repeat.
        /// </summary>
        public List<KeyValuePair<string, Component>> Visible()
        {
            var found = new List<KeyValuePair<string, Component>>();
            // This is a copy, so adding the marker's model does not change AppScenes.Roots.
            var roots = AppScenes.Roots.ToList();
            var marker = Object.FindObjectOfType<UniversalMarkerObject>();
            if (marker != null && marker.RequestActiveModel(out var model))
            {
                roots.Add(model);
            }

            foreach (var root in roots)
            {
                if (root != null && root.activeSelf)
                {
                    Collect(root.transform, found);
                }
            }

            // Names are counted per name plus type, so a Text and a Button on the same object do
            // not clash. Two Buttons named Delete become Delete#1 and Delete#2, while unique names
            // keep no suffix.
            var counts = found.GroupBy(f => f.Key + f.Value.GetType()).ToDictionary(g => g.Key, g => g.Count());
            var seen = new Dictionary<string, int>();
            for (var i = 0; i < found.Count; i++)
            {
                var key = found[i].Key + found[i].Value.GetType();
                if (counts[key] > 1)
                {
                    seen[key] = seen.TryGetValue(key, out var n) ? n + 1 : 1;
                    found[i] = new KeyValuePair<string, Component>(found[i].Key + "#" + seen[key], found[i].Value);
                }
            }

            return found;
        }

        private static void Collect(Transform node, List<KeyValuePair<string, Component>> found)
        {
            // Removing "(Clone)" makes instantiated prefabs show their prefab name.
            var name = node.name.Replace("(Clone)", "");
            // A node carrying both a Text and a Button yields two entries, in this order. Texts
            // with empty text are skipped.
            foreach (var c in new Component[] { node.GetComponent<Text>(), node.GetComponent<Button>(), node.GetComponent<Toggle>(), node.GetComponent<InputField>() })
            {
                if (c != null && (!(c is Text t) || !string.IsNullOrEmpty(t.text)))
                {
                    found.Add(new KeyValuePair<string, Component>(name, c));
                }
            }

            for (var i = 0; i < node.childCount; i++)
            {
                var child = node.GetChild(i);
                // activeSelf checks only the child's own flag. An inactive child and its whole
                // subtree are skipped.
                if (child.gameObject.activeSelf)
                {
                    Collect(child, found);
                }
            }
        }
    }
}
