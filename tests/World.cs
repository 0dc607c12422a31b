using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads a scene the way the host does, from a fresh save folder, and drives it.</summary>
public static class World
{
    static bool registered;

    public static void Load(int scene = 0, bool tutorialDone = true, int seed = 1, string save = null)
    {
        string dir = Path.Combine(Path.GetTempPath(), "underworld-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNDERWORLD_DATA_PATH", dir);
        save ??= "{\"HaveTutorial\":" + (tutorialDone ? "true" : "false") + "}";
        File.WriteAllText(Path.Combine(dir, "PlayerData.json"), save);
        if (!registered) Scenes.Register();
        registered = true;
        Time.timeScale = 1;
        UnityEngine.Random.InitState(seed);
        // Scene 1 is reached from the title screen, as in the game.
        EngineHost.LoadScene(0);
        if (scene != 0) EngineHost.LoadScene(scene);
    }

    public static string SaveFile => File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerData.json"));

    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++) EngineHost.Frame();
    }

    public static void Seconds(float s) => Frames((int)Math.Ceiling(s * 60));

    public static void Press(float x, float y) { EngineHost.SetMouse(new Vector3(x, y, 0), true, false); EngineHost.Frame(); }
    public static void Move(float x, float y) { EngineHost.SetMouse(new Vector3(x, y, 0), false, false); EngineHost.Frame(); }
    public static void Release(float x, float y) { EngineHost.SetMouse(new Vector3(x, y, 0), false, true); EngineHost.Frame(); }

    /// <summary>A press and a release along (dx, dy) from the screen centre: a rope shot.</summary>
    public static void Swipe(float dx, float dy)
    {
        Press(540, 960);
        Release(540 + dx, 960 + dy);
    }

    /// <summary>Clears the enemies and buffs so that a shot meets only walls.</summary>
    public static void ClearSky()
    {
        foreach (Transform t in Obj("Enemies").transform) UnityEngine.Object.DestroyImmediate(t.gameObject);
        foreach (Transform t in Obj("Buffs").transform) UnityEngine.Object.DestroyImmediate(t.gameObject);
    }

    public static GameObject Obj(string name) => EngineHost.SceneObjects.First(g => g.name == name);
    public static T Get<T>(string name) where T : class => Obj(name).GetComponent<T>();
    public static T One<T>() where T : class => EngineHost.SceneObjects.Select(g => g.GetComponent<T>()).First(c => c != null);
    public static int Count(string tag) => EngineHost.SceneObjects.Count(g => g.activeInHierarchy && g.tag == tag);
    public static PlayerControl Player => One<PlayerControl>();

    /// <summary>Title screen, start button, and frames until the game has started.</summary>
    public static void StartClimb()
    {
        Seconds(3.5f);
        Program.Click("UnderWorldPage", "StartGame");
        for (int i = 0; i < 600 && !UnderWorldPage.GameStart; i++) EngineHost.Frame();
        Assert.True(UnderWorldPage.GameStart);
    }
}
