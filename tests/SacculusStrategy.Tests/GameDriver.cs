using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using SacculusStrategy;

namespace SacculusStrategy.Tests
{
    /// <summary>
    /// Runs SacculusGame as Program.Main does, frame by frame, in a real window under Xvfb.
    /// Input goes through X (xdotool), so the game reads it with Mouse.GetState and
    /// Keyboard.GetState as it does for a player. Saves and achievements go to a fresh folder.
    /// </summary>
    public sealed class GameDriver : IDisposable
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public readonly SacculusGame Game;
        public readonly string AppData;
        readonly object platform;
        readonly MethodInfo pump;

        public GameDriver(bool toMenu = true)
        {
            AppData = Path.Combine(Path.GetTempPath(), "sacculus-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Game = new SacculusGame();
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", All).GetValue(Game);
            pump = platform.GetType().GetMethod("SdlRunLoop", All);
            Frames(2);
            Xdo("windowfocus", "--sync", Game.Window.Handle == IntPtr.Zero ? "" : WindowId());
            if (toMenu)
            {
                Set("Screen", Screen.Menu);
                Frames(2);
            }
        }

        string WindowId()
        {
            var search = Process.Start(new ProcessStartInfo("xdotool", "search --name Sacculus") { RedirectStandardOutput = true });
            string id = search.StandardOutput.ReadToEnd().Trim().Split('\n')[0];
            search.WaitForExit();
            return id;
        }

        public static void Xdo(params string[] args)
        {
            var info = new ProcessStartInfo("xdotool");
            foreach (string a in args) if (a != "") info.ArgumentList.Add(a);
            Process.Start(info).WaitForExit();
        }

        public void Frames(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                pump.Invoke(platform, null);
                Game.RunOneFrame();
            }
        }

        /// <summary>Runs frames until the condition holds; fails after the given seconds.</summary>
        public void Until(Func<bool> condition, double seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds) throw new TimeoutException("condition not reached");
                Frames();
            }
        }

        public void MoveTo(int x, int y)
        {
            Rectangle bounds = Game.Window.ClientBounds;
            Xdo("mousemove", "--sync", (bounds.X + x).ToString(), (bounds.Y + y).ToString());
            Frames();
        }

        public void Click(int x, int y, int button = 1)
        {
            MoveTo(x, y);
            Xdo("mousedown", button.ToString());
            Frames(2);
            Xdo("mouseup", button.ToString());
            Frames(2);
        }

        public void Click(Rectangle r) { Click(r.Center.X, r.Center.Y); }

        public void Key(string keys)
        {
            Xdo("keydown", keys);
            Frames(2);
            Xdo("keyup", keys);
            Frames(2);
        }

        public T Get<T>(string name) { return (T)Get(Game, name); }
        public void Set(string name, object value) { Set(Game, name, value); }
        public object Call(string name, params object[] args) { return Call(Game, name, args); }

        public static object Get(object target, string name)
        {
            Type type = target.GetType();
            FieldInfo field = type.GetField(name, All);
            return field != null ? field.GetValue(target) : type.GetProperty(name, All).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            Type type = target.GetType();
            FieldInfo field = type.GetField(name, All);
            if (field != null) field.SetValue(target, value);
            else type.GetProperty(name, All).SetValue(target, value);
        }

        public static object Call(object target, string name, params object[] args)
        {
            foreach (MethodInfo method in target.GetType().GetMethods(All))
                if (method.Name == name && method.GetParameters().Length == args.Length)
                    try { return method.Invoke(target, args); }
                    catch (TargetInvocationException e) { throw e.InnerException; }
                    catch (ArgumentException) { }
            throw new MissingMethodException(name);
        }

        public void Dispose()
        {
            Game.Dispose();
            try { Directory.Delete(AppData, true); } catch (IOException) { }
        }
    }
}
