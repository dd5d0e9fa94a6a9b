// Stand-in for Unity (the player loop, the console, Time, Input, KeyCode, Debug): runs the scene frame by frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        // False lets tests step frames without sleeping; setting GAME_REALTIME=0 does the same for a whole run.
        public static bool RealTime = Environment.GetEnvironmentVariable("GAME_REALTIME") != "0";

        const float FrameTime = 1f / 30;
        const float FixedTime = 0.02f;
        static Action scene0;
        static bool inFrame;
        static double nextFrame, fixedLeft;
        static int loadScene = -1;
        internal static bool quit;
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly HashSet<string> additiveScenes = new HashSet<string>();
        static readonly List<Func<bool>> steps = new List<Func<bool>>();

        public static void Start(Action buildScene0)
        {
            scene0 = buildScene0;
            scene0();
        }

        // Runs step once a frame, after the coroutines, until it returns false (or throws: logged); the timers of
        // FairyGUI (transitions, tweens, movie clips, books, typers), DOTween and the SDK's answers.
        internal static void EachFrame(Func<bool> step) { steps.Add(step); }

        // One frame: input, Start, FixedUpdate, Update, coroutines, EachFrame steps, LateUpdate, OnGUI, end of frame.
        public static void Step(float deltaTime)
        {
            if (inFrame) throw new InvalidOperationException("Player.Step called inside a frame.");
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                Input.NextFrame();
                foreach (AsyncOperation op in operations.ToArray()) op.Tick();
                operations.RemoveAll(op => op.done);
                List<Behaviour> live = Behaviours();
                foreach (Behaviour b in live) StartOnce(b);
                // Unity caps the time fed to this loop at Time.maximumDeltaTime, but here the
                // whole step is caught up. For example, Step(1) at timeScale 1 runs 50
                // FixedUpdates in one frame.
                for (fixedLeft += Time.deltaTime; fixedLeft >= FixedTime - 1e-6; fixedLeft -= FixedTime)
                {
                    Coroutines.fixedSteps++;
                    foreach (Behaviour b in live) if (Live(b)) Scene.Send(b, Message.FixedUpdate);
                    Coroutines.Resume(Wait.Fixed);
                }
                foreach (Behaviour b in live)
                {
                    if (!Live(b)) continue;
                    StartOnce(b);
                    Scene.Send(b, Message.Update);
                }
                Coroutines.Resume(Wait.Frame);
                foreach (Func<bool> step in steps.ToArray())
                {
                    bool more;
                    try { more = step(); }
                    catch (Exception e) { Debug.LogException(e); more = false; }
                    if (!more) steps.Remove(step);
                }
                foreach (Behaviour b in live) if (Live(b) && b.started) Scene.Send(b, Message.LateUpdate);
                // OnGUI once for each key event of the frame, then once to repaint.
                Input.events.Add(new Event());
                // Unity also sends a Layout event to OnGUI before each of its other events, but
                // this loop sends none.
                foreach (Event e in Input.events)
                {
                    Event.current = e;
                    foreach (Behaviour b in live) if (Live(b) && b.started) Scene.Send(b, Message.OnGUI);
                }
                Event.current = null;
                Coroutines.endOfFrames++;
                Coroutines.Resume(Wait.EndOfFrame);
                Scene.ProcessDestroys();
                if (loadScene >= 0) LoadNow();
                Scene.Compact();
            }
            finally
            {
                inFrame = false;
            }
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.isEnabled && b.awoken && b.gameObject.activeInHierarchy; }

        static void StartOnce(Behaviour b)
        {
            if (b.started || !Live(b)) return;
            b.started = true;
            Scene.Send(b, Message.Start);
        }

        static List<Behaviour> Behaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject g in Scene.objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Behaviour b && Array.Exists(Scene.Messages(b.GetType()), m => m != null)) list.Add(b);
            return list;
        }

        // Scene 0 is rebuilt by the builder; any other scene is empty. Applied at the end of the frame.
        internal static void LoadScene(int index) { loadScene = index == 0 ? 0 : 1; }

        static void LoadNow()
        {
            int index = loadScene;
            loadScene = -1;
            additiveScenes.Clear();
            foreach (GameObject g in Scene.objects.ToArray())
                if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) Scene.DestroyNow(g);
            Scene.Compact();
            if (index == 0 && scene0 != null)
            {
                try { scene0(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // Destroys every GameObject (DontDestroyOnLoad ones too), stops coroutines, clears input and time.
        public static void Reset()
        {
            foreach (GameObject g in Scene.objects.ToArray())
                if (!g.destroyed && g.transform.parent == null) Scene.DestroyNow(g);
            foreach (GameObject g in Scene.objects.ToArray()) Scene.DestroyNow(g);
            Scene.ProcessDestroys();
            Scene.Compact();
            Coroutines.Clear();
            operations.Clear();
            additiveScenes.Clear();
            Input.Clear();
            Time.Reset();
            fixedLeft = 0;
            loadScene = -1;
            quit = false;
            Event.current = null;
        }

        // Runs one console command and returns what it printed.
        public static string Execute(string commandLine)
        {
            StringWriter output = new StringWriter();
            Command(commandLine, output);
            return output.ToString();
        }

        // Reads commands from input between frames, frames at 30/s; returns at end of input or quit.
        public static void RunConsole(TextReader input, TextWriter output)
        {
            quit = false;
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = input.ReadLine()) != null) lines.Add(line);
                }
                catch (Exception e) { Debug.LogException(e); }
                finally { lines.CompleteAdding(); }
            });
            reader.IsBackground = true;
            reader.Start();
            while (!quit)
            {
                if (lines.TryTake(out string line, RealTime ? 0 : Timeout.Infinite))
                {
                    try { Command(line, output); }
                    catch (Exception e) { Debug.LogException(e); }
                    output.Flush();
                }
                else if (lines.IsCompleted) break;
                else Frame();
            }
        }

        static void Frame()
        {
            if (RealTime)
            {
                double now = Time.clock.Elapsed.TotalSeconds;
                if (nextFrame < now) nextFrame = now;
                if (nextFrame > now) Thread.Sleep(TimeSpan.FromSeconds(nextFrame - now));
                nextFrame += FrameTime;
            }
            Step(FrameTime);
        }

        static void Print(TextWriter output, string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            output.Write(text.EndsWith("\n") ? text : text + "\n");
        }

        static void Command(string commandLine, TextWriter output)
        {
            string line = commandLine.Trim();
            if (line.Length == 0) return;
            quit = false;
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (name)
            {
                case "quit":
                    quit = true;
                    return;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds) || seconds < 0)
                    {
                        Print(output, "error: wait SECONDS");
                        break;
                    }
                    for (int i = Math.Max(1, (int)Math.Round(seconds / FrameTime)); i > 0 && !quit; i--) Frame();
                    return;
                case "key":
                    string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    string mode = words.Length == 2 ? words[1] : "";
                    if (words.Length < 1 || words.Length > 2 || !Enum.TryParse(words[0], true, out KeyCode key) || !Enum.IsDefined(key) || (mode != "" && mode != "down" && mode != "up"))
                    {
                        Print(output, "error: key KEY [down|up] (KEY: a KeyCode name)");
                        break;
                    }
                    Input.Queue(key, mode != "up");
                    Frame();
                    if (mode == "") Input.Queue(key, false);
                    return;
                case "tree":
                    Print(output, FairyGUI.UIConsole.Tree());
                    break;
                case "click":
                    Print(output, FairyGUI.UIConsole.Click(rest));
                    break;
                case "type":
                    int cut = rest.IndexOf(' ');
                    Print(output, FairyGUI.UIConsole.Type(cut < 0 ? rest : rest.Substring(0, cut), cut < 0 ? "" : rest.Substring(cut + 1)));
                    break;
                default:
                    Print(output, "error: unknown command '" + name + "' (tree, click, key, type, wait, quit)");
                    break;
            }
            Frame();
        }
    }

    public static class Time
    {
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static double now;
        internal static int frame;
        static float step, scaledStep, scale = 1;

        /// <summary>
        /// Inside FixedUpdate this still gives the frame's scaled step (1/30 from the console),
        /// unlike Unity, which returns fixedDeltaTime there.
        /// </summary>
        public static float deltaTime { get { return scaledStep; } }
        public static float unscaledDeltaTime { get { return step; } }
        public static float time { get { return (float)now; } }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }

        internal static void Advance(float seconds)
        {
            step = seconds;
            scaledStep = seconds * scale;
            now += scaledStep;
            frame++;
        }

        internal static void Reset()
        {
            now = 0;
            frame = 0;
            step = scaledStep = 0;
            scale = 1;
        }
    }

    // Keys pressed through the console: down and held from the next frame on, up in the frame after the release.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly List<(KeyCode key, bool press)> queued = new List<(KeyCode, bool)>();
        internal static readonly List<Event> events = new List<Event>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool anyKeyDown { get { return down.Count > 0; } }

        internal static void Queue(KeyCode key, bool press) { queued.Add((key, press)); }

        internal static void NextFrame()
        {
            down.Clear();
            up.Clear();
            events.Clear();
            foreach ((KeyCode key, bool press) in queued)
            {
                if (press ? held.Add(key) && down.Add(key) : held.Remove(key) && up.Add(key)) events.Add(new Event { keyCode = key, isKey = true });
            }
            queued.Clear();
        }

        internal static void Clear()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            queued.Clear();
            events.Clear();
        }
    }

    // Log lines go to standard error.
    public static class Debug
    {
        /// <summary>
        /// This is always false, as in a non-development player build, whereas Unity returns true
        /// in the editor.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }
        public static void Log(object message) { Console.Error.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + (message ?? "Null")); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
        internal static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
    }
}
