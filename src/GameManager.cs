using UnityEngine;

/// <summary>
/// The start of the game: sets up the account, database and levels of its GameObject, and tracks
/// whether the tutorial is being played.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public bool GameIsTutorial;

    void Awake()
    {
        instance = this;
        GetComponent<Account>().Init();
        GetComponent<Database>().Init();
        GetComponent<LevelManager>().Init();
    }

    public void StartTutorial()
    {
        GameIsTutorial = true;
        LevelManager.instance.SetTutorial();
    }

    /// <summary>
    /// Ends the play session.
    /// </summary>
    public void StopGame()
    {
        GameIsTutorial = false;
        SoundManager.instance.StopAllMusic();
    }
}
