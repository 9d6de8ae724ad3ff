// Stand-in for DG.Tweening.ShortcutExtensions and the UI/audio/sprite modules (DOTween): DO* tweens on Unity objects.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D
    }

    public enum RotateMode
    {
        Fast,
        WorldAxisAdd
    }

    /// <summary>
    /// Shortcut tweens. The target of each is its receiver, so DOTween.Complete/Kill/IsTweening and
    /// DOComplete/DOKill find it by that object.
    /// </summary>
    public static class ShortcutExtensions
    {
        // ---- control by target ----

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target, withCallbacks);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static int DORewind(this Component target)
        {
            return DOTween.Rewind(target);
        }

        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.position,
                p => target.position = Snap(Vector3.LerpUnclamped(start, endValue, p), snapping));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.position.y, p =>
            {
                var v = target.position;
                v.y = start + (endValue - start) * p;
                if (snapping)
                    v.y = Mathf.Round(v.y);
                target.position = v;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localScale,
                p => target.localScale = Vector3.LerpUnclamped(start, endValue, p));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = Vector3.zero;
            var delta = Vector3.zero;
            return Make(target, duration, () =>
            {
                start = target.eulerAngles;
                delta = RotationDelta(start, endValue, mode);
            }, p => target.eulerAngles = start + delta * p);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var start = Vector3.zero;
            var delta = Vector3.zero;
            return Make(target, duration, () =>
            {
                start = target.localEulerAngles;
                delta = RotationDelta(start, endValue, mode);
            }, p => target.localEulerAngles = start + delta * p);
        }

        /// <summary>
        /// Moves along the current position followed by <paramref name="path"/>'s waypoints at constant
        /// speed; CatmullRom is a smooth curve through the same points.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Polyline line = null;
            // pathMode and gizmoColor are never read here. DOTween uses pathMode to orient the
            // target when it looks ahead, and gizmoColor to draw the path in the editor.
            return Make(target, duration, () => line = new Polyline(target.position, path, pathType, resolution),
                p => target.position = line.At(p));
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            Polyline line = null;
            return Make(target, duration, () => line = new Polyline(target.localPosition, path, pathType, resolution),
                p => target.localPosition = line.At(p));
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localScale,
                p => target.localScale = start + punch * Punch(p, vibrato, elasticity));
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f,
            bool snapping = false)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localPosition,
                p => target.localPosition = Snap(start + punch * Punch(p, vibrato, elasticity), snapping));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localEulerAngles,
                p => target.localEulerAngles = start + punch * Punch(p, vibrato, elasticity));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var start = Vector3.zero;
            // randomness is never read by this or the other two shakes, so every call follows the
            // same fixed sine paths. DOTween uses it to vary the direction of each shake at
            // random.
            return Make(target, duration, () => start = target.localPosition,
                p => target.localPosition = Snap(start + Shake(p, duration, strength, vibrato, fadeOut), snapping));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localEulerAngles,
                p => target.localEulerAngles = start + Shake(p, duration, strength, vibrato, fadeOut));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.localScale,
                p => target.localScale = start + Shake(p, duration, strength, vibrato, fadeOut));
        }

        /// <summary>Moves to <paramref name="endValue"/> while hopping <paramref name="numJumps"/> times.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration,
            bool snapping = false)
        {
            if (numJumps < 1)
                numJumps = 1;
            var start = Vector3.zero;
            var hop = new Tweener(target, duration, () => start = target.position, p =>
            {
                float f = p * numJumps;
                f -= Mathf.Floor(f);
                if (p >= 1f)
                    f = 0f;
                var v = Vector3.LerpUnclamped(start, endValue, p);
                v.y += jumpPower * 4f * f * (1f - f);
                target.position = Snap(v, snapping);
            });
            hop.easeType = Ease.Linear;
            var s = DOTween.Sequence();
            s.target = target;
            s.AddTween(0f, hop);
            return s;
        }

        // ---- RectTransform ----

        public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var start = Vector3.zero;
            return Make(target, duration, () => start = target.anchoredPosition3D,
                p => target.anchoredPosition3D = Snap(Vector3.LerpUnclamped(start, endValue, p), snapping));
        }

        // ---- fades and colours ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.alpha,
                p => target.alpha = start + (endValue - start) * p);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.color.a, p =>
            {
                var c = target.color;
                c.a = start + (endValue - start) * p;
                target.color = c;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            var start = Color.white;
            return Make(target, duration, () => start = target.color,
                p => target.color = new Color(start.r + (endValue.r - start.r) * p, start.g + (endValue.g - start.g) * p,
                    start.b + (endValue.b - start.b) * p, start.a + (endValue.a - start.a) * p));
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.color.a, p =>
            {
                var c = target.color;
                c.a = start + (endValue - start) * p;
                target.color = c;
            });
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0f)
                endValue = 0f;
            else if (endValue > 1f)
                endValue = 1f;
            float start = 0f;
            return Make(target, duration, () => start = target.volume,
                p => target.volume = start + (endValue - start) * p);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            float start = 0f;
            return Make(target, duration, () => start = target.GetFloat(property),
                p => target.SetFloat(property, start + (endValue - start) * p));
        }

        // ---- helpers ----

        private static Tweener Make(object target, float duration, System.Action startup, System.Action<float> apply)
        {
            return DOTween.Register(new Tweener(target, duration, startup, apply));
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        private static Vector3 RotationDelta(Vector3 start, Vector3 end, RotateMode mode)
        {
            if (mode == RotateMode.WorldAxisAdd)
                return end;
            return new Vector3(Mathf.DeltaAngle(start.x, end.x), Mathf.DeltaAngle(start.y, end.y), Mathf.DeltaAngle(start.z, end.z));
        }

        /// <summary>Damped oscillation that starts towards the punch and ends at 0.</summary>
        private static float Punch(float p, int vibrato, float elasticity)
        {
            if (p >= 1f)
                return 0f;
            float s = Mathf.Sin(p * Mathf.PI * Mathf.Max(1, vibrato));
            if (s < 0f)
                s *= elasticity;
            return s * (1f - p);
        }

        /// <summary>Deterministic shake: per-axis sine waves with different phases, ending at 0.</summary>
        private static Vector3 Shake(float p, float duration, Vector3 strength, int vibrato, bool fadeOut)
        {
            if (p >= 1f)
                return Vector3.zero;
            float cycles = Mathf.Max(1f, vibrato * duration);
            float a = p * cycles * 2f * Mathf.PI;
            float fade = fadeOut ? 1f - p : 1f;
            return new Vector3(strength.x * Mathf.Sin(a), strength.y * Mathf.Sin(a + Mathf.PI * 0.5f),
                strength.z * Mathf.Sin(a + Mathf.PI * 0.25f)) * fade;
        }

        /// <summary>Points of a path sampled into straight pieces, looked up by travelled length.</summary>
        private sealed class Polyline
        {
            private readonly List<Vector3> _points = new List<Vector3>();
            private readonly List<float> _lengths = new List<float>();
            private readonly float _total;

            public Polyline(Vector3 start, Vector3[] path, PathType type, int resolution)
            {
                var way = new List<Vector3> {start};
                if (path != null)
                    way.AddRange(path);
                if (type == PathType.CatmullRom && way.Count > 2)
                {
                    int steps = Mathf.Max(1, resolution);
                    _points.Add(way[0]);
                    for (int i = 0; i < way.Count - 1; i++)
                    {
                        var p0 = way[i > 0 ? i - 1 : i];
                        var p1 = way[i];
                        var p2 = way[i + 1];
                        var p3 = way[i + 2 < way.Count ? i + 2 : i + 1];
                        for (int k = 1; k <= steps; k++)
                            _points.Add(CatmullRom(p0, p1, p2, p3, (float) k / steps));
                    }
                }
                else
                {
                    _points.AddRange(way);
                }

                _lengths.Add(0f);
                for (int i = 1; i < _points.Count; i++)
                {
                    _total += Vector3.Distance(_points[i - 1], _points[i]);
                    _lengths.Add(_total);
                }
            }

            public Vector3 At(float p)
            {
                if (p >= 1f || _total <= 0f)
                    return p <= 0f ? _points[0] : _points[_points.Count - 1];
                if (p <= 0f)
                    return _points[0];
                float d = p * _total;
                for (int i = 1; i < _points.Count; i++)
                {
                    if (_lengths[i] >= d)
                    {
                        float seg = _lengths[i] - _lengths[i - 1];
                        float f = seg > 0f ? (d - _lengths[i - 1]) / seg : 1f;
                        return Vector3.LerpUnclamped(_points[i - 1], _points[i], f);
                    }
                }

                return _points[_points.Count - 1];
            }

            private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
            {
                float t2 = t * t;
                float t3 = t2 * t;
                return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 +
                               (3f * p1 - p0 - 3f * p2 + p3) * t3);
            }
        }
    }
}
