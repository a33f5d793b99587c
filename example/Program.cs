// The host's part. Unity would load the game's scene and run it; scenes are not written, so this builds
// what the scene holds with the game's own classes, runs the engine stand-in's frame loop on commands read
// one a line from standard input, and prints after each one what the screen shows.
using System;
using System.Globalization;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Build fills these fields and Command and Status read them, so Build must run before either
    /// of the other two.
    /// </summary>
    static GameObject camera, omgPanel, victoryPanel;
    static Transform menuPosition, gamePosition;
    static Game game;
    static MenuNavigation menu;
    static SocialComponent social;
    static SoundManager sound;

    public static void Main()
    {
        Build();
        Console.WriteLine(Status());
        // The loop stops at the end of input or at a line that is exactly "quit", and it prints
        // one status line per command after the status printed once for the finished build.
        for (string line; (line = Console.ReadLine()) != null && line != "quit";)
            Console.WriteLine(Command(line));
        Engine.Quit();
    }

    // The scene, then its first second.
    public static void Build()
    {
        camera = new GameObject("Main Camera") { tag = Tags.MainCamera };
        menuPosition = Place("MainMenuCameraPosition", 0, 20, -10);
        gamePosition = Place("GameCameraPosition", 0, 0, -10);
        // Both panels start inactive, so Status reports panel "none" until something switches one
        // of them on.
        omgPanel = Panel("OMGPanel");
        victoryPanel = Panel("VictoryPanel");
        menu = new GameObject("MenuNavigation").AddComponent<MenuNavigation>();
        menu.MainMenuCameraPosition = menuPosition;
        menu.GameCameraPosition = gamePosition;
        menu.OMGPanel = omgPanel;
        menu.VictoryPanel = victoryPanel;

        // The Satellite prefab, on a layer of its own.
        var satellite = new GameObject("Satellite") { layer = 8 };
        satellite.AddComponent<SphereCollider>().radius = 0.25f;
        var number = new GameObject("Number");
        number.transform.SetParent(satellite.transform);
        satellite.AddComponent<Satellite>().textMesh = number.AddComponent<TextMesh>();
        // The number child and the Satellite component are attached before the object is stored
        // under "Satellite", so the stored object already carries them.
        Resources.Add("Satellite", satellite);

        var spinner = new GameObject("CentralSpinner");
        var body = spinner.AddComponent<SphereCollider>();
        body.radius = 2;
        spinner.AddComponent<CentralSpinner>().MainCollider = body;

        var gameObject = new GameObject("Game");
        gameObject.AddComponent<Animator>();
        game = gameObject.AddComponent<Game>();
        game.ACentralSpinner = spinner;
        game.Clip = new GameObject("Clip");
        game.CannonPosition = Place("CannonPosition", 0, -6, 0);
        game.LevelNumberMesh = new GameObject("LevelNumber").AddComponent<TextMesh>();
        game.TutorialText_Mesh = new GameObject("TutorialText").AddComponent<UnityEngine.UI.Text>();
        game.PinAttachedSounds = new[] { new AudioClip { name = "pin" } };
        game.PlayerSatellitesCount = 4;
        game.BallsVelocity = 10;

        var soundObject = new GameObject("SoundManager") { tag = "SoundManager" };
        sound = soundObject.AddComponent<SoundManager>();
        sound.MusicChannel = Channel(soundObject, "Music");
        sound.SFXChannel = Channel(soundObject, "SFX");
        sound.CharacterSFXChannel = Channel(soundObject, "CharacterSFX");

        new GameObject("AdManager").AddComponent<AdManager>();
        social = new GameObject("SocialComponent").AddComponent<SocialComponent>();
        Engine.Run(1);
    }

    public static string Command(string line)
    {
        // Words are split on single spaces, and the number after "wait" is parsed with the
        // invariant culture, so "wait 0.5" reads a point as the decimal mark in any locale.
        string[] words = line.Split(' ');
        switch (words[0])
        {
            // The tap, e and wait commands return straight after their own engine call. The menu,
            // social and sound commands break out of the switch to run one Engine.Frame() before
            // the status is built. An unknown command returns without running a frame.
            case "tap": Engine.Touch(); return Status();
            case "e": Engine.Press(KeyCode.E); return Status();
            case "wait": Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture)); return Status();
            case "start": menu.OnStart(); break;
            case "leaderboard": social.ShowLeaderboard(); break;
            case "achievements": social.ShowAchievements(); break;
            case "rate": social.OnRate(); break;
            case "more": social.OnMoreApps(); break;
            case "share": social.OnShare(); break;
            case "sound": sound.ToggleSound(); break;
            default: return "unknown command: " + line;
        }
        Engine.Frame();
        return Status();
    }

    public static string Status()
    {
        Vector3 at = camera.transform.position;
        // Positions count as equal within 0.01 units. For example, a camera at (0, 10, -10) is 10
        // units from the menu spot (0, 20, -10) and from the game spot (0, 0, -10), so the view
        // reads "moving".
        string view = (at - menuPosition.position).magnitude < 0.01f ? "menu" : (at - gamePosition.position).magnitude < 0.01f ? "game" : "moving";
        // When both panels are active, the victory panel is reported.
        string panel = victoryPanel.activeSelf ? "victory" : omgPanel.activeSelf ? "OMG" : "none";
        // Newlines in the tutorial text become spaces so that each status stays on one line, and a
        // null text prints as empty. The clip and spinner figures count the child transforms under
        // those objects.
        return $"camera {view} | panel {panel} | level {game.LevelNumberMesh.text} | tutorial \"{game.TutorialText_Mesh.text?.Replace('\n', ' ')}\""
            + $" | clip {game.Clip.transform.childCount} | spinner {game.ACentralSpinner.transform.childCount}";
    }

    /// <summary>
    /// The result is a bare object that holds only a world position, and it serves as a target for
    /// the camera or the cannon.
    /// </summary>
    static Transform Place(string name, float x, float y, float z)
    {
        Transform place = new GameObject(name).transform;
        place.position = new Vector3(x, y, z);
        return place;
    }

    static GameObject Panel(string name)
    {
        var panel = new GameObject(name);
        panel.SetActive(false);
        return panel;
    }

    /// <summary>
    /// Each channel is a named child of the sound object, so the three AudioSources sit under
    /// SoundManager.
    /// </summary>
    static AudioSource Channel(GameObject soundObject, string name)
    {
        var channel = new GameObject(name);
        channel.transform.SetParent(soundObject.transform);
        return channel.AddComponent<AudioSource>();
    }
}
