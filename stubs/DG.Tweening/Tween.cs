// Stand-in for DOTween's Tween / Tweener / Sequence (DG.Tweening): a tween plays over game time on frames (OutQuad ease) and fires OnComplete at its end, OnRewind back at its start.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float position;
        internal bool autoKill = true;
        internal bool isBackwards;
        internal bool isPlaying = true;
        internal bool active = true;
        internal bool started;
        internal TweenCallback onComplete, onRewind, onKill;

        /// <summary>Captures the start value (on the first frame the tween plays).</summary>
        protected abstract void Startup();

        /// <summary>Sets the target's value at eased progress t (0..1).</summary>
        protected abstract void Apply(float t);

        private static float OutQuad(float t) => t * (2f - t);

        private void ApplyPosition()
        {
            if (!started) { started = true; Startup(); }
            Apply(duration > 0f ? OutQuad(Mathf.Clamp01(position / duration)) : (position > 0f || !isBackwards ? 1f : 0f));
        }

        private bool TargetDestroyed => target is Object o && o == null;

        /// <summary>Advances the tween by dt seconds (called once per frame by DOTweenComponent).</summary>
        internal void Step(float dt)
        {
            if (!active) return;
            if (TargetDestroyed) { active = false; return; } // DOTween's safe mode: a dead target ends its tween silently
            if (!isPlaying) return;
            if (!isBackwards)
            {
                position += dt;
                if (position < duration) { ApplyPosition(); return; }
                position = duration;
                ApplyPosition();
                isPlaying = false;
                onComplete?.Invoke();
                if (autoKill && !isPlaying && !isBackwards && position >= duration) DoKill();
            }
            else
            {
                position -= dt;
                if (position > 0f) { ApplyPosition(); return; }
                position = 0f;
                ApplyPosition();
                isPlaying = false;
                onRewind?.Invoke();
            }
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            onKill?.Invoke();
        }

        internal void DoPlay(bool backwards)
        {
            if (!active) return;
            isBackwards = backwards;
            if (backwards ? position > 0f : position < duration || !started) isPlaying = true;
        }

        /// <summary>Moves to the end, firing OnComplete (DOTween's Complete/Kill(true)).</summary>
        internal void GotoEnd()
        {
            if (!active) return;
            isBackwards = false;
            position = duration;
            ApplyPosition();
            isPlaying = false;
            onComplete?.Invoke();
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>Declared by the game (BattleEntityView.mAnimSeq) and never built; DOTween.Sequence() is not called.</summary>
    public sealed class Sequence : Tween
    {
        private Sequence() { }
        protected override void Startup() { }
        protected override void Apply(float t) { }
    }

    /// <summary>Tweens one value between the value read at start and the end value.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly System.Func<T> mGetter;
        private readonly System.Action<T> mSetter;
        private readonly System.Func<T, T, float, T> mLerp;
        private readonly T mEnd;
        private T mStart;

        public ValueTweener(object target, System.Func<T> getter, System.Action<T> setter, System.Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target;
            mGetter = getter;
            mSetter = setter;
            mLerp = lerp;
            mEnd = end;
            this.duration = Mathf.Max(0f, duration);
            DOTweenComponent.Add(this);
        }

        protected override void Startup() => mStart = mGetter();
        protected override void Apply(float t) => mSetter(mLerp(mStart, mEnd, t));
    }
}
