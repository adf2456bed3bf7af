/*
 * Switches the three menu screens through ShowScreen, which makes each one active exactly when it
 * is the screen passed, so one screen is shown, or none for null. QuitToMenu stops the game
 * through GameManager before showing the menu. ShowEndScreen writes the stats and the current
 * campaign level's three goal flags into EndScreenText before showing it. SetCurrentRadar makes
 * the same one-of-many switch for the radars by floor.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows at most one of the menu screens, and the radar of the floor the player is on.
/// </summary>
public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public GameObject MainMenu;
    public GameObject ContinueCampaignScreen;
    public GameObject EndScreen;
    public Text EndScreenText;
    public List<GameObject> Radars = new List<GameObject>(); // One per floor, by floor number

    void Awake()
    {
        instance = this;
    }

    public void QuitToMenu()
    {
        GameManager.instance.StopGame();
        ShowScreen(MainMenu);
    }

    /// <summary>
    /// Hides every screen, so play can start.
    /// </summary>
    public void HideEndScreen()
    {
        ShowScreen(null);
    }

    public void ShowContinueCampaignScreen()
    {
        ShowScreen(ContinueCampaignScreen);
    }

    public void ShowEndScreen(LevelManager.CampaignStats stats)
    {
        LevelManager.CampaignLevel level = LevelManager.instance.currentCampaignLevel;
        // Each goal reads "met" or "missed", and the times use "0.0", so 31.26 shows as 31.3.
        EndScreenText.text = "Reward: " + stats.Reward
            + "\nTime: " + stats.CompletionTime.ToString("0.0") + " s of " + stats.TargetCompletionTime.ToString("0.0") + " s"
            + "\nKills: " + stats.Kills + " of " + stats.TargetKills
            + "\nRooms stealthed: " + stats.RoomsStealthed + " of " + stats.RoomLength
            + "\nFavourite weapon: " + stats.favoriteWeapon
            + "\nGoals: speed " + Goal(level.SpeedCompleted) + ", guns blazing " + Goal(level.GunsBlazingCompleted) + ", stealth " + Goal(level.StealthCompleted);
        ShowScreen(EndScreen);
    }

    public void SetCurrentRadar(int floor)
    {
        for (int i = 0; i < Radars.Count; i++)
        {
            // A floor with no radar, such as -1 or 2 here, hides them all.
            Radars[i].SetActive(i == floor);
        }
    }

    private string Goal(bool met)
    {
        return met ? "met" : "missed";
    }

    private void ShowScreen(GameObject screen)
    {
        MainMenu.SetActive(MainMenu == screen);
        ContinueCampaignScreen.SetActive(ContinueCampaignScreen == screen);
        EndScreen.SetActive(EndScreen == screen);
    }
}
