/*
 * Flashes the attached image red whenever task creation fails for lack of resources. The container
 * calls Initialize to subscribe and Dispose to unsubscribe. Construct takes the Image from the
 * same game object, so the component needs one.
 */
using System;
using DG.Tweening;
using Game.Managers.TaskManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.ErrorSignal
{
    public class UIErrorSignal : MonoBehaviour, IInitializable, IDisposable
    {
        private Image _image;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _image = GetComponent<Image>();
            _signalBus = signalBus;
        }

        public void Initialize()
        {
            _signalBus.Subscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnNotEnoughResources);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<TaskCreationFailedNotEnoughResourcesSignal>(OnNotEnoughResources);
        }

        private void OnNotEnoughResources(TaskCreationFailedNotEnoughResourcesSignal signal)
        {
            // A flash that is still running is left to finish, so repeated failures don't stack
            // sequences.
            if (DOTween.IsTweening(_image)) return;

            // Fades to red at alpha 0.2 in 0.2 s, then back to fully transparent in 0.2 s, 0.4 s
            // in all.
            DOTween.Sequence()
                .Append(_image.DOColor(new Color(1, 0, 0, 0.2f), 0.2f))
                .Append(_image.DOColor(new Color(1, 0, 0, 0), 0.2f));
        }
    }
}
