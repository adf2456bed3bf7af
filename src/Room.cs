using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One room of a level, shown in one of its variations at a time.
/// </summary>
public class Room : MonoBehaviour
{
    public float CompletionTimeReward; // Target seconds for the speed goal
    public bool EnemiesAlerted;
    public PlayerSpawn playerSpawn;
    public List<GameObject> Variations = new List<GameObject>();
    private LevelManager.RoomData roomData;

    public void EnterRoom(LevelManager.RoomData data)
    {
        roomData = data;
        gameObject.SetActive(true);
        for (int i = 0; i < Variations.Count; i++)
        {
            Variations[i].SetActive(i == data.Variation);
        }
        EnemiesAlerted = false;
        UIManager.instance.SetCurrentRadar(playerSpawn.radarLevel);
    }

    public void DeactivateRoom()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts the room over with the ammo it was entered with.
    /// </summary>
    public void ResetRoom()
    {
        Database.instance.ResetAmmo();
        EnterRoom(roomData);
    }
}
