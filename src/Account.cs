using UnityEngine;

/// <summary>
/// The player's campaign progress and currency; Init must run before any use of the static instance.
/// </summary>
public class Account : MonoBehaviour
{
    public static Account instance;
    public int CampaignLevel;
    public int SoftCurrency;

    public void Init()
    {
        instance = this;
        Load();
    }

    public void Save()
    {
        PlayerPrefs.SetInt("CampaignLevel", CampaignLevel);
        PlayerPrefs.SetInt("SoftCurrency", SoftCurrency);
    }

    public void Load()
    {
        CampaignLevel = PlayerPrefs.GetInt("CampaignLevel", 0);
        SoftCurrency = PlayerPrefs.GetInt("SoftCurrency", 0);
    }
}
