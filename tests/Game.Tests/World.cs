using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does (the SelraVanGame prefab), runs its frames, puts into each
// empty scene the named objects that its state looks up, and gives input as a player does.
public class World : IDisposable
{
    public const float FrameTime = 1f / 30;
    public readonly List<string> Log = new List<string>();
    private readonly string prefsPath = Path.GetTempFileName();
    private int placed;

    public World()
    {
        File.WriteAllText(prefsPath, "");
        Clear();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        File.Delete(prefsPath);
    }

    private void Clear()
    {
        EngineHost.Reset();
        EngineHost.PlayerPrefsPath = prefsPath;
        EngineHost.LogSink = Log.Add;
        EngineHost.SceneLoaded = BuildScene;
        UnityEngine.Random.seed = 7;
        IngameMenuSceneWrapper.destroyList.Clear();
        IngameCompleted.oneTimeShoot = false;
        test.prevPressed = false;
    }

    // As the player starts: the first object, then frames.
    public World Start()
    {
        UnityEngine.Object.Instantiate(Resources.Load(AppSettings.MIXARTGAME_PREFAB));
        Frames(10);
        return this;
    }

    // A restart of the program: the engine is cleared, the stored settings stay.
    public World Restart()
    {
        EngineHost.Quit();
        Log.Clear();
        Clear();
        return Start();
    }

    public void Prefs(string lines) { File.WriteAllText(prefsPath, lines); }

