/*
 * Shows the muzzle object for 0.075 seconds per FireWeapon call, using a coroutine so the caller
 * isn't blocked.
 */
using System.Collections;

using UnityEngine;

public class WeaponModel : MonoBehaviour
{
    public Transform Muzzle;

    public void FireWeapon()
    {
        if (Muzzle == null)
        {
            return;
        }
        // The coroutine is started by name, so renaming fire breaks this call.
        StartCoroutine("fire");
    }

    private IEnumerator fire()
    {
        Muzzle.gameObject.SetActive(true);
        yield return new WaitForSeconds(0.075f);
        Muzzle.gameObject.SetActive(false);
        yield return 0;
    }
}
