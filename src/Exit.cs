/*
 * End-of-level trigger. In the tutorial it sets the NewGame pref and returns to the menu;
 * otherwise it advances the campaign.
 */
using UnityEngine;

public class Exit : MonoBehaviour
{
    public bool isTutorial;

    void OnTriggerEnter()
    {
        if (isTutorial)
        {
            PlayerPrefs.SetInt("NewGame", 1);
			UIManager.instance.QuitToMenu();
        }
        else
        {
            LevelManager.instance.ContinueCampaign();
        }
    }
}
