// The player's typed commands, in place of taps and gestures. Each command acts, then runs at least one frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    public static class Commands
    {
        /// <summary>The fixed frame step, in seconds.</summary>
        public const float Step = 1f / 30f;

        static readonly Vector2 Centre = new Vector2(540, 960);
        static bool s_Held;     // a finger rests on the screen between `down` and `up`
        static bool s_SceneChanged;

        // A scene loads at the end of a frame; its objects start on the next. That frame runs at once, so that the
        // next command meets a started scene, as a tap in Unity would.
        static Commands() => SceneManager.sceneUnloaded += _ => s_SceneChanged = true;

        static void StepFrame()
        {
            EngineHost.Step(Step);
            if (!s_SceneChanged) return;
            s_SceneChanged = false;
            EngineHost.Step(Step);
        }

        public const string Help =
            "commands: tap <button> | down <object> | up <object> | press <object> | slider <value> | swipe <dx> <dy> | back | suspend | resume | wait <seconds> | show | seed <n> | quit";

        /// <summary>Runs one command line; false when the player should stop (quit, or the game quit).</summary>
        public static bool Execute(string line, TextWriter output)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return true;
            int space = line.IndexOf(' ');
            string cmd = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            string[] args = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            switch (cmd)
            {
                case "tap": Tap(arg, output); Frame(); break;
                case "down": if (Pointer(arg, true, output)) s_Held = true; Frame(); break;
                case "up": Pointer(arg, false, output); Release(); break;
                case "press":
                    if (Pointer(arg, true, output)) { s_Held = true; Frame(); Pointer(arg, false, output); Release(); }
                    else Frame();
                    break;
                case "slider": MoveSlider(args, output); break;
                case "swipe": Swipe(args, output); break;
                case "back": EngineHost.PressKey(KeyCode.Escape); Frame(); break;
                case "suspend": EngineHost.SendApplicationPause(true); Frame(); break;   // the app goes to the background
                case "resume": EngineHost.SendApplicationPause(false); Frame(); break;   // and comes back
                case "wait":
                    if (args.Length == 1 && float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
                        for (int i = Math.Max(1, (int)Math.Round(seconds / Step)); i > 0; i--) Frame();
                    else { output.WriteLine("error: wait <seconds>"); Frame(); }
                    break;
                case "show": Frame(); Show(output); break;
                case "seed":   // repeatable runs: the same seed and commands give the same game
                    if (args.Length == 1 && int.TryParse(args[0], out int seed)) UnityEngine.Random.InitState(seed);
                    else output.WriteLine("error: seed <number>");
                    Frame();
                    break;
                case "quit": return false;
                case "help": output.WriteLine(Help); Frame(); break;
                default: output.WriteLine("error: unknown command '" + cmd + "'; " + Help); Frame(); break;
            }
            if (EngineHost.QuitRequested) output.WriteLine("the game quit");
            return !EngineHost.QuitRequested;
        }

        static void Frame()
        {
            if (s_Held) EngineHost.SetTouches(new Touch { fingerId = 0, position = Centre, phase = TouchPhase.Stationary });
            StepFrame();
        }

        static void Release()
        {
            if (s_Held) EngineHost.SetTouches(new Touch { fingerId = 0, position = Centre, phase = TouchPhase.Ended });
            s_Held = false;
            StepFrame();
        }

        #region Finding what is on screen

        static IEnumerable<GameObject> Named(string name) =>
            EngineHost.SceneObjects.Where(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>Active, and not collapsed to zero scale (how the game hides its credit stores).</summary>
        static bool Shown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.localScale.x == 0 || t.localScale.y == 0) return false;
            return true;
        }

        static bool Interactable(Button b)
        {
            if (!b.IsInteractable()) return false;
            for (Transform t = b.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() is CanvasGroup g && g && (!g.interactable || !g.blocksRaycasts)) return false;
            return true;
        }

        static bool Wired(GameObject go) => go.GetComponent<Button>() != null && go.GetComponent<OnClick>() != null;

        #endregion

        static void Tap(string name, TextWriter output)
        {
            List<GameObject> buttons = Named(name).Where(Wired).ToList();
            if (buttons.Count == 0) { output.WriteLine("error: no button named '" + name + "'"); return; }
            List<GameObject> shown = buttons.Where(Shown).ToList();
            if (shown.Count == 0) { output.WriteLine("error: button '" + name + "' is not shown"); return; }
            GameObject target = shown.FirstOrDefault(g => Interactable(g.GetComponent<Button>()));
            if (target == null) { output.WriteLine("error: button '" + name + "' is not interactable"); return; }
            Safely(() => UIHost.Tap(target));
        }

        /// <summary>As Unity's event system does, an exception in a handler is logged and the game goes on.</summary>
        static bool Safely(Func<bool> action)
        {
            try { return action(); }
            catch (Exception e)
            {
                Debug.LogException(e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                return true;
            }
        }

        static bool Pointer(string name, bool down, TextWriter output)
        {
            GameObject go = Named(name).FirstOrDefault(Shown);
            if (go == null) { output.WriteLine("error: no object named '" + name + "' is shown"); return false; }
            if (!Safely(() => down ? EngineHost.PointerDown(go) : EngineHost.PointerUp(go)))
                output.WriteLine("error: '" + name + "' takes no pointer " + (down ? "down" : "up"));
            return true;
        }

        /// <summary>Holds the slider's handle and drags it to value over a few frames, then lets go.</summary>
        static void MoveSlider(string[] args, TextWriter output)
        {
            Slider slider = EngineHost.SceneObjects.Where(Shown).Select(g => g.GetComponent<Slider>()).FirstOrDefault(s => s != null);
            if (args.Length != 1 || !float.TryParse(args[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float value))
                output.WriteLine("error: slider <value>");
            else if (slider == null) output.WriteLine("error: no slider is shown");
            else if (!slider.IsInteractable()) output.WriteLine("error: the slider is not interactable");
            else
            {
                GameObject handle = slider.handleRect != null ? slider.handleRect.gameObject : slider.gameObject;
                EngineHost.PointerDown(handle);
                s_Held = true;
                for (int i = 0; i < 3; i++)
                {
                    slider.value = value;
                    Frame();
                }
                EngineHost.PointerUp(handle);
                Release();
                return;
            }
            Frame();
        }

        /// <summary>One finger drags from the screen's centre by (dx, dy) pixels over ten frames.</summary>
        static void Swipe(string[] args, TextWriter output)
        {
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (args.Length != 2 || !float.TryParse(args[0], System.Globalization.NumberStyles.Float, inv, out float dx) ||
                !float.TryParse(args[1], System.Globalization.NumberStyles.Float, inv, out float dy))
            {
                output.WriteLine("error: swipe <dx> <dy>");
                Frame();
                return;
            }
            const int frames = 10;
            Vector2 step = new Vector2(dx, dy) / frames;
            for (int i = 0; i <= frames; i++)
            {
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == frames ? TouchPhase.Ended : TouchPhase.Moved;
                EngineHost.SetTouches(new Touch { fingerId = 0, position = Centre + step * i, deltaPosition = i == 0 ? Vector2.zero : step, phase = phase });
                StepFrame();
            }
            StepFrame();
        }

        static string Clean(string s) => Regex.Replace(s, "<[^>]*>", "").Replace('\n', ' ').Trim();

        /// <summary>The screen: active texts and the names of the active buttons (with their labels).</summary>
        public static void Show(TextWriter output)
        {
            output.WriteLine("--- " + SceneManager.GetActiveScene().name + " ---");
            List<GameObject> shown = EngineHost.SceneObjects.Where(Shown).ToList();
            var inButtons = new HashSet<GameObject>();
            foreach (GameObject go in shown.Where(Wired))
            {
                var label = new List<string>();
                foreach (GameObject g in SceneKit.Tree(go).Where(x => x.activeInHierarchy))
                {
                    inButtons.Add(g);
                    if (g.GetComponent<TMP_Text>() is TMP_Text t && t.enabled && Clean(t.text).Length > 0) label.Add(Clean(t.text));
                }
                if (go.GetComponent<BtnSpawnScript>() is BtnSpawnScript spawn && spawn.Block != null)
                    label.Add(spawn.Block.BlockType + " " + spawn.Block.Color);
                bool on = Interactable(go.GetComponent<Button>());
                output.WriteLine("button " + go.name + (on ? "" : " (off)") + (label.Count > 0 ? ": " + string.Join(" | ", label) : ""));
            }
            foreach (GameObject go in shown.Where(g => !inButtons.Contains(g)))
                if (go.GetComponent<TMP_Text>() is TMP_Text t && t.enabled && Clean(t.text).Length > 0)
                    output.WriteLine("text " + go.name + ": " + Clean(t.text));
            ShowField(output);
        }

        static string Rows(int xs, int zs, Func<int, int, string> cell) =>
            string.Join(" | ", Enumerable.Range(0, xs).Select(x => string.Concat(Enumerable.Range(0, zs).Select(z => cell(x, z)))));

        static string Index(V3Int v) => "(" + v.x + "," + v.y + "," + v.z + ")";

        /// <summary>The 3D field as words: filled cells per layer and the block in play (x, y up, z).</summary>
        static void ShowField(TextWriter output)
        {
            GameControl.GameManager gm = GameControl.GameManager.Instance;
            if (gm == null || gm.FieldArr == null) return;
            CellStructure[,,] f = gm.FieldArr;
            output.WriteLine("field " + f.GetLength(0) + "x" + f.GetLength(2) + " (rows x, columns z), limit " + gm.LevelConfig.Height +
                             (GameControl.GameManager.IsClassicMode ? "" : ", lives " + gm.HP));
            if (!GameControl.GameManager.IsClassicMode && SceneKit.Get(gm, "floorArr") is FloorTile[,] floor)
                output.WriteLine("floor colours: " + Rows(f.GetLength(0), f.GetLength(2), (x, z) => floor[x, z] == null ? "  " : floor[x, z].Color.ToString().Substring(0, 2)));
            for (int y = 0; y < f.GetLength(1); y++)
            {
                int filled = 0;
                string rows = Rows(f.GetLength(0), f.GetLength(2), (x, z) =>
                    f[x, y, z] == null ? " " : f[x, y, z].GetCell() != null && ++filled > 0 ? "#" : ".");
                if (filled > 0) output.WriteLine("layer " + y + ": " + rows);
            }
            var block = (Blocks.Block)SceneKit.Get(gm, "currentBlock");
            if (block != null && block.blockParts != null && block.blockParts.Any(p => p != null))
                output.WriteLine("block " + block.BlockType + " " + block.Color + " at " + Index(block.FieldIndex) + (block.InPlace ? " resting" : "") +
                                 ", cubes " + string.Join(" ", block.blockParts.Where(p => p != null).Select(p => Index(p.GetGlobalIndex()))));
        }
    }
}
