// Stand-in for the game's state and events: add-on start-up attribute, scenes, the loaded game,
// the planetarium clock and the GameEvents the mod listens to. A host sets these values.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[AttributeUsage(AttributeTargets.Class)]
public class KSPAddon : Attribute
{
    public enum Startup { Instantly }

    public Startup startup;
    public bool once;

    public KSPAddon(Startup startup, bool once)
    {
        this.startup = startup;
        this.once = once;
    }
}

public enum GameScenes { LOADING, MAINMENU, SPACECENTER, EDITOR, FLIGHT, TRACKSTATION }

public class Game
{
    public double UniversalTime;
}

public static class HighLogic
{
    public static GameScenes LoadedScene { get; set; } = GameScenes.LOADING;
    public static bool LoadedSceneIsEditor { get { return LoadedScene == GameScenes.EDITOR; } }
    public static Game CurrentGame { get; set; }
    public static string SaveFolder { get; set; } = "";
}

public static class KSPUtil
{
    /// <summary>The game's install folder; saves/ lies below it.</summary>
    public static string ApplicationRootPath { get; set; } = Environment.CurrentDirectory;
}

public static class Planetarium
{
    /// <summary>The planetarium's own clock, which a host moves only when a scene that runs it loads.</summary>
    public static double Clock { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static double GetUniversalTime()
    {
        return Clock;
    }
}

public class EventVoid
{
    public delegate void OnEvent();

    private readonly List<OnEvent> handlers = new List<OnEvent>();

    public void Add(OnEvent evt) { handlers.Add(evt); }
    public void Remove(OnEvent evt) { handlers.Remove(evt); }
    public void Fire() { foreach (OnEvent handler in handlers.ToArray()) handler(); }
}

public class EventData<T>
{
    public delegate void OnEvent(T data);

    private readonly List<OnEvent> handlers = new List<OnEvent>();

    public void Add(OnEvent evt) { handlers.Add(evt); }
    public void Remove(OnEvent evt) { handlers.Remove(evt); }
    public void Fire(T data) { foreach (OnEvent handler in handlers.ToArray()) handler(data); }
}

public static class GameEvents
{
    public static EventVoid onGUIApplicationLauncherReady = new EventVoid();
    public static EventData<GameScenes> onGUIApplicationLauncherUnreadifying = new EventData<GameScenes>();
    public static EventData<Game> onGameStateSaved = new EventData<Game>();
}
