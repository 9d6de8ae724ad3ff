// Stand-in for DG.Tweening.DOTween (DOTween): creation, per-frame update and control of tweens by target.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Keeps the live root tweens and advances them every frame from a hidden MonoBehaviour on a
    /// DontDestroyOnLoad GameObject created on first use. Everything is dropped on
    /// <c>EngineLoop.Resetting</c>.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> Roots = new List<Tween>();
        private static DOTweenComponent _component;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Register(s);
            return s;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0f;
            return Register(new Tweener(null, duration,
                () => start = getter(),
                p => setter(start + (endValue - start) * p)));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Register(new Tweener(null, duration, null,
                p => setter(startValue + (endValue - startValue) * p)));
        }

        public static int Complete(object targetOrId, bool withCallbacks = false)
        {
            int count = 0;
            foreach (var t in Matching(targetOrId))
            {
                if (Safely(t, () => t.CompleteInternal(withCallbacks)))
                    count++;
            }

            return count;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (var t in Matching(targetOrId))
            {
                if (!t.active)
                    continue;
                if (complete)
                    Safely(t, () => t.CompleteInternal(false));
                if (t.active)
                    t.KillInternal(true);
                count++;
            }

            return count;
        }

        /// <summary>Puts each matching tween back to its start values and pauses it there.</summary>
        public static int Rewind(object targetOrId)
        {
            // This stub has no includeDelay parameter, unlike DOTween's Rewind.
            var matching = Matching(targetOrId);
            foreach (var t in matching)
            {
                if (t.startupDone)
                    Safely(t, () =>
                    {
                        t.Rewind();
                        return true;
                    });
                t.ResetTimeline();
                t.isPlaying = false;
            }

            return matching.Count;
        }

        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            foreach (var t in Matching(targetOrId))
            {
                if (!alsoCheckIfIsPlaying || t.isPlaying)
                    return true;
            }

            return false;
        }

        private static List<Tween> Matching(object targetOrId)
        {
            var result = new List<Tween>();
            if (targetOrId == null)
                return result;
            foreach (var t in Roots)
            {
                // Only the tween itself or its target is compared, by reference. DOTween also
                // finds tweens by the id set with SetId, which this stub never checks.
                if (t.active && (ReferenceEquals(t, targetOrId) || ReferenceEquals(t.target, targetOrId)))
                    result.Add(t);
            }

            return result;
        }

        internal static T Register<T>(T tween) where T : Tween
        {
            EnsureComponent();
            Roots.Add(tween);
            return tween;
        }

        internal static void RemoveRoot(Tween tween)
        {
            Roots.Remove(tween);
        }

        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
                return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            if (Roots.Count == 0)
                return;
            foreach (var t in Roots.ToArray())
            {
                if (!t.active || t.parent != null)
                    continue;
                if (t.target is UnityEngine.Object o && !o)
                {
                    // The target was destroyed: the tween goes away without callbacks.
                    t.KillInternal(false);
                    continue;
                }

                Safely(t, () =>
                {
                    t.RootUpdate(t.unscaled ? unscaledDeltaTime : deltaTime);
                    return true;
                });
            }
        }

        /// <summary>
        /// Runs a step of a tween; if its getter or setter throws (e.g. a destroyed object inside a
        /// DOTween.To lambda), the tween is killed quietly with a warning, as DOTween's safe mode does.
        /// </summary>
        internal static bool Safely(Tween t, Func<bool> step)
        {
            try
            {
                return step();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween was killed because its target failed: " + e.Message);
                t.KillInternal(false);
                return false;
            }
        }

        private static void EnsureComponent()
        {
            if (_component)
                return;
            EngineLoop.Resetting -= OnEngineResetting;
            EngineLoop.Resetting += OnEngineResetting;
            var go = new GameObject("[DOTween]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            _component = go.AddComponent<DOTweenComponent>();
        }

        private static void OnEngineResetting()
        {
            foreach (var t in Roots.ToArray())
            {
                t.active = false;
                t.isPlaying = false;
                t.KillChildren(false);
            }

            Roots.Clear();
            _component = null;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Hidden per-frame driver of all tweens.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}

namespace DG.Tweening.Plugins
{
}

namespace DG.Tweening.Plugins.Core.PathCore
{
}
