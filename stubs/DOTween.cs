// Stand-in for DOTween (DG.Tweening): only the tween that the scripts call. Like the library, one
// hidden runner GameObject steps every tween each frame, in scaled time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Tweens the light's intensity from its value now to endValue over duration seconds.</summary>
        public static void DOIntensity(this Light target, float endValue, float duration)
        {
            DOTweenComponent runner = Object.FindObjectOfType<DOTweenComponent>() ?? new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            runner.tweens.Add(new IntensityTween { target = target, start = target.intensity, end = endValue, duration = duration });
        }
    }

    internal class IntensityTween
    {
        internal Light target;
        internal float start, end, duration, elapsed;
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<IntensityTween> tweens = new List<IntensityTween>();

        void Update()
        {
            foreach (IntensityTween tween in tweens.ToArray())
            {
                tween.elapsed += Time.deltaTime;
                float progress = tween.duration > 0 ? System.Math.Min(1, tween.elapsed / tween.duration) : 1;
                tween.target.intensity = tween.start + (tween.end - tween.start) * progress;
                if (progress >= 1)
                    tweens.Remove(tween);
            }
        }
    }
}
