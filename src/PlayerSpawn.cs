/*
 * Carries only the radarLevel number and has no behaviour of its own.
 */
using UnityEngine;

public class PlayerSpawn : MonoBehaviour
{
    public int radarLevel;
}
