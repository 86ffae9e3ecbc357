// The example that does the Unity player's part: the commands that feed input (keys, mouse, typed
// text, sliders, toggles) and print what is on screen. Each runs on the frame thread between frames
// and runs the frames it needs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The text command language of the host: Run parses a line, Execute changes input state
    /// through PlayerLoop and moves time on through Runner, and the Print methods describe what is
    /// on screen.
    /// </summary>
    internal static class Commands
    {
        /// <summary>
        /// Every message goes through this writer, and Run flushes it after each command, so output
        /// reaches the reader line by line.
        /// </summary>
        internal static TextWriter Out = Console.Out;
        /// <summary>
        /// Set by "quit" or "exit"; Program's main loop checks it between commands.
        /// </summary>
        internal static bool QuitRequested;

        /// <summary>
        /// Printed by "help" and appended to the error raised for an unknown command.
        /// </summary>
        internal const string HELP =
            "type <name> <text> | click <name> | mouse <x> <y> | down | up | key <KeyCode> [seconds|down|up] | scroll <amount> | " +
            "slider <name> <value> | toggle <name> on|off | wait <seconds> | ui | world | scene <name> | quit";

        /// <summary>
        /// Runs one command line; a blank line or one starting with '#' does nothing.
        /// </summary>
        internal static void Run(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                return;
            // The command is echoed before it runs, so its output, or its error, follows it in the
            // log.
            Out.WriteLine("> " + line);
            // Splits into at most two parts, the command word and the rest, so names and typed
            // text keep their inner spaces; the trimmed line is never empty here, so parts[0]
            // always exists.
            string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            // Any failure, such as a missing object, an unparsable number or an unknown key, is
            // printed as "error: ..." and the host carries on; frames already run are not undone.
            try
            {
                Execute(parts[0].ToLowerInvariant(), rest);
            }
            catch (Exception e)
            {
                Out.WriteLine("error: " + e.Message);
            }
            Out.Flush();
        }

        private static void Execute(string command, string rest)
        {
            // Word-split arguments; commands whose names may hold spaces (click, slider, toggle)
            // work from the whole rest instead.
            string[] args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (command)
            {
                case "type":
                    // The field's name is the first word and the text is everything after it, so
                    // "type ChatInput hello there" puts "hello there" into ChatInput.
                    InputField field = Need<InputField>(args.Length > 0 ? args[0] : string.Empty);
                    field.text = rest.Length > args[0].Length ? rest.Substring(args[0].Length + 1) : string.Empty;
                    Runner.RunFrame();
                    break;
                case "click":
                    // The whole rest is the name, so "click Log in" looks for an object named, or
                    // showing the text, "Log in".
                    Click(Find(rest) ?? throw new ArgumentException($"no active object '{rest}'"));
                    break;
                case "mouse":
                    PlayerLoop.SetMousePosition(Number(args, 0), Number(args, 1));
                    Runner.RunFrame();
                    break;
                case "down":
                case "up":
                    // Only button 0, the left button, is pressed or released; "down" with no "up"
                    // after it leaves the button held.
                    PlayerLoop.SetMouseButton(0, command == "down");
                    Runner.RunFrame();
                    break;
                case "key":
                    KeyCode key = ParseKey(args.Length > 0 ? args[0] : string.Empty);
                    string hold = args.Length > 1 ? args[1].ToLowerInvariant() : string.Empty;
                    // "key W" taps W for one frame, "key W 0.5" holds it for about half a second,
                    // "key W down" presses it and leaves it held, and "key W up" releases it; one
                    // more frame always runs so the game sees the final state.
                    PlayerLoop.SetKey(key, hold != "up");
                    if (hold != "down" && hold != "up")
                    {
                        if (args.Length > 1)
                            Runner.RunFor(Number(args, 1));
                        else
                            Runner.RunFrame();
                        PlayerLoop.SetKey(key, false);
                    }
                    Runner.RunFrame();
                    break;
                case "scroll":
                    PlayerLoop.Scroll(Number(args, 0));
                    Runner.RunFrame();
                    break;
                case "slider":
                    // The last word is the value and the words before it are the name, so "slider
                    // Master Volume 0.5" sets the slider under "Master Volume" to 0.5.
                    Need<Slider>(Head(rest)).value = Number(args, args.Length - 1);
                    Runner.RunFrame();
                    break;
                case "toggle":
                    // The toggle turns on only when at least two words are given and the last one
                    // is "on" in any case; every other ending turns it off.
                    Need<Toggle>(Head(rest)).isOn = args.Length > 1 && args[args.Length - 1].ToLowerInvariant() == "on";
                    Runner.RunFrame();
                    break;
                case "wait":
                    // RunFor loops do-while, so even "wait 0" runs one frame.
                    Runner.RunFor(Number(args, 0));
                    break;
                case "ui":
                    PrintUi();
                    break;
                case "world":
                    PrintWorld();
                    break;
                case "scene":
                    SceneManager.LoadScene(rest);
                    // SceneManager.LoadScene builds the scene through Scenes.Build, and the two
                    // frames that follow let the new objects run.
                    Runner.RunFrames(2);
                    break;
                case "quit":
                case "exit":
                    // Only sets the flag; Program leaves its loop on its next check and exits the
                    // process.
                    QuitRequested = true;
                    break;
                case "help":
                    Out.WriteLine(HELP);
                    break;
                default:
                    throw new ArgumentException($"unknown command '{command}'; {HELP}");
            }
        }

        private static float Number(string[] args, int index)
        {
            // An index of -1, which "slider" passes when it has no arguments, fails here like a
            // missing argument; the invariant culture makes "0.5" parse the same under every
            // system locale.
            if (index < 0 || index >= args.Length || !float.TryParse(args[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                throw new ArgumentException("a number is missing");
            return value;
        }

        /// <summary>
        /// The text before the last word: the name in "slider Master Volume 0.5".
        /// </summary>
        private static string Head(string rest)
        {
            // "Master Volume 0.5" gives "Master Volume"; text with no space is returned whole.
            int space = rest.LastIndexOf(' ');
            return space < 0 ? rest : rest.Substring(0, space).Trim();
        }

        private static KeyCode ParseKey(string name)
        {
            // KeyCode has no member named Enter, so "Enter" is mapped to Return; other names match
            // KeyCode members ignoring case, so "space" works.
            if (name.Equals("Enter", StringComparison.OrdinalIgnoreCase))
                return KeyCode.Return;
            if (Enum.TryParse(name, true, out KeyCode key))
                return key;
            throw new ArgumentException($"unknown KeyCode '{name}'");
        }

        /// <summary>
        /// Moves the mouse to the object's screen centre, presses and releases the left button.
        /// </summary>
        internal static void Click(GameObject target)
        {
            // Three frames (move, press, release), so the pointer is already over the target when
            // the press arrives, as it is with a real mouse.
            Vector2 at = ScreenCentre(target);
            PlayerLoop.SetMousePosition(at.x, at.y);
            Runner.RunFrame();
            PlayerLoop.SetMouseButton(0, true);
            Runner.RunFrame();
            PlayerLoop.SetMouseButton(0, false);
            Runner.RunFrame();
            Out.WriteLine($"clicked {target.name} at ({at.x:0}, {at.y:0})");
        }

        private static Vector2 ScreenCentre(GameObject go)
        {
            // UI under a canvas is measured through PlayerLoop's screen rectangle; anything else
            // is projected with Camera.main, which needs a camera tagged "MainCamera", as
            // Scenes.MakeCamera sets.
            if (go.transform is RectTransform rt && go.GetComponentInParent<Canvas>() != null)
                return PlayerLoop.GetScreenRect(rt).center;
            return Camera.main.WorldToScreenPoint(go.transform.position);
        }

        private static T Need<T>(string name) where T : Component
        {
            GameObject go = Find(name) ?? throw new ArgumentException($"no active object '{name}'");
            // GetComponentInChildren checks the object itself before its children, so a name may
            // point at the control or at a label above it, such as the OptionSlider text holding
            // the slider.
            return go.GetComponentInChildren<T>() ?? throw new ArgumentException($"'{name}' has no {typeof(T).Name}");
        }

        /// <summary>
        /// An active object by name (then ignoring case), or by the end of its path ("Parent/Child"),
        /// else by the text it shows (the button under a label); "name#2" takes the second match.
        /// </summary>
        internal static GameObject Find(string spec)
        {
            // A trailing "#n" picks the n-th match: "PlayButton#2" gives the second. A '#' in
            // first place is not taken as an index, and an n below 1 or past the matches gives
            // null.
            int index = 1;
            int hash = spec.LastIndexOf('#');
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out int n))
            {
                index = n;
                spec = spec.Substring(0, hash);
            }
            // Only objects active in the hierarchy can be found, so hidden panels and pooled
            // objects never match.
            List<GameObject> live = PlayerLoop.AllGameObjects.Where(go => go.activeInHierarchy).ToList();
            // With a slash the spec matches the tail of the full path: "LoginPanel/LoginButton"
            // matches "/LoginCanvas/LoginPanel/LoginButton". PathOf starts with '/', so a spec
            // naming a whole path from the root matches too.
            List<GameObject> found = live.Where(go => spec.Contains('/') ? PathOf(go).EndsWith("/" + spec) : go.name == spec).ToList();
            if (found.Count == 0)
                found = live.Where(go => go.name.Equals(spec, StringComparison.OrdinalIgnoreCase)).ToList();
            if (found.Count == 0)
            {
                // Last resort, matching the shown text exactly: a matching label is replaced by
                // the Selectable above it, else by the one below it, else kept as it is.
                // Selectables sort first, in their found order, so a button labelled "Log in"
                // comes before a heading with the same text, and Distinct drops a button reached
                // twice.
                found = live.Where(go => TextOf(go) == spec)
                    .Select(go => go.GetComponentInParent<Selectable>()?.gameObject ?? go.GetComponentInChildren<Selectable>()?.gameObject ?? go)
                    .OrderBy(go => go.GetComponent<Selectable>() == null)
                    .Distinct().ToList();
            }
            return index >= 1 && index <= found.Count ? found[index - 1] : null;
        }

        private static string PathOf(GameObject go)
        {
            // Builds "/Root/Child/Leaf" from the leaf upwards.
            string path = string.Empty;
            for (Transform t = go.transform; t != null; t = t.parent)
                path = "/" + t.name + path;
            return path;
        }

        private static string TextOf(GameObject go)
        {
            // A legacy Text wins over a TextMeshProUGUI; null when neither is present, which
            // Describe and PrintWorld use to add no text.
            return go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text;
        }

        private static bool IsScreenCanvas(GameObject go)
        {
            Canvas canvas = go.GetComponent<Canvas>();
            // World-space canvases, such as the entity canvases, are left to PrintWorld and are
            // not treated as screen UI.
            return canvas != null && canvas.renderMode != RenderMode.WorldSpace;
        }

        /// <summary>
        /// Active objects under the screen canvases, with kind, text and screen position, then the
        /// immediate-mode GUI labels (the FPS line).
        /// </summary>
        internal static void PrintUi()
        {
            Out.WriteLine($"scene {SceneManager.GetActiveScene().name}, screen {Screen.width}x{Screen.height}");
            foreach (GameObject root in Roots().Where(IsScreenCanvas))
                PrintUi(root.transform, 0);
            // GUI rectangles count y from the top of the screen, so y is flipped against the
            // screen height before printing.
            foreach ((UnityEngine.Rect rect, string text) label in PlayerLoop.GuiLabels)
                Out.WriteLine($"GUI \"{label.text}\" at ({label.rect.x:0}, {Screen.height - label.rect.y:0})");
        }

        private static void PrintUi(Transform t, int depth)
        {
            GameObject go = t.gameObject;
            // An inactive object is skipped together with its whole subtree.
            if (!go.activeInHierarchy)
                return;
            string line = new string(' ', depth * 2) + go.name + Describe(go);
            if (t is RectTransform rt)
            {
                UnityEngine.Rect r = PlayerLoop.GetScreenRect(rt);
                line += $" at ({r.center.x:0}, {r.center.y:0}) {r.width:0}x{r.height:0}";
            }
            Out.WriteLine(line);
            for (int i = 0; i < t.childCount; i++)
                PrintUi(t.GetChild(i), depth + 1);
        }

        private static string Describe(GameObject go)
        {
            string kind = string.Empty;
            // Only the first kind that matches is shown, in the order InputField, Toggle, Slider,
            // Button, text, other Graphic; a button with an Image therefore reads "[Button]", not
            // "[Image]".
            if (go.GetComponent<InputField>() is InputField field)
                kind = $" [InputField] = \"{field.text}\"";
            else if (go.GetComponent<Toggle>() is Toggle toggle)
                kind = " [Toggle] " + (toggle.isOn ? "on" : "off");
            else if (go.GetComponent<Slider>() is Slider slider)
                kind = $" [Slider] {slider.value:0.##}";
            else if (go.GetComponent<Button>() is Button button)
                kind = " [Button]" + (button.interactable ? string.Empty : " (not interactable)");
            else if (TextOf(go) is string text)
                kind = $" \"{text.Replace("\n", "\\n")}\"";
            else if (go.GetComponent<Graphic>() is Graphic graphic)
                kind = " [" + graphic.GetType().Name + "]";
            // Transparency below 0.99 is added whatever the kind, so faded or hidden graphics show
            // "alpha 0".
            if (go.GetComponent<Graphic>() is Graphic g && g.color.a < 0.99f)
                kind += $" alpha {g.color.a:0.##}";
            return kind;
        }

        /// <summary>
        /// Objects outside the screen canvases: names, world positions, what they show; the
        /// inactive pooled objects are only counted.
        /// </summary>
        internal static void PrintWorld()
        {
            Out.WriteLine($"scene {SceneManager.GetActiveScene().name}");
            // The entity map exists only in GameWorld; "GetInstance?." gives null instead of
            // throwing when there is no GameManager.
            Map map = SceneManager.GetActiveScene().name == "GameWorld" ? GameManager.GetInstance?.Map : null;
            // Maps each entity's child object to its ObjectDesc name; GroupBy then First keeps one
            // name when two entities share a child, which ToDictionary alone would reject as a
            // duplicate key. This must be filled before the tree walk below reads it.
            entityNames = map == null ? new Dictionary<GameObject, string>() : map.Entities.Values.Concat(map.StaticEntities.Values)
                .Where(entity => entity.Child != null).GroupBy(entity => entity.Child).ToDictionary(group => group.Key, group => group.First().ObjectDesc.Name);
            // Counted by reference across the whole recursive walk and printed once at the end.
            int pooled = 0;
            foreach (GameObject root in Roots().Where(go => !IsScreenCanvas(go)))
                PrintWorld(root.transform, 0, ref pooled);
            Out.WriteLine($"({pooled} inactive pooled objects not shown)");
            if (map != null)
                PrintCells(map.TileMap);
            else if (SceneManager.GetActiveScene().name == "Editor")
                foreach (string name in new[] { "GroundTilemap", "ObjectTilemap" })
                    PrintCells(GameObject.Find(name).GetComponent<Tilemap>());
        }

        /// <summary>
        /// Filled by PrintWorld() and read by PrintWorld(Transform, ...); it is rebuilt on every
        /// "world" command.
        /// </summary>
        private static Dictionary<GameObject, string> entityNames;

        /// <summary>
        /// A tilemap's cells, a row a line from the top, a letter a tile (see the legend).
        /// </summary>
        private static void PrintCells(Tilemap tilemap)
        {
            // A tilemap with no cells has zero size, and the printing loops below would then make
            // no rows.
            if (tilemap.size.x == 0)
            {
                Out.WriteLine($"{tilemap.name}: no cells");
                return;
            }
            List<string> names = new List<string>();
            // Inclusive bounds: an origin of (-2, 0) and a size of (5, 3) give x from -2 to 2 and
            // y from 0 to 2.
            int minX = tilemap.origin.x, maxX = minX + tilemap.size.x - 1;
            int minY = tilemap.origin.y, maxY = minY + tilemap.size.y - 1;
            Out.WriteLine($"{tilemap.name} cells from ({minX}, {minY}) to ({maxX}, {maxY}):");
            // From the highest y down, so the printout looks like the map does on screen.
            for (int y = maxY; y >= minY; y--)
            {
                char[] row = new char[maxX - minX + 1];
                for (int x = minX; x <= maxX; x++)
                {
                    TileBase tile = tilemap.GetTile(new Vector3Int(x, y, 0));
                    if (tile != null && !names.Contains(tile.name))
                        names.Add(tile.name);
                    // Letters go to tile names in the order they are first met, scanning from the
                    // top row and left to right; empty cells print '.'.
                    row[x - minX] = tile == null ? '.' : (char)('a' + names.IndexOf(tile.name));
                }
                Out.WriteLine("  " + new string(row));
            }
            // The legend pairs each letter with its tile name, for example "a Ground_3, b
            // Ground_7".
            Out.WriteLine("  " + string.Join(", ", names.Select((name, i) => (char)('a' + i) + " " + name)));
        }

        private static void PrintWorld(Transform t, int depth, ref int pooled)
        {
            GameObject go = t.gameObject;
            // Only inactive objects named "heldEntity" count as pooled and are skipped with their
            // children; any other inactive object is printed and marked "inactive".
            if (!go.activeSelf && go.name == "heldEntity")
            {
                pooled++;
                return;
            }
            Vector3 p = t.position;
            string line = new string(' ', depth * 2) + go.name + $" ({p.x:0.##}, {p.y:0.##})";
            if (entityNames.TryGetValue(go, out string entity))
                line += " = " + entity;
            if (!go.activeInHierarchy)
                line += " inactive";
            if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sr && sr.sprite != null)
                line += " sprite " + sr.sprite.name;
            if (go.GetComponent<Camera>() is Camera camera)
                line += $" camera size {camera.orthographicSize:0.##}";
            if (TextOf(go) is string text && text.Length > 0)
                line += $" \"{text}\"";
            Out.WriteLine(line);
            for (int i = 0; i < t.childCount; i++)
                PrintWorld(t.GetChild(i), depth + 1, ref pooled);
        }

        private static IEnumerable<GameObject> Roots()
        {
            // Top-level objects from PlayerLoop's list; both printers start their walks from
            // these.
            return PlayerLoop.AllGameObjects.Where(go => go.transform.parent == null);
        }
    }
}
