/*
 * Drives the game from typed commands. Start hands Scene.Build to the engine and builds the scene
 * once. Run then splits each line into words and sends it to a helper that queues input and
 * advances the engine in fixed steps of one sixtieth of a second. Tap, Swipe, Key and Gui each
 * queue their input before running frames, so the game sees it within those frames. Click either
 * presses a Button found by path or calls a public method of one of the object's components
 * through reflection. Show reads the live scene, the menu singletons and the stored game state
 * into a text snapshot, and every stepping loop stops once Engine.HasQuit is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GameFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The engine's part of running the game: it builds the scene, runs the frame loop and takes the
    /// typed commands (wait, frames, click, tap, swipe, key, gui, show, pause, resume, quit).
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// The step passed to Engine.Step for every frame; Wait turns seconds into frames with it,
        /// so one second is 60 frames.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        public static void Start()
        {
            // The engine keeps this builder for itself; the build on the next line is the first
            // one.
            Engine.SceneBuilder = Scene.Build;
            Scene.Build();
        }

        public static void Frames(int count)
        {
            // Stops as soon as the game has quit, so commands after a quit run no frames; a count
            // of zero or less runs none.
            for (int i = 0; i < count && !Engine.HasQuit; i++) Engine.Step(FrameTime);
        }

        public static void Wait(float seconds)
        {
            // Rounds to the nearest whole frame: 0.5 s gives 30 frames, while 0.005 s gives 0.3
            // and so runs no frame at all.
            Frames((int)Math.Round(seconds / FrameTime));
        }

        /// <summary>Ends the game as the platform does: OnApplicationPause(true), OnApplicationQuit, then the loop stops.</summary>
        public static void Quit()
        {
            // A second call does nothing, which lets Main call Quit after a quit command has
            // already ended the game.
            if (Engine.HasQuit) return;
            // Frames keep stepping after the request until the engine flags the quit.
            Application.Quit();
            while (!Engine.HasQuit) Engine.Step(FrameTime);
        }

        public static void Tap(float x, float y)
        {
            // Press and release fall in separate frames at the same point, so the game gets one
            // frame with the pointer down and one with it up.
            Input.PressPointer(x, y);
            Frames(1);
            Input.ReleasePointer(x, y);
            Frames(1);
        }

        public static void Swipe(float x1, float y1, float x2, float y2)
        {
            // Same as Tap, except that the release point differs from the press point; this method
            // sends no positions in between.
            Input.PressPointer(x1, y1);
            Frames(1);
            Input.ReleasePointer(x2, y2);
            Frames(1);
        }

        public static void Key(KeyCode key)
        {
            // One frame runs after the key is queued; no release is sent from here.
            Input.PressKey(key);
            Frames(1);
        }

        /// <summary>Presses a button of the cheat panel by its label; false when none was drawn.</summary>
        public static bool Gui(string label)
        {
            // The press is queued before the frame so the cheat panel drawn in that frame can
            // match it, and LastPressHit is read only after that frame.
            GUILayout.Press(label);
            Frames(1);
            return GUILayout.LastPressHit;
        }

        /// <summary>An object by its path from a root; a step "#N" is the N-th child (from 0), for lists of like-named cards.</summary>
        public static GameObject FindPath(string path)
        {
            string[] parts = path.Split('/');
            foreach (var go in Engine.SceneObjects)
            {
                // Only parentless objects named like the first part are tried, in
                // Engine.SceneObjects order; the first such root whose remaining path resolves
                // wins.
                if (go.transform.parent != null || go.name != parts[0]) continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                {
                    int index;
                    // "#2" picks the third child; an index past the end, or a name with no such
                    // child, makes t null and ends the walk for this root. "#x" does not parse as
                    // a number and is looked up as a plain name.
                    if (parts[i].StartsWith("#") && int.TryParse(parts[i].Substring(1), out index)) t = index < t.childCount ? t.GetChild(index) : null;
                    else t = t.Find(parts[i]);
                }
                // Returns null when no root resolves, which Click turns into an ArgumentException.
                if (t != null) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// Presses the button at the path, or, given a method, calls what the button would be wired
        /// to: that public method of a component of the object, with an optional argument.
        /// </summary>
        public static void Click(string path, string method = null, string argument = null)
        {
            var go = FindPath(path);
            if (go == null) throw new ArgumentException("no object at " + path);
            if (method == null)
            {
                var button = go.GetComponent<Button>();
                if (button == null) throw new ArgumentException(path + " is not a button");
                // A false result from Press is only logged, so a script keeps running past a
                // button that would not react.
                if (!button.Press()) Debug.Log("(the button " + path + " is not active or not interactable)");
                return;
            }
            // The first component with a public instance method of this name is the one used. If
            // its parameter count doesn't match the argument given, the command fails instead of
            // trying later components.
            foreach (var c in go.GetComponents<MonoBehaviour>())
            {
                var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
                if (m == null) continue;
                var parameters = m.GetParameters();
                // An argument requires exactly one parameter and no argument requires none; "click
                // X VariationClicked 2" needs a one-parameter method.
                if (parameters.Length != (argument == null ? 0 : 1)) throw new ArgumentException(method + " takes " + parameters.Length + " argument(s)");
                object[] args = null;
                if (parameters.Length == 1)
                {
                    Type type = parameters[0].ParameterType;
                    // Enum values are parsed by name and other values converted with the invariant
                    // culture, so "1.5" is one and a half on any machine.
                    args = new[] { type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
                }
                try
                {
                    m.Invoke(c, args);
                }
                catch (TargetInvocationException e)
                {
                    // Exceptions thrown inside the called method are unwrapped and logged, so a
                    // failing game method doesn't end the command loop.
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            throw new ArgumentException(path + " has no public method " + method);
        }

        /// <summary>Runs one typed command; the help text lists them.</summary>
        public static void Run(string line, TextWriter output)
        {
            // Empty entries are dropped, so "tap  10   20" has three words; a blank line, or one
            // whose first word starts with "#", is a comment and does nothing.
            string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            try
            {
                switch (w[0])
                {
                    // A missing word indexes past the array. The catch below turns that into a
                    // message, so a bare "wait" prints "cannot do that" instead of stopping the
                    // loop.
                    case "wait": Wait(Number(w[1])); break;
                    case "frames": Frames(int.Parse(w[1])); break;
                    case "tap": Tap(Number(w[1]), Number(w[2])); break;
                    case "swipe": Swipe(Number(w[1]), Number(w[2]), Number(w[3]), Number(w[4])); break;
                    // Key names are matched ignoring case, so "key escape" gives KeyCode.Escape.
                    case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
                    case "click": Click(w[1], w.Length > 2 ? w[2] : null, w.Length > 3 ? w[3] : null); break;
                    case "gui":
                        // The label is cut from the whole line, not from the split words, so inner
                        // spaces survive: "gui Add 100 coins" presses "Add 100 coins".
                        string label = line.Trim().Substring(3).Trim();
                        if (!Gui(label)) output.WriteLine("(no on-screen button labelled " + label + ")");
                        break;
                    case "show": output.Write(Show()); break;
                    // The pause and resume commands broadcast OnApplicationPause with true or
                    // false, then run one frame so the game can react.
                    case "pause": Engine.Broadcast("OnApplicationPause", true); Frames(1); break;
                    case "resume": Engine.Broadcast("OnApplicationPause", false); Frames(1); break;
                    case "quit": Quit(); break;
                    case "help": output.WriteLine(Help); break;
                    default: output.WriteLine("unknown command: " + w[0] + " (type help)"); break;
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException || e is FormatException)
            {
                // Only argument, index and format errors become this message; any other exception
                // leaves Run.
                output.WriteLine("cannot do that: " + e.Message);
            }
        }

        /// <summary>
        /// Always reads "." as the decimal point, whatever the culture of the machine.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        public const string Help =
            "commands: wait SECONDS | frames N | click PATH [METHOD [ARG]] | tap X Y | swipe X1 Y1 X2 Y2 | key KEY | " +
            "gui LABEL | show | pause | resume | quit | help";

        // ------------------------------------------------------------------ show

        static string Path(Transform t, Transform root)
        {
            var parts = new List<string>();
            // Collects names from t up to, but not including, root; t equal to root gives an empty
            // string.
            for (; t != null && t != root; t = t.parent) parts.Insert(0, t.name);
            return string.Join("/", parts);
        }

        static IEnumerable<string> Texts(GameObject root)
        {
            foreach (var t in Descendants(root.transform))
            {
                // Inactive objects and anything named "..._grid" are skipped, and Descendants does
                // not go below a grid, so long card lists stay out of Show.
                if (!t.gameObject.activeInHierarchy || t.name.EndsWith("_grid")) continue;
                var text = t.GetComponent<TMP_Text>();
                // Only enabled, non-empty texts are listed, with line breaks shown as " / ", for
                // example "Panel/prizeCoins: 100".
                if (text != null && text.enabled && text.text.Length > 0) yield return Path(t, root.transform) + ": " + text.text.Replace("\n", " / ");
            }
        }

        static IEnumerable<Transform> Descendants(Transform t)
        {
            // Depth first, each parent before its children; the starting transform itself is not
            // yielded.
            foreach (Transform c in t)
            {
                yield return c;
                if (c.name.EndsWith("_grid")) continue;
                foreach (var d in Descendants(c)) yield return d;
            }
        }

        /// <summary>
        /// Counts the slots that are active themselves and whose named child has an enabled Image;
        /// with the six HUD slots that Scene.Hud builds, the result runs from 0 to 6.
        /// </summary>
        static int Lit(GameObject indicator, string child)
        {
            int count = 0;
            foreach (Transform slot in indicator.transform)
            {
                // The ?. keeps a slot without that child from throwing; such a slot is simply not
                // counted.
                var image = slot.Find(child)?.GetComponent<Image>();
                if (slot.gameObject.activeSelf && image != null && image.enabled) count++;
            }
            return count;
        }

        /// <summary>What the screen shows: the screen, open menus with their texts, the currency, the run.</summary>
        public static string Show()
        {
            var s = new System.Text.StringBuilder();
            var manager = MenuManager.Instance;
            // Without a MenuManager instance the screen reads "(none)" instead of failing.
            s.AppendLine("--- screen: " + (manager == null ? "(none)" : manager.GetCurrentScreen().ToString()));
            foreach (var root in new[] { FindPath("MenuManager"), FindPath("PopupsManager") })
            {
                if (root == null) continue;
                foreach (Transform child in root.transform)
                {
                    var menu = child.GetComponent<GameFramework.Menu>();
                    // A child with a Menu counts as open by its isOpen flag; any other child
                    // counts when active, except blackCanvas, which is reported below as the fade.
                    bool open = menu != null ? menu.isOpen : child.gameObject.activeSelf && child.name != "blackCanvas";
                    if (!open) continue;
                    s.AppendLine("[" + child.name + "]");
                    foreach (var text in Texts(child.gameObject)) s.AppendLine("  " + text);
                }
            }
            var black = FindPath("MenuManager/blackCanvas");
            // Shown only while blackCanvas is active, with its alpha to two places, for example
            // "(fade: 0.50)".
            if (black != null && black.activeSelf) s.AppendLine("(fade: " + black.GetComponent<CanvasGroup>().alpha.ToString("0.00", CultureInfo.InvariantCulture) + ")");
            var state = StoreDataSingleton.GetInstance().StoreDataPool.Get<StoreData.GameState>();
            // The level is worked out from the stored experience on every call; it is not read
            // from a stored field.
            int level = new ExperienceHelper().GetLevelByExp(state.Experience);
            s.AppendLine("coins: " + state.Coins + "  batteries: " + state.Battery + "  level: " + level + "  experience: " + state.Experience);
            var hud = FindPath("MenuManager/GameMenu");
            var player = PlayerController.Instance;
            // The run line appears only while a game is started. Height and coins are the HUD
            // texts exactly as shown, while lives and energy count the lit slots.
            if (player != null && GameManager.Instance != null && GameManager.Instance.IsGameStarted())
            {
                s.Append("run: height " + hud.transform.Find("HUD/DistText").GetComponent<TMP_Text>().text);
                s.Append("  coins " + hud.transform.Find("HUD/CoinsText").GetComponent<TMP_Text>().text);
                s.Append("  lives " + Lit(hud.transform.Find("lives").gameObject, "life_on"));
                s.AppendLine("  energy " + Lit(hud.transform.Find("energy").gameObject, "energy_on"));
            }
            var fps = FindPath("Debug/FPSMeter");
            // Listed only while active in the hierarchy; Scene.Debugging builds the meter
            // inactive.
            if (fps != null && fps.activeInHierarchy) s.AppendLine("fps meter: " + fps.GetComponent<TMP_Text>().text.Replace("\n", " / "));
            // The labels drawn by the cheat panel in the last frame are the names that the gui
            // command accepts.
            if (GUILayout.LastFrame.Count > 0) s.AppendLine("gui: " + string.Join(" | ", GUILayout.LastFrame.Select(l => l.Replace("\n", " "))));
            s.AppendLine("---");
            return s.ToString();
        }
    }
}
