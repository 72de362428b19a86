// Stand-in for DOTween (DG.Tweening): every tween sets its end value at once and is complete when returned.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public abstract class Tween
    {
    }

    public class Tweener : Tween
    {
    }

    public static class TweenExtensions
    {
        /// <summary>The tween already ran to its end, so this does nothing.</summary>
        public static T Play<T>(this T tween) where T : Tween => tween;
    }

    public static class ShortcutExtensions
    {
        /// <summary>Tweens end at once, so there is never a running tween to kill: returns 0.</summary>
        public static int DOKill(this Component target, bool complete = false) => 0;

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            target.alpha = endValue;
            return new Tweener();
        }

        public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
        {
            target.alpha = endValue;
            return new Tweener();
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            target.localScale = new Vector3(endValue, endValue, endValue);
            return new Tweener();
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            Vector3 position = target.localPosition;
            position.y = snapping ? Mathf.Round(endValue) : endValue;
            target.localPosition = position;
            return new Tweener();
        }
    }
}
