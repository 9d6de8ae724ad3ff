/*
 * Fades a CanvasGroup toward a target alpha over several frames. SetAlpha stores the target and
 * moves the group's transform to the last sibling position. Each Tick steps the group's alpha
 * toward that target by deltaTime times the fade speed, until IsFadeCompleted reports a match.
 * Whenever alpha is not about zero, the group is interactable and blocks raycasts.
 */
using System;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Managers.FadeManager
{
    public class FadeManager : ITickable, IInitializable
    {
        private readonly int _fadeSpeed;
        private readonly CanvasGroup _group;

        private float _currentAlpha;
        public FadeManager(int fadeSpeed, CanvasGroup group)
        {
            _fadeSpeed = fadeSpeed;
            _group = group;
            
            // The group starts fully transparent and lets clicks through. The target also starts
            // at 0, so no fade runs until SetAlpha is called.
            SetInternalAlpha(0);
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
            if (!IsFadeCompleted())
                SetInternalAlpha(Mathf.MoveTowards(_group.alpha, _currentAlpha, Time.deltaTime * _fadeSpeed));
        }

        private void SetInternalAlpha(float alpha)
        {
            _group.alpha = alpha;

            if (Mathf.Approximately(alpha, 0f))
            {
                _group.interactable = false;
                _group.blocksRaycasts = false;
            }
            else
            {
                _group.interactable = true;
                _group.blocksRaycasts = true;
            }
        }

        public void SetAlpha(float alpha)
        {
            // As the last sibling, the fader draws above its siblings under the same parent.
            _group.transform.SetAsLastSibling();
            _currentAlpha = alpha;
        }

        public bool IsFadeCompleted()
        {
            return Mathf.Approximately(_currentAlpha, _group.alpha);
        }
    }
}
