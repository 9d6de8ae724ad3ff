// Stand-in for DG.Tweening.DOVirtual (DOTween): a delayed call run on the tween timeline.
namespace DG.Tweening
{
    public static class DOVirtual
    {
        /// <summary>
        /// Calls <paramref name="callback"/> after <paramref name="delay"/> seconds (unscaled time when
        /// <paramref name="ignoreTimeScale"/>), before the returned tween's own OnComplete.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var s = DOTween.Sequence();
            s.AddInterval(delay);
            s.onStepComplete = callback;
            s.unscaled = ignoreTimeScale;
            return s;
        }
    }
}
