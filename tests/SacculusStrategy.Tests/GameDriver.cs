using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SacculusStrategy;
using Xunit;

namespace SacculusStrategy.Tests
{
    /// <summary>
    /// Runs SacculusGame as Program.Main does, frame by frame, in a real window under Xvfb.
    /// Mouse buttons go through X (xdotool) and keys into MonoGame's key list, so the game reads
    /// them with Mouse.GetState and Keyboard.GetState as it does for a player. Saves and
    /// achievements go to a fresh config folder that, as for a new user, does not exist yet.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly SacculusGame Game;
        public readonly string AppData;
        readonly object platform;
        readonly MethodInfo pump;

        /// <param name="appData">the folder for saves and achievements; a new one when null</param>
        /// <param name="configuration">Configuration.xml to start with; the shipped one when null</param>
        public GameDriver(bool toMenu = true, string appData = null, string configuration = null)
        {
            AppData = appData ?? Path.Combine(Path.GetTempPath(), "sacculus-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            if (configuration != null)
            {
                // The game reads its data files from the working directory.
                string work = Path.Combine(AppData, "work");
                Directory.CreateDirectory(Path.Combine(work, "level"));
                File.Copy("level/SacculusTheWargame.map", Path.Combine(work, "level/SacculusTheWargame.map"), true);
                File.Copy("Encyclopedia.txt", Path.Combine(work, "Encyclopedia.txt"), true);
                File.WriteAllText(Path.Combine(work, "Configuration.xml"), configuration);
                Directory.SetCurrentDirectory(work);
            }
            Game = new SacculusGame();
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", All).GetValue(Game);
            pump = platform.GetType().GetMethod("SdlRunLoop", All);
            Frames(2);
            if (toMenu)
            {
                Set("Screen", Screen.Menu);
                Frames(2);
            }
        }

        public static void Xdo(params string[] args)
        {
            var info = new ProcessStartInfo("xdotool");
            foreach (string a in args) info.ArgumentList.Add(a);
            Process.Start(info).WaitForExit();
        }

        public void Frames(int count = 1, bool draw = true)
        {
            for (int i = 0; i < count; i++)
            {
                pump.Invoke(platform, null);
                if (!draw) Game.SuppressDraw();
                Game.RunOneFrame();
            }
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 20, bool draw = true)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not reached");
                Frames(1, draw);
            }
        }

        /// <summary>Moves the pointer and runs frames until the game's mouse state has it.</summary>
        public void MoveTo(int x, int y)
        {
            Mouse.SetPosition(x, y);
            Until(() => Mouse.GetState().X == x && Mouse.GetState().Y == y, 5);
            Frames();
        }

        public void Click(int x, int y, int button = 1)
        {
            MoveTo(x, y);
            Func<MouseState, ButtonState> state = m => button == 1 ? m.LeftButton : m.RightButton;
            Xdo("mousedown", button.ToString());
            Until(() => state(Mouse.GetState()) == ButtonState.Pressed, 5);
            Xdo("mouseup", button.ToString());
            Until(() => state(Mouse.GetState()) == ButtonState.Released, 5);
            Frames();
        }

        public void Click(Rectangle r) { Click(r.Center.X, r.Center.Y); }

        /// <summary>
        /// Keys go into the key list that MonoGame's SDL platform fills from key events and
        /// Keyboard.GetState reads.
        /// </summary>
        static System.Collections.Generic.List<Keys> keys { get { return (System.Collections.Generic.List<Keys>)
            typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); } }

        public void KeyDown(params Keys[] down) { keys.AddRange(down); Frames(); }
        public void KeyUp(params Keys[] up) { foreach (Keys k in up) keys.Remove(k); Frames(2); }
        public void Key(params Keys[] press) { KeyDown(press); KeyUp(press); }

        public T Get<T>(string name)
        {
            FieldInfo field = typeof(SacculusGame).GetField(name, All);
            return (T)(field != null ? field.GetValue(Game) : typeof(SacculusGame).GetProperty(name, All).GetValue(Game));
        }

        public void Set(string name, object value)
        {
            FieldInfo field = typeof(SacculusGame).GetField(name, All);
            if (field != null) field.SetValue(Game, value);
            else typeof(SacculusGame).GetProperty(name, All).SetValue(Game, value);
        }

        public object Call(string name, params object[] args)
        {
            foreach (MethodInfo method in typeof(SacculusGame).GetMethods(All))
                if (method.Name == name && method.GetParameters().Length == args.Length)
                    try { return method.Invoke(Game, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                    catch (ArgumentException) { }
            throw new MissingMethodException(name);
        }

        public Level Level(string id)
        {
            foreach (Level level in Get<System.Collections.Generic.List<Level>>("Campaign"))
                if (level.ID == id) return level;
            throw new ArgumentException(id);
        }

        /// <summary>Starts a level as a campaign click does and clicks through its briefing.</summary>
        public void Enter(string id)
        {
            if (Get<Screen>("Screen") == Screen.Level) Set("Screen", Screen.Campaign);
            Call("StartLevel", Level(id));
            Until(() => Get<Screen>("Screen") == Screen.LoadingLevel && !Get<bool>("TransitionInProgress"));
            Click(60, 300);
            Until(() => Get<Screen>("Screen") == Screen.Level);
        }

        /// <summary>Loads a level as LoadGame does (BeginScreen) and closes its objectives window.</summary>
        public void Begin(string id, DifficultyLevel difficulty = DifficultyLevel.Standard)
        {
            Set("Difficulty", difficulty);
            Set("presentLevel", Level(id));
            Call("BeginScreen", Screen.Level);
            Set("Screen", Screen.Level);
            Set("ObjectiveWindowDisplayed", false);
            Frames(2);
        }

        public System.Collections.Generic.List<Unit> Units { get { return Get<System.Collections.Generic.List<Unit>>("Units"); } }
        public Node Node(int x, int y) { return Get<System.Collections.Generic.List<System.Collections.Generic.List<Node>>>("Map")[x][y]; }
        public Unit At(int x, int y) { return (Unit)Call("OccupiedBy", Node(x, y)); }
        public Unit Named(string name) { return Units.Find(u => u.Name == name); }
        public EndType Ended { get { return Get<EndType>("currentEndType"); } }

        /// <summary>Places a unit on a tile with the game's DeplaceUnit, which fires MOVECOMPLETE.</summary>
        public void Walk(Unit unit, int x, int y) { Call("DeplaceUnit", unit, Node(x, y)); }

        /// <summary>Kills units as a lethal hit does: HP to 0, then UNITKILLED.</summary>
        public void Kill(Predicate<Unit> which, Unit killer = null)
        {
            foreach (Unit u in Units.FindAll(which))
            {
                u.HP = 0;
                Call("TriggerEvents", "UNITKILLED", u, killer);
            }
        }

        /// <summary>Clicks through the open dialogue to its end.</summary>
        public void Talk()
        {
            while (Get<object>("dialogueDisplayed") != null) Call("DialogueProceed");
        }

        public bool Objective(string code) { return (bool)Call("ObjectiveIsCompleted", code); }

        /// <summary>Screen point of a map tile at the current scroll.</summary>
        public Point Tile(int x, int y)
        {
            return new Point((int)((x - Get<float>("StartingAtFieldX")) * 40) + 20, (int)((y - Get<float>("StartingAtFieldY")) * 40) + 44);
        }

        /// <summary>Runs frames without drawing, holding Ctrl (the game's fast movement), until the condition holds.</summary>
        public void Fast(Func<bool> condition, double seconds = 60)
        {
            keys.Add(Keys.LeftControl);
            try { Until(condition, seconds, false); }
            finally { keys.Remove(Keys.LeftControl); }
        }

        /// <summary>Ends the turn with T and waits for the enemy turn to hand it back.</summary>
        public void EndTurn()
        {
            Key(Keys.T);
            Assert.Equal(Turn.Enemy, Get<Turn>("TurnPhase"));
            Fast(() => Get<Turn>("TurnPhase") == Turn.Player && !Get<bool>("AnimationInProgress"));
        }

        public string SavedFile(string name) { return Path.Combine(AppData, "Sacculus The Wargame", name); }

        public void Dispose()
        {
            Game.Dispose();
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        }
    }
}
