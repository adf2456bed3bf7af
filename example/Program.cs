/*
 * Drives the game from a console. BuildScene makes every GameObject and fills its fields while the
 * Game object is inactive, so the managers' Awake, and the Init calls GameManager makes from it,
 * see the finished scene. Main then reads one command per line until end of input or "quit", hands
 * it to Command, and prints Status after each one. Command turns a line into a button press, a
 * trigger message, a shot or a run of Engine frames, and Status reads the same GameObjects back.
 * BuildScene must run before either, because it fills the static fields they use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using DigitalRuby.ThunderAndLightning;
using UnityEngine;
using UnityEngine.UI;
using ZenmerexGames.LoadingScreen;

/// <summary>
/// Plays Unity's part: builds the scene that the editor would have saved, then passes on a
/// player's commands from standard input, one a line, and prints what the player sees after each.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set by BuildScene and read by Status and Command; each later BuildScene replaces them with
    /// the new scene's objects.
    /// </summary>
    private static GameObject loading, muzzle;
    private static Light stormLight, skyLight;
    private static Plateau plateau;
    private static WeaponModel weapon;
    /// <summary>
    /// Holds one stair per floor, whose toLevel is that floor. Command finds a stair by its toLevel
    /// value, not by its index.
    /// </summary>
    private static readonly List<HeightTransition> stairs = new List<HeightTransition>();

    public static void Main()
    {
        BuildScene();
        Console.WriteLine(Status());
        string line;
        // ReadLine gives null at end of input, which ends the loop just as "quit" does. Spaces
        // around quit are ignored, but any other text on the line makes it a command.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            try
            {
                Command(line);
            }
            catch (Exception e)
            {
                // As Unity does, a script's exception is logged and the game goes on.
                Console.WriteLine(e.GetType().Name + ": " + e.Message);
            }
            // Status is printed after a failed command too, so the player sees whatever changed
            // before the exception.
            Console.WriteLine(Status());
        }
        // Writes every pref set this session, such as those Account.Save stores, to the file the
        // stub PlayerPrefs reads on its next first use.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Builds the scene as Unity loads it: each object's fields are set before it is activated.
    /// </summary>
    public static void BuildScene()
    {
        GameObject game = new GameObject("Game");
        // While the object is inactive, AddComponent runs no Awake or OnEnable. GameManager.Awake,
        // which calls Init on Account, Database and LevelManager, therefore waits for the
        // SetActive(true) at the end of this method, after everything below is set.
        game.SetActive(false);
        game.AddComponent<GameManager>();
        game.AddComponent<Account>();
        Database database = game.AddComponent<Database>();
        LevelManager levels = game.AddComponent<LevelManager>();
        UIManager ui = game.AddComponent<UIManager>();
        SoundManager sound = game.AddComponent<SoundManager>();

        foreach (string name in new[] { "Pistol", "Machinegun", "Rifle" })
        {
            // Unity makes serialized objects without running a constructor.
            Database.Weapon item = (Database.Weapon)RuntimeHelpers.GetUninitializedObject(typeof(Database.Weapon));
            item.Name = name;
            database.Weapons.Add(item);
        }
        database.ammoPool.Add(new Database.AmmoPool { Name = "9 mm", ammoType = Database.AmmoType.mm10_9 });
        database.ammoPool.Add(new Database.AmmoPool { Name = "5.56 mm", ammoType = Database.AmmoType.mm5_56 });
        database.Clothing.Add(new Database.CustomizeItem { Name = "Suit" });
        database.Hats.Add(new Database.CustomizeItem { Name = "Fedora" });
        database.Glasses.Add(new Database.CustomizeItem { Name = "Shades" });

        // Seven rooms of three variations each make the 21 rooms that the campaign is drawn from.
        List<Room> rooms = new List<Room>();
        for (int i = 0; i < 7; i++)
        {
            // i % 2 alternates floors: A, C, E and G go on floor 0, and B, D and F on floor 1,
            // which the spawn's radarLevel carries.
            rooms.Add(NewRoom("Room " + (char)('A' + i), i % 2, false));
        }
        for (int i = 0; i < 21; i++)
        {
            // i % 7 picks the room and i / 7 the variation. Entries 0-6 are A-G in variation 0,
            // 7-13 in variation 1 and 14-20 in variation 2; for example, entry 15 is Room B,
            // variation 2.
            levels.Rooms.Add(new LevelManager.RoomData { myRoom = rooms[i % 7], Variation = i / 7 });
        }
        levels.TutorialLevel = new LevelManager.CampaignLevel { BaseReward = 500 };
        // The tutorial's only room is made apart from the 21, on floor 1 and with a tutorial Exit.
        levels.TutorialLevel.Rooms.Add(new LevelManager.RoomData { myRoom = NewRoom("Tutorial room", 1, true) });
        levels.TotalRoomEarnings = 24000;
        // Rises from 0.5 at time 0 to 2 at time 1. The stub evaluates it linearly, so 0.5 gives
        // 1.25.
        levels.rewardCurve = new AnimationCurve(new Keyframe(0, 0.5f), new Keyframe(1, 2));
        // Generated here from the rooms and rewards above, while the Game object is still
        // inactive.
        levels.GenerateCampaign();

        // Only the main menu starts active, so the first Status shows it; the other screens are
        // made hidden.
        ui.MainMenu = new GameObject("Main menu");
        ui.ContinueCampaignScreen = NewHidden("Continue campaign screen");
        ui.EndScreen = NewHidden("End screen");
        ui.EndScreenText = ui.EndScreen.AddComponent<Text>();
        // The radar's index is its floor number, since SetCurrentRadar shows index i for floor i;
        // floor 0 starts shown.
        ui.Radars.Add(new GameObject("Radar floor 0"));
        ui.Radars.Add(NewHidden("Radar floor 1"));
        // The list is static, so without this a second BuildScene, as after Engine.Reset, would
        // still hold the old scene's stairs, and Command would find those first.
        stairs.Clear();
        for (int floor = 0; floor < 2; floor++)
        {
            stairs.Add(new GameObject("Stairs to floor " + floor).AddComponent<HeightTransition>());
            stairs[floor].toLevel = floor;
        }
        // This GameObject stays active because Singleton<LoadingScreen>.Instance finds it through
        // FindObjectOfType. That call skips inactive objects, and on a miss it would make a new
        // LoadingScreen with no Screen.
        LoadingScreen loadingScreen = new GameObject("Loading screen").AddComponent<LoadingScreen>();
        // The same canvas goes into the loading field, which Status reads to tell when the loading
        // screen is up.
        loading = loadingScreen.Screen = NewHidden("Loading screen canvas");
        // The tests wait 1.1 s for this 1 s load. It waits in unscaled time, so a Time.timeScale
        // of 0 does not stall it.
        loadingScreen.FakeLoadTime = 1;

        sound.SneakMusic = new GameObject("Music").AddComponent<AudioSource>();
        sound.SneakMusic.clip = new AudioClip { name = "Sneak theme" };
        // Listing SneakMusic in Music too is what lets StopAllMusic stop it.
        sound.Music.Add(sound.SneakMusic);

        // The storm is hidden while its components are added and filled, so any Awake or OnEnable
        // of Lightning runs only at SetActive(true), with the fields already in place.
        GameObject storm = NewHidden("Storm light");
        stormLight = storm.AddComponent<Light>();
        Lightning lightning = storm.AddComponent<Lightning>();
        lightning.targetLight = stormLight;
        lightning.Interval = 6;
        lightning.Duration = 0.4f;
        lightning.endIntensity = 8;
        // The curve climbs from 0 to 1 over the first fifth and falls back to 0 by 1; for example,
        // 0.1 gives 0.5 under the stub's linear evaluation.
        lightning.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.2f, 1), new Keyframe(1, 0));
        storm.SetActive(true);

        // The sky stays active while its components are added, so any Awake or OnEnable of
        // LightningTweened runs before its clips and bolts are set. Only its Start, on the first
        // Engine.Run frame, sees them.
        GameObject sky = new GameObject("Sky");
        skyLight = sky.AddComponent<Light>();
        sky.AddComponent<AudioSource>();
        LightningTweened strikes = sky.AddComponent<LightningTweened>();
        strikes.SoundClips = new[] { new AudioClip { name = "Thunder 1" }, new AudioClip { name = "Thunder 2" } };
        strikes.LightningVisual = new[] { new GameObject("Bolt 1").AddComponent<LightningBoltPrefabScriptBase>(), new GameObject("Bolt 2").AddComponent<LightningBoltPrefabScriptBase>() };

        plateau = new GameObject("Plateau").AddComponent<Plateau>();
        plateau.axis = Plateau.Axis.Y;
        weapon = new GameObject("Weapon").AddComponent<WeaponModel>();
        // Starts hidden; Status reports whether it is shown.
        muzzle = NewHidden("Muzzle flash");
        weapon.Muzzle = muzzle.transform;

        // Runs Awake, then OnEnable, on each script in the order it was added. GameManager's Awake
        // therefore calls the Inits before UIManager and SoundManager set their instances in their
        // own Awake.
        game.SetActive(true);
    }

    /// <summary>
    /// Components added to the returned object get no Awake until it is activated.
    /// </summary>
    private static GameObject NewHidden(string name)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// A hidden room whose own GameObject holds its Exit, with a spawn and three variations.
    /// </summary>
    private static Room NewRoom(string name, int floor, bool isTutorial)
    {
        // The room stays hidden until it is entered. The exit message reaches its Exit only after
        // that, since SendMessage skips inactive GameObjects.
        GameObject gameObject = NewHidden(name);
        Room room = gameObject.AddComponent<Room>();
        room.CompletionTimeReward = 30;
        // The spawn sits on its own active GameObject. Its radarLevel is the floor that
        // Room.EnterRoom passes to SetCurrentRadar.
        room.playerSpawn = new GameObject(name + " spawn").AddComponent<PlayerSpawn>();
        room.playerSpawn.radarLevel = floor;
        for (int i = 0; i < 3; i++)
        {
            room.Variations.Add(new GameObject(name + " variation " + i));
        }
        // The Exit shares the Room's GameObject, so the exit command, which messages
        // currentRoom.gameObject, reaches it.
        gameObject.AddComponent<Exit>().isTutorial = isTutorial;
        return room;
    }

    /// <summary>
    /// Does what the player does: presses a button, walks into a trigger, fires, or waits.
    /// </summary>
    public static void Command(string line)
    {
        // Runs of spaces yield no empty words, so "wait  2" is two words; tabs are not split on.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float number = 0;
        // A line counts as numbered only when it has exactly two words and the second is a number
        // in invariant form: "wait 1.5" parses, but "wait 1,5" does not.
        bool numbered = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        // Null unless the line is numbered and some stair's toLevel equals the number; for
        // example, "floor 2" finds none in this scene.
        HeightTransition stair = stairs.Find(s => numbered && s.toLevel == number);
        // A single word is used as is, a word followed by a number becomes "word N", and anything
        // else becomes empty and falls to default. "floor 2" and "wait -1" fail their when clauses
        // and reach default too.
        switch (words.Length == 1 ? words[0] : numbered ? words[0] + " N" : "")
        {
            case "tutorial":
                LevelManager.instance.StartTutorial();
                break;
            case "campaign":
                LevelManager.instance.SetCampaign();
                break;
            case "continue":
                // The button hides its own screen, then sets up the next room.
                UIManager.instance.HideEndScreen();
                LevelManager.instance.SetRoom();
                break;
            case "reset":
                LevelManager.instance.ResetRoom();
                break;
            case "menu":
                UIManager.instance.QuitToMenu();
                break;
            case "exit":
                // Acts as walking into the room's Exit. With no current room this throws, and Main
                // prints the exception.
                LevelManager.instance.currentRoom.gameObject.SendMessage("OnTriggerEnter");
                break;
            case "floor N" when stair != null:
                stair.gameObject.SendMessage("OnTriggerEnter");
                break;
            case "fire":
                weapon.FireWeapon();
                break;
            // Engine.Run rounds to whole 0.02 s frames: "wait 2" runs 100 frames and "wait 0.005"
            // runs none.
            case "wait N" when number >= 0:
                Engine.Run(number);
                break;
            default:
                Console.WriteLine("Unknown command or bad number: " + line);
                break;
        }
    }

    /// <summary>
    /// One line of what the player sees.
    /// </summary>
    public static string Status()
    {
        UIManager ui = UIManager.instance;
        // The tests run in this order, so the first active screen wins, and loading beats every
        // menu screen.
        string screen = loading.activeSelf ? "loading"
            : ui.MainMenu.activeSelf ? "main menu"
            : ui.ContinueCampaignScreen.activeSelf ? "continue campaign"
            : ui.EndScreen.activeSelf ? "end screen (" + ui.EndScreenText.text.Replace("\n", "; ") + ")"
            : "none, playing";
        Room room = LevelManager.instance.currentRoom;
        // FindIndex gives -1 when no variation, or no radar, is active.
        return "[screen: " + screen
            + " | room: " + (room == null ? "none" : room.name + ", variation " + room.Variations.FindIndex(v => v.activeSelf))
            + " | radar floor: " + ui.Radars.FindIndex(r => r.activeSelf)
            + " | campaign level: " + Account.instance.CampaignLevel
            + " | soft currency: " + Account.instance.SoftCurrency
            + " | lights: " + stormLight.intensity.ToString("0.0", CultureInfo.InvariantCulture) + ", " + skyLight.intensity.ToString("0.0", CultureInfo.InvariantCulture)
            + " | plateau: " + plateau.transform.localEulerAngles.y.ToString("0", CultureInfo.InvariantCulture) + " deg"
            + " | muzzle: " + (muzzle.activeSelf ? "shown" : "hidden") + "]";
    }
}