    public void Frames(int count, Touch[] touches = null, bool fire1 = false)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.SetInput(touches ?? new Touch[0], fire1);
            EngineHost.RunFrame(FrameTime);
        }
    }

    public void Wait(float seconds) { Frames((int)Math.Round(seconds / FrameTime)); }

    // The last state that the FSM called.
    public string Current { get { return Log.Last(l => l.StartsWith("FSM: Calling ")).Substring(13); } }

    public bool Said(string line) { return Log.Any(l => l.Contains(line)); }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    // A touch on the object's place on screen, with the Fire1 button, as the player's tap.
    public void Tap(string name)
    {
        Frames(3);
        Vector2 at = ScreenPoint(Find(name).transform.position);
        Frames(1, Touches(TouchPhase.Began, at, Vector2.zero), true);
        Frames(1, Touches(TouchPhase.Ended, at, Vector2.zero));
        Frames(4);
    }

    public void Tap() { Frames(1, null, true); Frames(4); }

    // Two presses of Fire1 a tenth of a second apart.
    public void DoubleTap() { Frames(1, null, true); Frames(2); Frames(1, null, true); }

    public void Swipe(float dx, float dy)
    {
        Vector2 at = new Vector2(320, 480), step = new Vector2(dx / 4, dy / 4);
        Frames(1, Touches(TouchPhase.Began, at, Vector2.zero));
        for (int i = 0; i < 4; i++) { at += step; Frames(1, Touches(TouchPhase.Moved, at, step)); }
        Frames(1, Touches(TouchPhase.Ended, at, Vector2.zero));
    }

    public void Drag(string name, float dx)
    {
        Frames(3);
        Vector2 at = ScreenPoint(Find(name).transform.position);
        Frames(1, Touches(TouchPhase.Began, at, Vector2.zero));
        at.x += dx;
        Frames(1, Touches(TouchPhase.Moved, at, new Vector2(dx, 0)));
        Frames(1, Touches(TouchPhase.Ended, at, Vector2.zero));
        Frames(2);
    }

    public static Touch[] Touches(TouchPhase phase, Vector2 at, Vector2 delta)
    {
        return new[] { new Touch { fingerId = 0, phase = phase, position = at, deltaPosition = delta, deltaTime = FrameTime, tapCount = 1 } };
    }

    public static Vector2 ScreenPoint(Vector3 world)
    {
        Camera c = Camera.mainCamera;
        Vector3 p = c.transform.position;
        return new Vector2(((world.x - p.x) / (2 * c.orthographicSize * c.aspect) + 0.5f) * Screen.width,
                           ((world.y - p.y) / (2 * c.orthographicSize) + 0.5f) * Screen.height);
    }

    // ---- the objects each scene's state looks up ----

    private static readonly Dictionary<string, string> scenes = new Dictionary<string, string>
    {
        { "GuiMainMenu2", "GuiMainMenuRoot: PlayButton OptionsButton ExtrasButton UnlockLevelsButton" },
        { "GuiOptions", "GuiOptionsRoot: MusicSliderButton* SfxSliderButton* MusicEmptyBar~ SfxEmptyBar~ HowToPlayButton BackButton" },
        { "GuiHowToPlay", "GuiHowToPlayRoot: BackButton NextButton HowToPlayContainer" },
        { "GuiHowToPlayFirstTime", "GuiHowToPlayRoot: NextButton HowToPlayContainer" },
        { "GuiExtras", "GuiExtrasRoot: BackButton " + string.Join(" ", Enumerable.Range(1, 16).Select(i => "SelectLevelButton" + i + " LockedOverlay" + i + "~")) },
        { "GuiExtrasView", "GuiExtrasViewRoot: BackButton ImageBorder" },
        { "InGameGuiMain", "InGameGuiMainRoot: PauseButton LifeValue# ProgressValue# TimeBar~" },
        { "InGameGuiPause", "InGameGuiPauseRoot: ResumeButton RestartButton OptionButton ExitButton" },
        { "InGameGuiConfirm", "InGameGuiConfirmRoot: YesButton NoButton" },
        { "InGameGuiOption", "InGameGuiOptionRoot: MusicSliderButton* SfxSliderButton* MusicEmptyBar~ SfxEmptyBar~ BackButton" },
        { "InGameGuiGameOver", "InGameGuiGameOverRoot: ReplayButton GalleryButton HomeButton MaxLevelValue# KilledEnemiesValue#" },
        { "InGameGuiGameCompleted", "InGameGuiGameCompletedRoot: ReplayButton GalleryButton HomeButton KilledEnemiesValue#" },
        { "InGameGuiUnlock", "InGameGuiUnlockRoot: UnlockButton ExitButton" },
    };

    // Each name is a button unless marked: * slider, ~ sprite, # value display.
    private void BuildScene(string scene)
    {
        string plan;
        if (!scenes.TryGetValue(scene, out plan)) return;
        string[] parts = plan.Split(':');
        GameObject root = new GameObject(parts[0]);
        root.AddComponent<ForgeGuiRoot>();
        root.transform.position = new Vector3(0, 0, 0);
        placed = 0;
        foreach (string entry in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            string name = entry.TrimEnd('*', '~', '#');
            GameObject go = Child(root, name);
            if (name == "HowToPlayContainer")
            {
                Child(go, "HowToPlay1").transform.localPosition = new Vector3(0, 0, 0);
                Child(go, "HowToPlay2").transform.localPosition = new Vector3(10, 0, 0);
            }
            else if (name == "ImageBorder")
            {
                go.transform.localPosition = new Vector3(4, 0, 0);
                Child(go, "Image").AddComponent<MeshRenderer>();
                Child(go, "Lock").AddComponent<MeshRenderer>();
                Child(go, "Numbers").AddComponent<CCText>();
            }
            else if (entry.EndsWith("~"))
            {
                go.AddComponent<ForgeSprite>().textureName = "crayon_idle_1";
            }
            else if (entry.EndsWith("#"))
            {
                go.AddComponent<TextMesh>();
                go.AddComponent<ForgeTextBase>();
                go.AddComponent<InGameValueDisplay>();
            }
            else
            {
                Place(go, entry.EndsWith("*"));
                go.AddComponent<BoxCollider>();
                if (entry.EndsWith("*")) go.AddComponent<ForgeSliderButton>().sliderLength = 3;
                else go.AddComponent<ForgeTwoStateButton>();
            }
        }
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // Buttons on a grid, apart after the GUI's scaling; a slider takes a row of its own.
    private void Place(GameObject go, bool slider)
    {
        if (slider) placed = (placed + 3) / 4 * 4;
        go.transform.localPosition = new Vector3(-4.5f + (placed % 4) * 3, 4 - (placed / 4) * 1.5f, 0);
        placed += slider ? 4 : 1;
    }

    // ---- the game ----

    public static GamePlay Play { get { return GameFSM.gamePlayState; } }
    public static SelraVanFSM App { get { return SelraVanFSM.appFSM; } }

    public void PlayedBefore(string more = "") { Prefs("FirstGame=1\n" + more); }

    // From the main menu's Play button to a running level.
    public void EnterGame()
    {
        Tap();
        Tap("PlayButton");
        Frames(8);
    }

    // Draws a line from the left border across the board, with the level's enemies held on the
    // side that the line closes, and waits until it closes.
    public void EncloseEnemies()
    {
        Wait(0.2f);
        float y = Play.player.transform.position.y;
        float side = y > 0 ? 1 : -1;
        foreach (Enemy e in Play.enemies)
        {
            e.transform.position = new Vector3(-2, y + side * 1.2f, -0.5f);
            e.deltaX = e.deltaY = 0;
        }
        Swipe(200, 0);
        Wait(3.2f);
    }

    // The crayon crosses its own line, and the life is over once the dying has run.
    public void CrossOwnLine()
    {
        Swipe(200, 0);
        Wait(0.5f);
        Swipe(0, 200);
        Wait(0.3f);
        Swipe(-200, 0);
        Wait(0.1f);
        Swipe(0, -200);
        Wait(2.5f);
    }

    public static string Text(string name) { return Find(name).GetComponent<TextMesh>().text; }
}
