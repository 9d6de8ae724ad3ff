using System;
using DG.Tweening;
using Game.Entities;
using Game.Managers.TaskManager;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ErrorSignal
{
    /// <summary>
    /// Red screen flash for resource shortages.
    /// </summary>
    public class UIErrorSignal : MonoBehaviour, IInitializable, IDisposable
    {
        private Image _image;

        [Inject]
        public void Construct()
        {
            _image = GetComponent<Image>();
        }

        public void Initialize()
        {
        }

        public void Dispose()
        {
        }

        private void OnNotEnoughResources(ITaskTarget target, ResourceStack[] stack)
        {
            // A flash already running is not restarted.
            if (DOTween.IsTweening(_image)) return;

            // Fades to red at alpha 0.2 and back to transparent, 0.4 s in total.
            DOTween.Sequence()
                .Append(_image.DOColor(new Color(1, 0, 0, 0.2f), 0.2f))
                .Append(_image.DOColor(new Color(1, 0, 0, 0), 0.2f));
        }
    }
}
