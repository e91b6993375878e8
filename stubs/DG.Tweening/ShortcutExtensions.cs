// Stand-in for DOTween's shortcut and control extensions (DG.Tweening): DOAnchorPos, OnComplete, OnRewind, SetAutoKill, PlayForward, PlayBackwards, Kill, IsPlaying.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new ValueTweener<Vector2>(target, () => target.anchoredPosition, v => target.anchoredPosition = snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v,
                (a, b, t) => a + (b - a) * t, endValue, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onRewind = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onKill = action; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { if (t != null && t.active) t.autoKill = autoKillOnCompletion; return t; }
    }

    public static class TweenExtensions
    {
        public static void PlayForward(this Tween t) => t?.DoPlay(false);
        public static void PlayBackwards(this Tween t) => t?.DoPlay(true);
        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;
        public static bool IsActive(this Tween t) => t != null && t.active;

        /// <summary>Ends the tween; with complete it first jumps to the end and fires OnComplete.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete) t.GotoEnd();
            t.DoKill();
        }
    }
}
