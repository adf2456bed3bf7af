/*
 * Runs campaign play. It steps through a level's rooms one at a time, accumulates time, kill and
 * stealth stats, then grades the run, pays the reward and unlocks the next level. SetCampaign or
 * SetTutorial reset roomIndex and create a fresh CampaignStats. SetRoom then loads the room,
 * behind a fake loading screen outside the tutorial, and SetRoomAfterLoading activates it and
 * starts the room timer. Exit triggers call ContinueCampaign, which records the room and either
 * shows the continue screen or calls CompleteCampaign. Level flags persist in PlayerPrefs keyed by
 * Campaign index, and GenerateCampaign can rebuild the level list from the Rooms pool.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenmerexGames;
using ZenmerexGames.LoadingScreen;

public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a scene room with the Variation passed to Room.EnterRoom. GenerateCampaign places the
    /// same RoomData objects from Rooms into several levels rather than copying them.
    /// </summary>
    [System.Serializable]
	public class RoomData
	{
		public Room myRoom;
        public int Variation;
    }

    /// <summary>
    /// The three Completed flags are the medals graded by CompleteCampaign. That method sets each
    /// one to true when earned and never clears it.
    /// </summary>
    [System.Serializable]
    public class CampaignLevel
    {
        public bool Unlocked;
        public bool GunsBlazingCompleted;
        public bool StealthCompleted;
        public bool SpeedCompleted;
        public int BaseReward;

        public List<RoomData> Rooms = new List<RoomData>();
    }

    /// <summary>
    /// Per-run accumulator, created fresh by SetCampaign or SetTutorial. Reward starts as the
    /// level's BaseReward and CompleteCampaign overwrites it with the graded payout.
    /// </summary>
    [System.Serializable]
    public class CampaignStats
    {
        public CampaignStats(int roomLength, int _reward) { RoomLength = roomLength; Reward = _reward; }
        public int RoomLength;

        public int Kills;
        public int TargetKills;

        /// <summary>
        /// Maps a weapon name to a usage count. CompleteCampaign reports the key with the highest
        /// count in favoriteWeapon.
        /// </summary>
        public Dictionary<string, int> FavoriteWeapon = new Dictionary<string, int>();
        public string favoriteWeapon;

        public float CompletionTime;
        public float TargetCompletionTime;

        public int RoomsStealthed;

        public int Reward;
    }

    public static LevelManager instance;
    public CampaignLevel TutorialLevel;
    public CampaignStats campaignStats;
    public CampaignLevel currentCampaignLevel;
    public List<RoomData> Rooms = new List<RoomData>();
    public List<CampaignLevel> Campaign = new List<CampaignLevel>();
    public int roomIndex;
    public Room currentRoom;
    /// <summary>
    /// Time.time at the moment the current room became active. SetCumulativeStats subtracts it to
    /// get the time spent in the room.
    /// </summary>
    private float roomTime;

    //How difficulty level the campaign started at;
    public int campaignDifficulty;

    public GameObject LootPrefab;

    public int TotalRoomEarnings; // Total rewards for room completion

    /// <summary>
    /// SetEarnings samples this curve evenly over 0 to 1 across the level list, and its output
    /// scales each level's share of TotalRoomEarnings.
    /// </summary>
    public AnimationCurve rewardCurve;

    /// <summary>
    /// Publishes the instance and loads the saved level flags. LoadLevels indexes Campaign[0], so
    /// Campaign must not be empty at this point.
    /// </summary>
    public void Init()
    {
        instance = this;
        LoadLevels();
    }

    public void SetTutorial()
    {
        roomIndex = 0;
        currentCampaignLevel = TutorialLevel;

        // Unlike SetCampaign, this leaves TargetCompletionTime at 0 and does not sum room targets.
        campaignStats = new CampaignStats(currentCampaignLevel.Rooms.Count, currentCampaignLevel.BaseReward);
        campaignDifficulty = Account.instance.CampaignLevel;

        SetRoom();
        UIManager.instance.HideEndScreen();
        // Sets time back to normal, since CompleteCampaign leaves the game paused at timeScale 0
        // behind the end screen.
        Time.timeScale = 1;
    }

    public void SetCampaign()
	{
		roomIndex = 0;
		// The account's CampaignLevel indexes Campaign directly, so it must stay below
		// Campaign.Count. CompleteCampaign only increments it while a next level exists.
		currentCampaignLevel = Campaign[Account.instance.CampaignLevel];

		campaignStats = new CampaignStats(currentCampaignLevel.Rooms.Count, currentCampaignLevel.BaseReward);

		// The target time is the sum of each room's CompletionTimeReward; for example, rooms of
		// 60, 90 and 120 give a target of 270.
		for (int i = 0; i < currentCampaignLevel.Rooms.Count; i++)
        {
            campaignStats.TargetCompletionTime += currentCampaignLevel.Rooms[i].myRoom.CompletionTimeReward;
        }

        campaignDifficulty = Account.instance.CampaignLevel;

        SetRoom();
        UIManager.instance.HideEndScreen();
        Time.timeScale = 1;

        Analytics.gua.sendEventHit("Play Campaign", "Room " + Account.instance.CampaignLevel, null, -1);
    }

	/// <summary>
	/// Outside the tutorial the game is frozen and the music stopped while LoadFake runs, and the
	/// room is only switched in its callback. The tutorial switches rooms immediately.
	/// </summary>
	public void SetRoom()
    {
        if (!GameManager.instance.GameIsTutorial)
        {
            Time.timeScale = 0;
            SoundManager.instance.StopAllMusic();

            Singleton<LoadingScreen>.Instance.LoadFake(SetRoomAfterLoading);
        }
        else
        {
            SetRoomAfterLoading();
        }
    }

    public void SetRoomAfterLoading()
    {
        Debug.Log("Set room!");

        // Deactivates the previous room before the next one is entered. currentRoom is null until
        // a room has been entered.
        if (currentRoom != null)
            currentRoom.DeactivateRoom();

        // Undoes the freeze that SetRoom applied before the loading screen.
        Time.timeScale = 1;
        // roomIndex must be inside the current level's Rooms. ContinueCampaign only shows the
        // continue screen while the next index is still in range.
        RoomData data = currentCampaignLevel.Rooms[roomIndex];
        currentRoom = data.myRoom;
        currentRoom.EnterRoom(data);

        roomTime = Time.time;

        SoundManager.instance.PlaySneak();
    }

    public void StartTutorial()
    {
        GameManager.instance.StartTutorial();
    }

    public void ResetRoom()
    {
        currentRoom.ResetRoom();
    }

    /// <summary>
    /// Records the finished room first, so CompleteCampaign sees its time and stealth result. The
    /// tutorial completes on its first exit whatever its room count. In the campaign roomIndex
    /// advances and the run completes once it passes the last room: with 3 rooms, the third exit
    /// makes roomIndex 3 and completes.
    /// </summary>
    public void ContinueCampaign()
    {
        SetCumulativeStats();

        if (GameManager.instance.GameIsTutorial)
        {
            CompleteCampaign();
            GameManager.instance.StopGame();
        }
        else
        {
            roomIndex++;

            GameManager.instance.StopGame();

            if (roomIndex >= currentCampaignLevel.Rooms.Count)
            {
                CompleteCampaign();
            }
            else
            {
                UIManager.instance.ShowContinueCampaignScreen();
            }
        }
    }

    /// <summary>
    /// Adds the time spent in the current room, and counts the room as stealthed if its enemies
    /// were never alerted.
    /// </summary>
    private void SetCumulativeStats()
    {
        float roomTimeTaken = Time.time - roomTime;
        campaignStats.CompletionTime += roomTimeTaken;

        if (!currentRoom.EnemiesAlerted)
        {
            campaignStats.RoomsStealthed++;
        }
    }

    public void CompleteCampaign()
    {
        string favWeapon = string.Empty;
        int number = 0;
        // Keeps the highest count. On a tie the entry met first in dictionary enumeration wins,
        // and an empty dictionary reports N/A.
        foreach(KeyValuePair<string, int> item in campaignStats.FavoriteWeapon)
        {
            if (number == 0 || item.Value > number)
            {
                number = item.Value;
                favWeapon = item.Key;
            }
        }
        campaignStats.favoriteWeapon = campaignStats.FavoriteWeapon.Count > 0 ? favWeapon : "N/A";

        // Integer division splits the reward into four equal shares. One share is always paid,
        // plus one per medal earned: BaseReward 1000 gives 250 plus up to 750, and 1003 still
        // gives at most 1000.
        int baseReward = campaignStats.Reward / 4;

        campaignStats.Reward = baseReward;
        if (campaignStats.CompletionTime <= campaignStats.TargetCompletionTime)
        {
            currentCampaignLevel.SpeedCompleted = true;
            campaignStats.Reward += baseReward;
        }
        if (campaignStats.Kills >= campaignStats.TargetKills)
        {
            currentCampaignLevel.GunsBlazingCompleted = true;
            campaignStats.Reward += baseReward;
        }
        // Stealth needs every room of the level to be unalerted, counted by SetCumulativeStats.
        if (campaignStats.RoomsStealthed == currentCampaignLevel.Rooms.Count)
        {
            currentCampaignLevel.StealthCompleted = true;
            campaignStats.Reward += baseReward;
        }

        // Unlocks and saves the level at the account's index and, if there is one, the level after
        // it. In campaign play currentCampaignLevel is this same entry, so its medals are written
        // here too.
        Campaign[Account.instance.CampaignLevel].Unlocked = true;
        SaveLevel(Campaign[Account.instance.CampaignLevel]);

        if (Account.instance.CampaignLevel + 1 < Campaign.Count)
        {
            Campaign[Account.instance.CampaignLevel + 1].Unlocked = true;
            SaveLevel(Campaign[Account.instance.CampaignLevel + 1]);
        }

        // Only campaign runs advance the account, pay SoftCurrency and commit the ammo used, so a
        // later ResetAmmo keeps the run's ammo changes. The tutorial still saves the account.
        if (!GameManager.instance.GameIsTutorial)
        {
            // The account stays on the final level once it is done.
            if (Account.instance.CampaignLevel + 1 < Campaign.Count)
            {
                Account.instance.CampaignLevel++;
            }
            Account.instance.SoftCurrency += campaignStats.Reward;
            Database.instance.SaveAmmo();
        }
        Account.instance.Save();

        // Pauses the game behind the end screen. SetTutorial and SetCampaign set timeScale back to
        // 1.
        Time.timeScale = 0;
        UIManager.instance.ShowEndScreen(campaignStats);
    }

    /// <summary>
    /// Keys use the level's position in Campaign, for example Campaign4Stealth. IndexOf compares
    /// references, so the level passed in must be an element of Campaign.
    /// </summary>
    private void SaveLevel(CampaignLevel levelToSave)
    {
        int index = Campaign.IndexOf(levelToSave);
        PlayerPrefs.SetInt("Campaign" + index + "Unlocked" , System.Convert.ToInt32(levelToSave.Unlocked));
        PlayerPrefs.SetInt("Campaign" + index + "GunsBlazing" , System.Convert.ToInt32(levelToSave.GunsBlazingCompleted));
        PlayerPrefs.SetInt("Campaign" + index + "Stealth" , System.Convert.ToInt32(levelToSave.StealthCompleted));
        PlayerPrefs.SetInt("Campaign" + index + "Speed" , System.Convert.ToInt32(levelToSave.SpeedCompleted));
    }
    /// <summary>
    /// Missing keys read as 0, so a fresh install has every level locked and without medals, except
    /// the first level, which is forced unlocked.
    /// </summary>
    private void LoadLevels()
    {
        for (int i = 0; i < Campaign.Count; i++)
        {
            Campaign[i].Unlocked = System.Convert.ToBoolean(PlayerPrefs.GetInt("Campaign" + i + "Unlocked", 0));
            Campaign[i].GunsBlazingCompleted = System.Convert.ToBoolean(PlayerPrefs.GetInt("Campaign" + i + "GunsBlazing" , 0));
            Campaign[i].StealthCompleted = System.Convert.ToBoolean(PlayerPrefs.GetInt("Campaign" + i + "Stealth" , 0));
            Campaign[i].SpeedCompleted = System.Convert.ToBoolean(PlayerPrefs.GetInt("Campaign" + i + "Speed" , 0));
        }

        Campaign[0].Unlocked = true; //first level always unlocked
    }

    /// <summary>
    /// Spreads TotalRoomEarnings over the levels by the reward curve; with 24 levels and 12000 total
    /// each gets up to 500 times the curve value.
    /// </summary>
    private void SetEarnings()
    {
        int MinReward = 0;
        int MaxReward = TotalRoomEarnings / Campaign.Count;

        float diff = MaxReward - MinReward;
        for (int i = 0; i < Campaign.Count; i++)
        {
            // Spreads the levels evenly over the curve's 0 to 1 range: with 24 levels, level 0
            // samples 0, level 12 samples about 0.52 and level 23 samples 1.
            float curveVal = rewardCurve.Evaluate(1f / (Campaign.Count - 1) * i);
            // CeilToInt rounds up, so any positive curve value earns at least 1.
            Campaign[i].BaseReward = Mathf.CeilToInt(MinReward + diff * curveVal);
        }
        
        // The first three levels get a flat 500 whatever the curve gives, so Campaign must hold at
        // least three levels here.
        Campaign[0].BaseReward = 500;
        Campaign[1].BaseReward = 500;
        Campaign[2].BaseReward = 500;
    }

    /// <summary>
    /// Builds 24 levels: three of one room, three of two, six of three and twelve of four.
    /// </summary>
    public void GenerateCampaign()
    {
        Campaign.Clear();

        // Each difficulty pool holds five levels that serve only as bags of five RoomData, taken
        // from fixed Rooms indices up to 20, so Rooms needs at least 21 entries. The build below
        // draws exactly 25 rooms of each difficulty (1, 2, 6 and 16 across the four stages), which
        // matches this stock.
        List<CampaignLevel> easyRooms = new List<CampaignLevel>();
        List<CampaignLevel> mediumRooms = new List<CampaignLevel>();
        List<CampaignLevel> hardRooms = new List<CampaignLevel>();

        for (int i = 0; i < 5; i++)
        {
            List<RoomData> newEasyRoomDatas = new List<RoomData>();
            newEasyRoomDatas.Add(Rooms[0]);
            newEasyRoomDatas.Add(Rooms[1]);
            newEasyRoomDatas.Add(Rooms[2]);
            newEasyRoomDatas.Add(Rooms[15]);
            newEasyRoomDatas.Add(Rooms[18]);

            List<RoomData> newMediumRoomDatas = new List<RoomData>();
            newMediumRoomDatas.Add(Rooms[5]);
            newMediumRoomDatas.Add(Rooms[6]);
            newMediumRoomDatas.Add(Rooms[7]);
            newMediumRoomDatas.Add(Rooms[16]);
            newMediumRoomDatas.Add(Rooms[19]);

            List<RoomData> newHardRoomDatas = new List<RoomData>();
            newHardRoomDatas.Add(Rooms[10]);
            newHardRoomDatas.Add(Rooms[11]);
            newHardRoomDatas.Add(Rooms[12]);
            newHardRoomDatas.Add(Rooms[17]);
            newHardRoomDatas.Add(Rooms[20]);

            CampaignLevel newEasyLevel = new CampaignLevel();
            CampaignLevel newMediumLevel = new CampaignLevel();
            CampaignLevel newHardLevel = new CampaignLevel();

            newEasyLevel.Rooms = new List<RoomData>(newEasyRoomDatas);
            newMediumLevel.Rooms = new List<RoomData>(newMediumRoomDatas);
            newHardLevel.Rooms = new List<RoomData>(newHardRoomDatas);

            easyRooms.Add(newEasyLevel);
            mediumRooms.Add(newMediumLevel);
            hardRooms.Add(newHardLevel);
        }

        int easyLevel = 0;
        int mediumLevel = 0;
        int hardLevel = 0;

        // Each drawn difficulty is removed, so the three one-room levels get easy, medium and hard
        // in a random order.
        List<int> difficulties = new List<int>() { 1, 2, 3 };
        List<int> diffs = new List<int>();

        diffs.Clear();
        diffs.AddRange(difficulties);

        for (int i = 0; i < 3; i++)
        {
            CampaignLevel newLevel = new CampaignLevel();
            RoomData newRoom = null;

            int randomDiff = diffs[Random.Range(0, diffs.Count)];
            if (randomDiff == 1)
            {
                newRoom = GetRandomRoom(easyRooms, easyLevel, out easyRooms, out easyLevel);
            }
            else if (randomDiff == 2)
            {
                newRoom = GetRandomRoom(mediumRooms, mediumLevel, out mediumRooms, out mediumLevel);
            }
            else
            {
                newRoom = GetRandomRoom(hardRooms, hardLevel, out hardRooms, out hardLevel);
            }

            diffs.Remove(randomDiff);

            newLevel.Rooms.Add(newRoom);
            Campaign.Add(newLevel);
        }

        diffs.Clear();
        // Draws without replacement, so the six rooms of the three two-room levels are two easy,
        // two medium and two hard.
        diffs.AddRange(new List<int> { 1, 1, 2, 2, 3, 3 });

        int lastDiff = 0;
        for (int i = 0; i < 3; i++)
        {
            CampaignLevel newLevel = new CampaignLevel();

            for (int j = 0; j < 2; j++)
            {
                RoomData newRoom = null;
                int randomDiff = diffs[Random.Range(0, diffs.Count)];
                while (randomDiff == lastDiff)
                {
                    randomDiff = diffs[Random.Range(0, diffs.Count)];
                }
                if (randomDiff == 1)
                {
                    newRoom = GetRandomRoom(easyRooms, easyLevel, out easyRooms, out easyLevel);
                }
                else if (randomDiff == 2)
                {
                    newRoom = GetRandomRoom(mediumRooms, mediumLevel, out mediumRooms, out mediumLevel);
                }
                else
                {
                    newRoom = GetRandomRoom(hardRooms, hardLevel, out hardRooms, out hardLevel);
                }

                diffs.Remove(randomDiff);

                newLevel.Rooms.Add(newRoom);
            }

            Campaign.Add(newLevel);
        }

        diffs.Clear();
        diffs.AddRange(new List<int> { 1, 1, 1, 1, 2, 2, 2, 2, 3, 3, 3, 3 });

        // Each three-room level opens with a draw from this list, so each difficulty opens exactly
        // two of the six levels. The addedDiffs checks keep the three rooms of a level on three
        // different difficulties.
        List<int> firstRoomDiffs = new List<int> { 1, 1, 2, 2, 3, 3 };
        for (int i = 0; i < 6; i++)
        {
            CampaignLevel newLevel = new CampaignLevel();

            List<int> addedDiffs = new List<int>();
            for (int j = 0; j < 3; j++)
            {
                RoomData newRoom = null;

                int randomDiff;
                if (j == 0)
                {
                    randomDiff = firstRoomDiffs[Random.Range(0, firstRoomDiffs.Count)];
                    while (addedDiffs.Contains(randomDiff))
                    {
                        randomDiff = firstRoomDiffs[Random.Range(0, firstRoomDiffs.Count)];
                    }
                    addedDiffs.Add(randomDiff);
                    firstRoomDiffs.Remove(randomDiff);
                }
                else
                {
                    randomDiff = diffs[Random.Range(0, diffs.Count)];
                    while (addedDiffs.Contains(randomDiff))
                    {
                        randomDiff = diffs[Random.Range(0, diffs.Count)];
                    }
                    addedDiffs.Add(randomDiff);
                    diffs.Remove(randomDiff);
                }

                if (randomDiff == 1)
                {
                    newRoom = GetRandomRoom(easyRooms, easyLevel, out easyRooms, out easyLevel);
                }
                else if (randomDiff == 2)
                {
                    newRoom = GetRandomRoom(mediumRooms, mediumLevel, out mediumRooms, out mediumLevel);
                }
                else
                {
                    newRoom = GetRandomRoom(hardRooms, hardLevel, out hardRooms, out hardLevel);
                }

                newLevel.Rooms.Add(newRoom);
            }

            Campaign.Add(newLevel);
        }

        // Four-room levels come in three groups of four, led by easy, then medium, then hard. Each
        // fixed pattern uses the leading difficulty twice and never puts the same difficulty in
        // adjacent rooms, so only the room chosen within a difficulty is random.
        for (int i = 0; i < 3; i++)
        {
            int[] set1, set2, set3, set4;
            if (i == 0)
            {
                set1 = new int[] { 1, 2, 1, 3 };
                set2 = new int[] { 1, 3, 1, 2 };
                set3 = new int[] { 1, 2, 3, 1 };
                set4 = new int[] { 1, 3, 2, 1 };
            }
            else if (i == 1)
            {
                set1 = new int[] { 2, 1, 2, 3 };
                set2 = new int[] { 2, 3, 2, 1 };
                set3 = new int[] { 2, 1, 3, 2 };
                set4 = new int[] { 2, 3, 1, 2 };
            }
            else
            {
                set1 = new int[] { 3, 2, 3, 1 };
                set2 = new int[] { 3, 1, 3, 2 };
                set3 = new int[] { 3, 2, 1, 3 };
                set4 = new int[] { 3, 1, 2, 3 };
            }

            for (int j = 0; j < 4; j++)
            {
                CampaignLevel newLevel = new CampaignLevel();

                int[] set;
                if (j == 0)
                {
                    set = set1;
                }
                else if (j == 1)
                {
                    set = set2;
                }
                else if (j == 2)
                {
                    set = set3;
                }
                else
                {
                    set = set4;
                }

                for (int k = 0; k < 4; k++)
                {
                    RoomData newRoom = null;

                    int randomDiff = set[k];

                    if (randomDiff == 1)
                    {
                        newRoom = GetRandomRoom(easyRooms, easyLevel, out easyRooms, out easyLevel);
                    }
                    else if (randomDiff == 2)
                    {
                        newRoom = GetRandomRoom(mediumRooms, mediumLevel, out mediumRooms, out mediumLevel);
                    }
                    else
                    {
                        newRoom = GetRandomRoom(hardRooms, hardLevel, out hardRooms, out hardLevel);
                    }

                    newLevel.Rooms.Add(newRoom);
                }

                Campaign.Add(newLevel);
            }
        }

        // Rewards are assigned only after every level exists, because SetEarnings divides by
        // Campaign.Count.
        SetEarnings();
    }

    /// <summary>
    /// Removes a random RoomData from the bag at index, and moves index on once that bag is empty:
    /// after the fifth draw from bag 0, the returned index is 1. returnList is the same list object
    /// passed in, so only returnIndex carries new state. Drawing after the last bag is empty
    /// throws.
    /// </summary>
    private RoomData GetRandomRoom(List<CampaignLevel> roomList, int index, out List<CampaignLevel> returnList, out int returnIndex)
    {
        int randomChild = Random.Range(0, roomList[index].Rooms.Count);
        RoomData newRoom = roomList[index].Rooms[randomChild];
        roomList[index].Rooms.Remove(newRoom);
        if (roomList[index].Rooms.Count == 0)
        {
            index++;
        }

        returnList = roomList;
        returnIndex = index;
        return newRoom;
    }
}
