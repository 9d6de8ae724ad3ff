/*
 * Shows a localized tutorial text one page at a time. NewTutorial splits the localized string into
 * a queue of pages, turns on the click mask and arrows, blocks input through the handler and shows
 * the first page. Each mask click shows the next page. Once the last page is on screen, the mask,
 * arrows and block are turned off.
 */
using System.Collections.Generic;
using Game.Helpers;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.TutorialWindow
{
    public class TextContent : MonoBehaviour
    {
        private Text _text;
        private RectTransform _rectTransform;
        private LocalizationSystem _localizationSystem;
        private InputBlockedHandler _blockedHandler;

        /// <summary>
        /// Holds pages not yet shown; the page on screen has already been dequeued.
        /// </summary>
        private Queue<string> _queueText;

        [SerializeField] private Button _mask;
        [SerializeField] private RectTransform _arrows;

        [Inject]
        public void Construct(LocalizationSystem localizationSystem, InputBlockedHandler blockedHandler)
        {
            _localizationSystem = localizationSystem;
            _blockedHandler = blockedHandler;
            _text = GetComponent<Text>();
            _rectTransform = GetComponent<RectTransform>();

            _queueText = new Queue<string>();

            _mask.onClick.AddListener(TryNextText);
        }

        public void NewTutorial(string id)
        {
            _rectTransform.localScale = Vector3.one;
            _queueText.Clear();

            // Both "%n" and "%" mark a page break: "Hi%nTap here" becomes "Hi%Tap here" and then
            // the pages "Hi" and "Tap here". Split always yields at least one entry, so an empty
            // text still gives one empty page.
            _localizationSystem._(id).Replace("%n", "%").Split('%').ForEach(x =>
            {
                _queueText.Enqueue(x);
            });

            _mask.gameObject.SetActive(true);
            _arrows.gameObject.SetActive(true);
            _blockedHandler.EnableBlocked();
            TryNextText();
        }

        /// <summary>
        /// True while pages remain after the one on screen.
        /// </summary>
        public bool IsBlocked()
        {
            return _queueText.Count > 0;
        }

        public void TryNextText()
        {
            if (!IsBlocked()) return;

            _text.text = _queueText.Dequeue();

            // With a single page this runs on the first call, so the block is enabled and released
            // within NewTutorial.
            if (!IsBlocked())
            {
                _mask.gameObject.SetActive(false);
                _arrows.gameObject.SetActive(false);
                _blockedHandler.DisableBlocked();
            }
        }

        /// <summary>
        /// Mirrors horizontally; NewTutorial resets the scale to one.
        /// </summary>
        public void Flip()
        {
            _rectTransform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
    }
}
