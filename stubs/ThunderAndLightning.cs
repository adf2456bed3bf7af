// Stand-in for the lightning-bolt asset (DigitalRuby.ThunderAndLightning): its bolt renderer draws
// nothing here and writes a line naming the bolt instead.
using UnityEngine;

namespace DigitalRuby.ThunderAndLightning
{
    public class LightningBoltPrefabScriptBase : MonoBehaviour
    {
        public void CallLightning()
        {
            Debug.Log("Lightning bolt: " + name);
        }
    }
}
