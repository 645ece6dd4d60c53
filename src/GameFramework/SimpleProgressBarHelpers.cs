/*
 * Extension methods that set a SimpleProgressBar outright or tween its Percent with DOTween
 * between two integer values out of a maximum.
 */
using UnityEngine;
using DG.Tweening;

namespace GameFramework
{
    static class SimpleProgressBarHelpers
    {
        public static void Set(this SimpleProgressBar progBar, int num, int of)
        {
            // MaxValue must be set before Value because the Value setter divides by it; Set(3, 4)
            // gives Percent 0.75.
            progBar.MaxValue = of;
            progBar.Value = num;
        }

        public static void Play(this SimpleProgressBar progBar, int from, int to, int max, float duration)
        {
            progBar.MaxValue = max;
            // The casts avoid integer division: Play(2, 8, 10, 1) starts at 0.2 and tweens to 0.8
            // over one second.
            progBar.Percent = (float)from/max;
            progBar.DOKill();
            // Tagging the tween with the bar as its target lets the DOKill above stop it if Play
            // runs again before it ends.
            DOTween.To(()=>progBar.Percent, x=>progBar.Percent = x, (float)to/max, duration).SetTarget(progBar);
        }
    }
}
