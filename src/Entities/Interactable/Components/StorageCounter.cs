/*
 * Shows one stone sprite per unit the parent storage holds. UpdateCount runs at construction and
 * again on every InteractionFinishedSignal and StateChangedSignal.
 */
using Game.Entities.Interactable.Signals;
using UnityEngine;
using Zenject;

namespace Game.Entities.Interactable.Components
{
    public class StorageCounter : MonoBehaviour
    {
        private StorageStateController _parentStateController;
        private SpriteRenderer[] _stones;
        private SignalBus _signalBus;

        [Inject]
        public void Construct(SignalBus signalBus, StorageStateController parentStateController, SpriteRenderer[] stones)
        {
            _signalBus = signalBus;
            _parentStateController = parentStateController;
            _stones = stones;

            _signalBus?.Subscribe<InteractionFinishedSignal>(OnInteractionFinished);
            _signalBus?.Subscribe<StateChangedSignal>(OnInteractionFinished);

            UpdateCount();

            // Mathf.Sign gives −1 only for a negative x scale, so this object's x scale is negated
            // only when the controller's transform is mirrored.
            var scaleX = Mathf.Sign(_parentStateController.GetTransform().localScale.x);
            if (scaleX < 0)
            {
                transform.localScale = new Vector3(transform.localScale.x * scaleX, transform.localScale.y,
                    transform.localScale.z);
            }
        }

        private void OnInteractionFinished()
        {
            UpdateCount();
        }

        /// <summary>
        /// Enables the first Count stones and disables the rest. With Count 2 and four stones,
        /// stones 0 and 1 show and stones 2 and 3 hide; a Count above the array length shows all of
        /// them.
        /// </summary>
        private void UpdateCount()
        {
            for (var i = 0; i < _stones.Length; i++)
            {
                _stones[i].enabled = i < _parentStateController.Count;
            }
        }

        private void OnDestroy()
        {
            _signalBus?.Unsubscribe<InteractionFinishedSignal>(OnInteractionFinished);
            _signalBus?.Unsubscribe<StateChangedSignal>(OnInteractionFinished);
        }
    }
}
