// Stand-in for Spine.AnimationState and Spine.TrackEntry (Spine runtime): tracks, queued animations, timing and events.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// One animation playing (or queued) on a track. TrackTime counts from the start of the
    /// entry; Complete fires each time a loop ends (or once, at the end, when not looping).
    /// </summary>
    public class TrackEntry
    {
        internal TrackEntry next;
        internal float trackLast = -1f;
        internal float nextTrackLast = -1f;

        internal TrackEntry(AnimationState state, int trackIndex, Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
            AnimationStart = 0f;
            AnimationEnd = animation.Duration;
        }

        public Animation Animation { get; }
        public bool Loop { get; set; }

        /// <summary>
        /// For the current entry: seconds before TrackTime starts to advance. For a queued entry: the
        /// time (on the previous entry's TrackTime) at which this entry becomes current.
        /// </summary>
        public float Delay { get; set; }

        public float TrackTime { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnStart()
        {
            Start?.Invoke(this);
        }

        internal void OnEnd()
        {
            End?.Invoke(this);
        }

        internal void OnComplete()
        {
            Complete?.Invoke(this);
        }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.Name;
        }
    }

    /// <summary>
    /// Plays animations on numbered tracks. <see cref="Update"/> advances time; Start fires when
    /// an entry becomes current, End when it is replaced or cleared, Complete at the end of each
    /// loop. Entry listeners are called before the state's listeners.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        // Frame times add up in float; an entry this close to its end counts as there.
        private const float TimeEpsilon = 1e-5f;

        private readonly SkeletonData _data;
        private readonly List<TrackEntry> _tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            _data = data ?? new SkeletonData();
        }

        public float TimeScale { get; set; } = 1f;

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < _tracks.Count ? _tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var animation = _data.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            return SetAnimation(trackIndex, animation, loop);
        }

        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null)
                throw new ArgumentNullException(nameof(animation));
            var current = ExpandToIndex(trackIndex);
            if (current != null)
                DisposeQueue(current);
            var entry = new TrackEntry(this, trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues an animation after the last one on the track. A delay of 0 or less is counted from
        /// the end of the previous animation (its current loop, when looping).
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            var animation = _data.FindAnimation(animationName);
            if (animation == null)
                throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            var last = ExpandToIndex(trackIndex);
            var entry = new TrackEntry(this, trackIndex, animation, loop);
            if (last == null)
            {
                entry.Delay = delay > 0f ? delay : 0f;
                SetCurrent(trackIndex, entry);
                return entry;
            }

            while (last.next != null)
                last = last.next;
            last.next = entry;
            if (delay <= 0f)
            {
                float duration = last.AnimationEnd - last.AnimationStart;
                if (duration != 0f)
                {
                    if (last.Loop)
                        delay += duration * (1 + (int) (last.TrackTime / duration));
                    else
                        delay += Math.Max(duration, last.TrackTime);
                }
                else
                {
                    delay = last.TrackTime;
                }
            }

            entry.Delay = delay;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            var current = GetCurrent(trackIndex);
            if (current == null)
                return;
            DisposeQueue(current);
            _tracks[trackIndex] = null;
            FireEnd(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < _tracks.Count; i++)
                ClearTrack(i);
            _tracks.Clear();
        }

        /// <summary>Advances every track by <paramref name="delta"/> seconds (times the time scales).</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null)
                    continue;
                current.trackLast = current.nextTrackLast;
                float currentDelta = delta * current.TimeScale;
                if (current.Delay > 0f)
                {
                    current.Delay -= currentDelta;
                    if (current.Delay > 0f)
                        continue;
                    currentDelta = -current.Delay;
                    current.Delay = 0f;
                }

                var next = current.next;
                if (next != null)
                {
                    float nextTime = current.trackLast - next.Delay;
                    if (nextTime >= 0f)
                    {
                        next.Delay = 0f;
                        next.TrackTime += current.TimeScale == 0f ? 0f : (nextTime / current.TimeScale + delta) * next.TimeScale;
                        current.TrackTime += currentDelta;
                        current.next = null;
                        SetCurrent(i, next);
                        continue;
                    }
                }

                current.TrackTime += currentDelta;
            }

            for (int i = 0; i < _tracks.Count; i++)
            {
                var current = _tracks[i];
                if (current == null || current.Delay > 0f)
                    continue;
                float duration = current.AnimationEnd - current.AnimationStart;
                bool complete;
                if (current.Loop)
                    complete = duration <= 0f || (current.trackLast % duration > current.TrackTime % duration);
                else
                    complete = current.TrackTime >= duration - TimeEpsilon && current.trackLast < duration - TimeEpsilon;
                current.nextTrackLast = current.TrackTime;
                if (complete)
                {
                    current.OnComplete();
                    Complete?.Invoke(current);
                }
            }
        }

        private TrackEntry ExpandToIndex(int index)
        {
            if (index < 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            while (_tracks.Count <= index)
                _tracks.Add(null);
            return _tracks[index];
        }

        private void SetCurrent(int index, TrackEntry entry)
        {
            var from = ExpandToIndex(index);
            _tracks[index] = entry;
            if (from != null)
                FireEnd(from);
            entry.OnStart();
            Start?.Invoke(entry);
        }

        private void DisposeQueue(TrackEntry entry)
        {
            entry.next = null;
        }

        private void FireEnd(TrackEntry entry)
        {
            entry.OnEnd();
            End?.Invoke(entry);
        }
    }
}
