/*
 * Shows how many trades the parent trader has left. Construct shows the first sprite renderer,
 * writes the count and mirrors the canvas if the trader is flipped. Each InteractionFinishedSignal
 * rewrites the count. At zero, the second sprite replaces the first and the canvas is hidden.
 */
using Game.Entities.Interactable.Signals;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = UnityEngine.Random;
using Game.Helpers;

namespace Game.Entities.Interactable.Components
{
    public class TradeCounter : MonoBehaviour
    {
        private TraderStateController _parentStateController;
        private Text _textCounter;
        private SignalBus _signalBus;
        private Canvas _canvas;
        private SpriteRenderer[] _renderers;

        [Inject]
        public void Construct(SignalBus signalBus, TraderStateController parentStateController, Text textCounter, Canvas canvas, SpriteRenderer[] renderers)
        {
            _signalBus = signalBus;
            _parentStateController = parentStateController;
            _textCounter = textCounter;
            _canvas = canvas;

            _signalBus?.Subscribe<InteractionFinishedSignal>(OnInteractionFinished);

            _renderers = renderers;

            _renderers.ForEach(x => x.enabled = false);
            // Needs at least two renderers in child order: index 0 is the active look and index 1
            // is the exhausted one.
            _renderers[0].enabled = true;

            UpdateCount();

            // Mathf.Sign returns 1 for zero, so only a negative X scale counts as flipped.
            // Example: a parent scale X of -1 turns the canvas X scale from 1 to -1, cancelling
            // the mirror inherited from the trader.
            float flip = Mathf.Sign(_parentStateController.GetTransform().localScale.x);
            if (flip < 0)
            {
                _canvas.transform.localScale = new Vector3(_canvas.transform.localScale.x * flip, _canvas.transform.localScale.y, _canvas.transform.localScale.z);
            }
        }

        private void OnInteractionFinished(InteractionFinishedSignal signal)
        {
            UpdateCount();
        }

        private void UpdateCount()
        {
            if (_parentStateController.CountTrading == 0)
            {
                _renderers.ForEach(x => x.enabled = false);
                _renderers[1].enabled = true;

                _canvas.enabled = false;

                return;
            }

            _textCounter.text = _parentStateController.CountTrading.ToString();
        }
    }
}
