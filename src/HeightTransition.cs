/*
 * Switches the UI radar to level toLevel whenever any collider enters this trigger.
 */
using UnityEngine;

public class HeightTransition : MonoBehaviour
{
    public int toLevel;

    void OnTriggerEnter()
    {
        UIManager.instance.SetCurrentRadar(toLevel);
    }
}
