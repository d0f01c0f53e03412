// Stand-in for the game (Kerbal Space Program): it loads the plug-ins in the given GameData
// folders, starts their [KSPAddon(Startup.Instantly)] classes as the game does at launch, then
// runs frames and takes typed commands, one a line, in place of a player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using KSP.UI.Screens;
using UnityEngine;

namespace KspHost
{
    public static class Program
    {
        private const string Usage = "usage: frame [N] | focus on|off | scene NAME | toolbar | icon | click TEXT | show | game FOLDER UT | save | ut | wheel PITCH YAW ROLL AUTHORITY | postload | quit";
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private static readonly List<Assembly> plugins = new List<Assembly>();

        public static int Main(string[] args)
        {
            KSPUtil.ApplicationRootPath = Environment.CurrentDirectory;
            HighLogic.LoadedScene = GameScenes.LOADING;
            foreach (string gameData in args) LoadPlugins(gameData);
            foreach (Type type in plugins.SelectMany(plugin => plugin.GetTypes()))
            {
                KSPAddon addon = type.GetCustomAttribute<KSPAddon>();
                // Only Startup.Instantly addons are created, and only once, at launch. LoadScene
                // never creates the addons whose startup names a scene, whereas the game creates
                // those each time it enters a matching scene.
                if (addon != null && addon.startup == KSPAddon.Startup.Instantly) new GameObject(type.Name).AddComponent(type);
            }
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + line);
                if (line == "quit") break;
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                try { if (!Run(words, line.Substring(words[0].Length).Trim())) Console.WriteLine(Usage); }
                catch (Exception ex) { Console.WriteLine(line + " failed: " + ex.GetBaseException().Message); }
            }
            foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>()) UnityEngine.Object.Destroy(gameObject);
            return 0;
        }

        private static void LoadPlugins(string gameData)
        {
            if (!Directory.Exists(gameData)) { Console.WriteLine("no GameData folder " + gameData); return; }
            foreach (string mod in Directory.GetDirectories(gameData).OrderBy(dir => dir, StringComparer.Ordinal))
            {
                string pluginDir = Path.Combine(mod, "Plugins");
                if (!Directory.Exists(pluginDir)) continue;
                // Only .dll files directly inside a mod's Plugins folder are loaded here. The game
                // loads assemblies found anywhere under GameData, including its root.
                foreach (string dll in Directory.GetFiles(pluginDir, "*.dll").OrderBy(file => file, StringComparer.Ordinal))
                {
                    string name = AssemblyName.GetAssemblyName(dll).Name;
                    if (AppDomain.CurrentDomain.GetAssemblies().Any(loaded => loaded.GetName().Name == name)) { Console.WriteLine("skipped " + dll + ": " + name + " is already loaded"); continue; }
                    plugins.Add(Assembly.LoadFrom(Path.GetFullPath(dll)));
                    Console.WriteLine("loaded " + dll);
                }
            }
        }

        /// <summary>Runs one command; false when it is unknown or its arguments are bad.</summary>
        private static bool Run(string[] words, string rest)
        {
            switch (words[0])
            {
                case "frame":
                    int count = 1;
                    if (words.Length > 2 || words.Length == 2 && (!int.TryParse(words[1], out count) || count < 1)) return false;
                    for (int i = 0; i < count; i++) Frame();
                    Console.WriteLine("ran " + count + " frame(s); time " + Time.unscaledTime.ToString("F2", Invariant) + " s");
                    return true;
                case "focus":
                    if (words.Length != 2 || words[1] != "on" && words[1] != "off") return false;
                    Application.isFocused = words[1] == "on";
                    Send("OnApplicationFocus", Application.isFocused);
                    Console.WriteLine("focus " + words[1]);
                    return true;
                case "scene":
                    if (words.Length != 2 || !Enum.TryParse(words[1], true, out GameScenes scene) || !Enum.IsDefined(typeof(GameScenes), scene)) return false;
                    LoadScene(scene);
                    return true;
                case "toolbar":
                    if (words.Length != 1) return false;
                    ClickToolbar();
                    return true;
                case "icon":
                    if (words.Length != 1) return false;
                    foreach (ApplicationLauncherButton button in Buttons()) PrintIcon(button.Texture as Texture2D);
                    return true;
                case "click":
                    if (rest.Length == 0) return false;
                    GUI.QueueClick(rest);
                    Frame();
                    Console.WriteLine(GUI.PendingClick == null ? "clicked '" + rest + "'" : "no control contains '" + rest + "'");
                    GUI.QueueClick(null);
                    return true;
                case "show":
                    if (words.Length != 1) return false;
                    if (GUI.Drawn.Count == 0) Console.WriteLine("(nothing drawn)");
                    foreach (string control in GUI.Drawn) Console.WriteLine("  " + control);
                    return true;
                case "game":
                    if (words.Length != 3 || !double.TryParse(words[2], NumberStyles.Float, Invariant, out double ut)) return false;
                    HighLogic.CurrentGame = new Game { UniversalTime = ut };
                    HighLogic.SaveFolder = words[1];
                    Console.WriteLine("game " + words[1] + " loaded at UT " + ut.ToString(Invariant));
                    return true;
                case "save":
                    if (words.Length != 1) return false;
                    SaveGame();
                    return true;
                case "ut":
                    if (words.Length != 1) return false;
                    Console.WriteLine("ut " + Planetarium.GetUniversalTime().ToString(Invariant));
                    return true;
                case "wheel":
                    float[] values = words.Skip(1).Select(word => float.TryParse(word, NumberStyles.Float, Invariant, out float value) ? value : float.NaN).ToArray();
                    if (values.Length != 4 || values.Any(float.IsNaN)) return false;
                    ModuleReactionWheel wheel = new ModuleReactionWheel { PitchTorque = values[0], YawTorque = values[1], RollTorque = values[2], authorityLimiter = values[3] };
                    wheel.GetPotentialTorque(out Vector3 pos, out Vector3 neg);
                    Console.WriteLine("potential torque pos " + pos + " neg " + neg);
                    return true;
                case "postload":
                    if (words.Length != 1) return false;
                    PostLoad();
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Advances the clock one frame, then sends Update and OnGUI to every live component.</summary>
        private static void Frame()
        {
            Time.unscaledTime += Time.unscaledDeltaTime;
            Send("Update", null);
            GUI.BeginPass();
            // OnGUI is sent once per frame here, whereas Unity calls it several times a frame: for
            // layout, for repaint and for each input event.
            Send("OnGUI", null);
        }

        private static void Send(string message, object value)
        {
            foreach (GameObject gameObject in UnityEngine.Object.FindObjectsOfType<GameObject>()) gameObject.SendMessage(message, value);
        }

        private static void LoadScene(GameScenes scene)
        {
            if (ApplicationLauncher.Instance != null)
            {
                GameEvents.onGUIApplicationLauncherUnreadifying.Fire(scene);
                ApplicationLauncher.Instance = null;
            }
            HighLogic.LoadedScene = scene;
            // The planetarium's clock follows the game only in the scenes that run it; the editor
            // keeps the value it had.
            if (HighLogic.CurrentGame != null && Shown(scene) != ApplicationLauncher.AppScenes.NEVER && scene != GameScenes.EDITOR)
                Planetarium.Clock = HighLogic.CurrentGame.UniversalTime;
            Console.WriteLine("scene " + scene);
            if (scene == GameScenes.LOADING || scene == GameScenes.MAINMENU) return;
            ApplicationLauncher.Instance = new ApplicationLauncher();
            GameEvents.onGUIApplicationLauncherReady.Fire();
        }

        /// <summary>The toolbar's scenes that a game scene shows.</summary>
        private static ApplicationLauncher.AppScenes Shown(GameScenes scene)
        {
            if (scene == GameScenes.EDITOR) return ApplicationLauncher.AppScenes.VAB | ApplicationLauncher.AppScenes.SPH;
            return Enum.TryParse(scene.ToString(), out ApplicationLauncher.AppScenes shown) ? shown : ApplicationLauncher.AppScenes.NEVER;
        }

        private static List<ApplicationLauncherButton> Buttons()
        {
            ApplicationLauncher.AppScenes shown = Shown(HighLogic.LoadedScene);
            if (ApplicationLauncher.Instance == null) return new List<ApplicationLauncherButton>();
            return ApplicationLauncher.Instance.Buttons.Where(button => (button.VisibleInScenes & shown) != 0).ToList();
        }

        private static void ClickToolbar()
        {
            List<ApplicationLauncherButton> buttons = Buttons();
            if (buttons.Count == 0) Console.WriteLine("no toolbar button in " + HighLogic.LoadedScene);
            for (int i = 0; i < buttons.Count; i++)
            {
                if (buttons[i].IsOn) buttons[i].SetFalse(true); else buttons[i].SetTrue(true);
                Console.WriteLine("toolbar button " + (i + 1) + (buttons[i].IsOn ? " on" : " off"));
            }
        }

        private static void PrintIcon(Texture2D icon)
        {
            if (icon == null) return;
            for (int y = icon.height - 1; y >= 0; y--)
            {
                StringBuilder row = new StringBuilder();
                for (int x = 0; x < icon.width; x++)
                {
                    Color pixel = icon.GetPixel(x, y);
                    row.Append(pixel.a == 0f ? ' ' : Math.Max(pixel.r, Math.Max(pixel.g, pixel.b)) > 0.5f ? '#' : '.');
                }
                Console.WriteLine(row.ToString().TrimEnd());
            }
        }

        /// <summary>Writes the current game to its persistent.sfs and fires the saved event, as the game does.</summary>
        private static void SaveGame()
        {
            if (HighLogic.CurrentGame == null) { Console.WriteLine("no game loaded"); return; }
            string saveDir = Path.Combine(KSPUtil.ApplicationRootPath, "saves", HighLogic.SaveFolder);
            Directory.CreateDirectory(saveDir);
            ConfigNode file = new ConfigNode();
            // The file holds only a GAME node with UT, whereas the game writes its whole game
            // state to persistent.sfs.
            file.AddNode("GAME").SetValue("UT", HighLogic.CurrentGame.UniversalTime.ToString("R", Invariant), createIfNotFound: true);
            string path = Path.Combine(saveDir, "persistent.sfs");
            file.Save(path, "saved by the stand-in host");
            Console.WriteLine("saved " + path);
            GameEvents.onGameStateSaved.Fire(HighLogic.CurrentGame);
        }

        /// <summary>What the mod loader does once it has finished: call each plug-in's ModuleManagerPostLoad.</summary>
        private static void PostLoad()
        {
            foreach (Type type in plugins.SelectMany(plugin => plugin.GetTypes()))
            {
                MethodInfo method = type.GetMethod("ModuleManagerPostLoad", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (method == null) continue;
                method.Invoke(null, null);
                Console.WriteLine("postload: called " + type.FullName + ".ModuleManagerPostLoad");
            }
        }
    }
}
