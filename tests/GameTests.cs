/*
 * Checks the game end to end. Each test builds the example's scene with Program.BuildScene, drives
 * it with Program.Command and Engine.Run, and reads the managers' static instances, PlayerPrefs
 * and the GameObjects' active state. Waits of Loading get past the fake load. The tests cover
 * campaign rooms, rewards and saved goals, the tutorial, room reset, radar floors, campaign
 * generation and reloading saved progress.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenmerexGames;
using ZenmerexGames.LoadingScreen;
using Xunit;

/// <summary>
/// The jobs of the game through the example's scene and the player's commands.
/// </summary>
public class GameTests : SceneTest
{
    private const float Loading = 1.1f; // the scene's fake load of 1 s, and a little more

    [Fact]
    public void ACampaignLevelPlaysItsRoomsAndPaysItsGoals()
    {
        PlayerPrefs.SetInt("CampaignLevel", 3); // saved: the account is on the first two-room level
        Program.BuildScene();
        LevelManager.CampaignLevel level = LevelManager.instance.Campaign[3];

        // Pressing campaign puts up the loading screen, and no room is entered until the 1 s load
        // ends.
        Program.Command("campaign");
        Assert.Null(LevelManager.instance.currentRoom);
        Assert.True(Singleton<LoadingScreen>.Instance.Screen.activeSelf);
        Engine.Run(Loading);
        Assert.False(Singleton<LoadingScreen>.Instance.Screen.activeSelf);
        Assert.Same(level.Rooms[0].myRoom, LevelManager.instance.currentRoom);

        // Exiting the first of the level's two rooms shows the continue screen instead of the end
        // screen.
        Program.Command("exit");
        Assert.True(UIManager.instance.ContinueCampaignScreen.activeSelf);
        Program.Command("continue");
        Engine.Run(Loading);
        Assert.False(UIManager.instance.ContinueCampaignScreen.activeSelf);
        Assert.Same(level.Rooms[1].myRoom, LevelManager.instance.currentRoom);
        Assert.True(level.Rooms[1].myRoom.Variations[level.Rooms[1].Variation].activeSelf);

        Program.Command("exit");
        // With all three goals met the reward is four quarters of BaseReward, rounded down by
        // integer division; for example, 1002 would give 1000. One goal missed gives three
        // quarters.
        int reward = level.BaseReward / 4 * 4;
        Assert.True(UIManager.instance.EndScreen.activeSelf);
        Assert.StartsWith("Reward: " + reward + "\n", UIManager.instance.EndScreenText.text);
        Assert.True(level.SpeedCompleted && level.GunsBlazingCompleted && level.StealthCompleted);
        // The level's unlock and all three goals are saved as 1 under keys of the form "Campaign3"
        // plus the goal name.
        Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { "Unlocked", "GunsBlazing", "Stealth", "Speed" }.Select(goal => PlayerPrefs.GetInt("Campaign3" + goal, 0)));
        Assert.True(LevelManager.instance.Campaign[4].Unlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("Campaign4Unlocked", 0));
        Assert.Equal(4, Account.instance.CampaignLevel);
        Assert.Equal(reward, Account.instance.SoftCurrency);

        // The final level done, the account stays on it, and the campaign starts it again.
        Account.instance.CampaignLevel = 23;
        Program.Command("campaign");
        Engine.Run(Loading);
        // Level 23 has four rooms, so three exit-and-continue rounds come before its last exit.
        for (int room = 0; room < 3; room++)
        {
            Program.Command("exit");
            Program.Command("continue");
            Engine.Run(Loading);
        }
        Program.Command("exit");
        Assert.Equal(23, Account.instance.CampaignLevel);
        Program.Command("campaign");
        Engine.Run(Loading);
        Assert.Same(LevelManager.instance.Campaign[23].Rooms[0].myRoom, LevelManager.instance.currentRoom);
    }

    /// <summary>
    /// Each case misses exactly one goal: alerted at 0 s keeps speed, and unseen at 31 s, past the
    /// 30 s that NewRoom sets, keeps stealth.
    /// </summary>
    [Theory]
    [InlineData(true, 0)] // the enemies saw the player: no stealth
    [InlineData(false, 31)] // over the room's 30 s: no speed
    public void AnAlertedRoomLosesStealthAndASlowOneSpeed(bool alerted, float seconds)
    {
        Program.BuildScene();
        Program.Command("campaign");
        Engine.Run(Loading);
        LevelManager.instance.currentRoom.EnemiesAlerted = alerted;
        Engine.Run(seconds);
        Program.Command("exit");

        LevelManager.CampaignLevel level = LevelManager.instance.Campaign[0];
        Assert.Equal(!alerted, level.StealthCompleted);
        Assert.Equal(alerted, level.SpeedCompleted);
        Assert.Equal(level.BaseReward / 4 * 3, Account.instance.SoftCurrency);
    }

    [Fact]
    public void TheTutorialStartsAtOnceAndItsExitLeadsToTheMenuUnpaid()
    {
        Program.BuildScene();
        Program.Command("tutorial");
        // The tutorial enters its room in the same command, with no loading screen.
        Assert.Same(LevelManager.instance.TutorialLevel.Rooms[0].myRoom, LevelManager.instance.currentRoom);
        Assert.False(Singleton<LoadingScreen>.Instance.Screen.activeSelf);
        Assert.True(SoundManager.instance.SneakMusic.isPlaying);

        Program.Command("exit");
        Assert.Equal(1, PlayerPrefs.GetInt("NewGame", 0));
        Assert.False(GameManager.instance.GameIsTutorial);
        Assert.False(SoundManager.instance.SneakMusic.isPlaying);
        Assert.True(UIManager.instance.MainMenu.activeSelf);
        Assert.Equal(0, Account.instance.SoftCurrency);
        Assert.Equal(0, Account.instance.CampaignLevel);
    }

    [Fact]
    public void RetryEntersTheSameRoomWithTheCommittedAmmo()
    {
        Program.BuildScene();
        Program.Command("campaign");
        Engine.Run(Loading);
        Room room = LevelManager.instance.currentRoom;
        // Recorded to check that reset re-enters the same variation, since Room.ResetRoom
        // re-enters with the stored RoomData.
        int variation = room.Variations.FindIndex(v => v.activeSelf);
        Database.AmmoPool pool = Database.instance.ammoPool[0];
        // Spending down to 20 must not stick: after reset the test expects 50 again.
        pool.Amount = 20;
        room.EnemiesAlerted = true;

        Program.Command("reset");
        Assert.Same(room, LevelManager.instance.currentRoom);
        Assert.True(room.Variations[variation].activeSelf);
        Assert.False(room.EnemiesAlerted);
        Assert.Equal(50, pool.Amount);
    }

    [Fact]
    public void TheRadarShowsTheSpawnsFloorAndStairsSwitchIt()
    {
        Program.BuildScene();
        Program.Command("tutorial");
        // Read from the spawn rather than assumed; the scene puts the tutorial room on floor 1.
        int floor = LevelManager.instance.currentRoom.playerSpawn.radarLevel;
        Assert.Equal(new[] { floor == 0, floor == 1 }, UIManager.instance.Radars.Select(r => r.activeSelf));

        // Messages the stair to the other floor, which must switch the radar shown.
        Program.Command("floor " + (1 - floor));
        Assert.Equal(new[] { floor == 1, floor == 0 }, UIManager.instance.Radars.Select(r => r.activeSelf));
    }

    [Fact]
    public void GenerateCampaignBuildsTwentyFourLevelsFromThePools()
    {
        Program.BuildScene();
        LevelManager levels = LevelManager.instance;
        // Indices into levels.Rooms; any other index counts as difficulty 3.
        int[] easy = { 0, 1, 2, 15, 18 }, medium = { 5, 6, 7, 16, 19 };
        int Difficulty(LevelManager.RoomData room)
        {
            int index = levels.Rooms.IndexOf(room);
            return easy.Contains(index) ? 1 : medium.Contains(index) ? 2 : 3;
        }

        // Three one-room, three two-room, six three-room and twelve four-room levels make 3 + 6 +
        // 18 + 48 = 75 room slots, which is 15 rooms drawn 5 times each.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 2, 3, 3, 3, 3, 3, 3 }.Concat(Enumerable.Repeat(4, 12)), levels.Campaign.Select(l => l.Rooms.Count));
        Assert.Equal(new[] { 1, 2, 3 }, levels.Campaign.Take(3).Select(l => Difficulty(l.Rooms[0])).OrderBy(d => d));
        Assert.All(levels.Campaign.Skip(6).Take(6), l => Assert.Equal(new[] { 1, 2, 3 }, l.Rooms.Select(Difficulty).OrderBy(d => d)));
        // Each of the 15 pooled rooms is drawn once from each of its five pools.
        Assert.All(levels.Campaign.SelectMany(l => l.Rooms).GroupBy(r => r), g => Assert.Equal(5, g.Count()));
        // Only 15 of the 21 RoomData entries appear anywhere in the campaign.
        Assert.Equal(15, levels.Campaign.SelectMany(l => l.Rooms).Distinct().Count());
        Assert.Equal(new[] { 500, 500, 500 }, levels.Campaign.Take(3).Select(l => l.BaseReward));
    }

    [Fact]
    public void ANewSceneLoadsTheSavedProgress()
    {
        Program.BuildScene();
        Program.Command("campaign");
        Engine.Run(Loading);
        LevelManager.instance.currentRoom.EnemiesAlerted = true;
        Program.Command("exit");
        int currency = Account.instance.SoftCurrency;

        // Engine.Reset clears the scene but not the stub PlayerPrefs, which keep the values set so
        // far in memory for the new scene's Account and LevelManager to load.
        Engine.Reset();
        Program.BuildScene();
        List<LevelManager.CampaignLevel> campaign = LevelManager.instance.Campaign;
        Assert.True(campaign[0].Unlocked && campaign[1].Unlocked);
        Assert.False(campaign[2].Unlocked);
        Assert.True(campaign[0].SpeedCompleted && campaign[0].GunsBlazingCompleted);
        // The room was alerted, so stealth alone is missing from the saved goals.
        Assert.False(campaign[0].StealthCompleted);
        Assert.Equal(1, Account.instance.CampaignLevel);
        Assert.Equal(currency, Account.instance.SoftCurrency);
    }
}
