// Stand-in for DG.Tweening.Tween/Tweener (DOTween): timing, delay, loops, ease and callbacks of one tween.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        OutQuad
    }

    /// <summary>
    /// Base of tweeners and sequences. A root tween is advanced by the DOTween manager every frame;
    /// a tween added to a Sequence is driven by that sequence's timeline instead.
    /// </summary>
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal bool autoKill = true;
        internal bool unscaled;
        internal Ease easeType = Ease.OutQuad;
        internal TweenCallback onComplete, onKill, onUpdate, onStart, onStepComplete;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal Sequence parent;

        // Frame times add up in float; a tween this close to a loop end counts as there.
        internal const float TimeEpsilon = 1e-5f;

        private float _elapsedDelay;
        private float _position;
        private int _completedLoops;

        /// <summary>Length of one loop in seconds.</summary>
        internal abstract float Duration { get; }

        internal int LoopsForLength => loops < 0 ? 1 : loops;

        internal abstract void Startup();

        /// <summary>Moves forward inside one loop, from one position to another.</summary>
        internal abstract void Advance(float from, float to, bool callbacks);

        /// <summary>Puts the tween back to its start values (loop restart of the parent or itself).</summary>
        internal abstract void Rewind();

        internal abstract void KillChildren(bool fireOnKill);

        internal float FullPosition => _completedLoops * Duration + _position;

        internal void ResetTimeline()
        {
            _completedLoops = 0;
            _position = 0f;
            isComplete = false;
        }

        /// <summary>
        /// Moves the tween to a position on its full timeline (all loops). Returns when the
        /// position is reached; callbacks fire on the way.
        /// </summary>
        internal void Goto(float fullTarget, bool callbacks)
        {
            if (!active || isComplete)
                return;
            if (!startupDone)
            {
                startupDone = true;
                Startup();
                DOTween.Fire(onStart);
                if (!active)
                    return;
            }

            float d = Duration;
            int loopCount = loops;
            if (d <= 0f && loopCount < 0)
                loopCount = 1;

            bool completes;
            int newLoops;
            float newPos;
            if (d <= 0f)
            {
                completes = true;
                newLoops = loopCount;
                newPos = 0f;
            }
            else if (loopCount >= 0 && fullTarget >= d * loopCount - TimeEpsilon)
            {
                completes = true;
                newLoops = loopCount - 1;
                newPos = d;
            }
            else
            {
                completes = false;
                newLoops = (int) Math.Floor((fullTarget + TimeEpsilon) / d);
                newPos = fullTarget - newLoops * d;
                if (newPos < 0f)
                    newPos = 0f;
            }

            if (d <= 0f)
            {
                for (int i = 0; i < loopCount && active; i++)
                {
                    if (i > 0)
                        Rewind();
                    Advance(0f, 0f, callbacks);
                    if (!active)
                        return;
                    DOTween.Fire(onStepComplete);
                }
            }
            else
            {
                while (_completedLoops < newLoops && active)
                {
                    Advance(_position, d, callbacks);
                    if (!active)
                        return;
                    DOTween.Fire(onStepComplete);
                    _completedLoops++;
                    _position = 0f;
                    Rewind();
                }
                if (!active)
                    return;
                Advance(_position, newPos, callbacks);
                _position = newPos;
                if (completes && active)
                    DOTween.Fire(onStepComplete);
            }

            if (!active)
                return;
            _completedLoops = newLoops;
            _position = newPos;
            DOTween.Fire(onUpdate);
            if (completes && active && !isComplete)
            {
                isComplete = true;
                if (parent == null)
                    isPlaying = false;
                DOTween.Fire(onComplete);
            }
        }

        /// <summary>Called by the manager once per frame on root tweens.</summary>
        internal void RootUpdate(float dt)
        {
            if (!active || !isPlaying || isComplete)
                return;
            if (_elapsedDelay < delay)
            {
                _elapsedDelay += dt;
                if (_elapsedDelay < delay - TimeEpsilon)
                    return;
                dt = Math.Max(0f, _elapsedDelay - delay);
                _elapsedDelay = delay;
            }

            Goto(FullPosition + dt, true);
            if (active && isComplete && autoKill)
                KillInternal(true);
        }

        internal bool CompleteInternal(bool withCallbacks)
        {
            if (!active || parent != null || isComplete || loops < 0)
                return false;
            _elapsedDelay = delay;
            Goto(Duration * loops, withCallbacks);
            if (active && isComplete && autoKill)
                KillInternal(true);
            return true;
        }

        internal void KillInternal(bool fireOnKill)
        {
            if (!active)
                return;
            active = false;
            isPlaying = false;
            DOTween.RemoveRoot(this);
            KillChildren(fireOnKill);
            if (fireOnKill)
                DOTween.Fire(onKill);
        }

        internal static float Evaluate(Ease ease, float p)
        {
            if (p <= 0f)
                return 0f;
            if (p >= 1f)
                return 1f;
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                default:
                    return -p * (p - 2f);
            }
        }
    }

    /// <summary>
    /// A tween of one value: reads its start value when it starts (after any delay) and applies
    /// the eased progress from 0 to 1 over its duration.
    /// </summary>
    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Action _startup;
        private readonly Action<float> _apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            _duration = duration < 0f ? 0f : duration;
            _startup = startup;
            _apply = apply;
        }

        internal override float Duration => _duration;

        private bool TargetGone => target is UnityEngine.Object o && !o;

        internal override void Startup()
        {
            if (!TargetGone)
                _startup?.Invoke();
        }

        internal override void Advance(float from, float to, bool callbacks)
        {
            Render(_duration > 0f ? to / _duration : 1f);
        }

        internal override void Rewind()
        {
            if (startupDone)
                Render(0f);
        }

        internal override void KillChildren(bool fireOnKill)
        {
        }

        private void Render(float p)
        {
            if (TargetGone)
                return;
            _apply(Evaluate(easeType, p));
        }
    }
}
