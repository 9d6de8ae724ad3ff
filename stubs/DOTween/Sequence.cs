// Stand-in for DG.Tweening.Sequence (DOTween): a timeline of tweens, intervals and callbacks.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Plays its children on its own timeline: Append places at the current end, Insert at an
    /// absolute time; callbacks fire when the timeline reaches them. Children are started (their
    /// start values read) when the timeline first reaches them.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
            public int Order;

            public float Length => Tween == null ? 0f : Tween.Duration * Tween.LoopsForLength;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _intervalEnd;
        private bool _sorted = true;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override float Duration
        {
            get
            {
                float d = _intervalEnd;
                foreach (var item in _items)
                {
                    float end = item.Start + item.Length;
                    if (end > d)
                        d = end;
                }

                return d;
            }
        }

        internal void AddTween(float at, Tween t)
        {
            // A null, self, killed or already nested tween is skipped silently here. DOTween logs
            // an error in these cases, and it also leaves the sequence unchanged.
            if (t == null || t == this || !t.active || t.parent != null)
                return;
            DOTween.RemoveRoot(t);
            t.parent = this;
            t.isPlaying = true;
            AddItem(new Item {Start = at + t.delay, Tween = t});
        }

        internal void AddCallback(float at, TweenCallback callback)
        {
            if (at > _intervalEnd)
                _intervalEnd = at;
            AddItem(new Item {Start = at, Callback = callback});
        }

        internal void AddInterval(float interval)
        {
            _intervalEnd = Duration + (interval > 0f ? interval : 0f);
        }

        private void AddItem(Item item)
        {
            item.Order = _items.Count;
            _items.Add(item);
            _sorted = false;
        }

        private void Sort()
        {
            if (_sorted)
                return;
            _items.Sort((a, b) => a.Start != b.Start ? a.Start.CompareTo(b.Start) : a.Order.CompareTo(b.Order));
            _sorted = true;
        }

        internal override void Startup()
        {
        }

        internal override void Advance(float from, float to, bool callbacks)
        {
            Sort();
            var items = _items.ToArray();
            foreach (var item in items)
            {
                if (!active)
                    return;
                if (to < item.Start - TimeEpsilon)
                    continue;
                if (item.Tween == null)
                {
                    if (item.Fired)
                        continue;
                    item.Fired = true;
                    if (callbacks)
                        DOTween.Fire(item.Callback);
                    continue;
                }

                var child = item.Tween;
                if (!child.active || child.isComplete)
                    continue;
                float local = Math.Max(0f, to - item.Start);
                float length = item.Length;
                if (local > length)
                    local = length;
                child.Goto(local, callbacks);
            }
        }

        internal override void Rewind()
        {
            Sort();
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                var item = _items[i];
                item.Fired = false;
                var child = item.Tween;
                if (child == null || !child.startupDone)
                    continue;
                child.Rewind();
                child.ResetTimeline();
            }
        }

        internal override void KillChildren(bool fireOnKill)
        {
            foreach (var item in _items)
            {
                var child = item.Tween;
                if (child == null || !child.active)
                    continue;
                child.active = false;
                child.isPlaying = false;
                child.KillChildren(fireOnKill);
                if (fireOnKill)
                    DOTween.Fire(child.onKill);
            }
        }
    }
}
