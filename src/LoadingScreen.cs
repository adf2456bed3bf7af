using UnityEngine;
using System.Collections;

namespace ZenmerexGames.LoadingScreen
{
    /// <summary>
    /// Shows a loading screen for a set time; it waits in real time, since the game is paused
    /// behind it.
    /// </summary>
    public class LoadingScreen : Singleton<LoadingScreen>
    {
        public GameObject Screen;
        public float FakeLoadTime = 1;

        public void LoadFake(System.Action onLoaded)
        {
            StartCoroutine(FakeLoad(onLoaded));
        }

        private IEnumerator FakeLoad(System.Action onLoaded)
        {
            Screen.SetActive(true);
            yield return new WaitForSecondsRealtime(FakeLoadTime);
            Screen.SetActive(false);
            onLoaded();
        }
    }
}
