/*
 * Sets a dialogue line's localized text and mirrors it toward the speaker: for ECharacter.Left
 * both the text and its backing image get an x scale of -1, and for any other speaker x stays at
 * 1.
 */
using Game.Systems.DialogueSystem;
using Game.Systems.LocalizationSystem;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.DialogueWindow
{
    public class DialogueText : MonoBehaviour
    {
        [SerializeField] private Text _text;
        [SerializeField] private Image _back;

        private LocalizationSystem _localizationSystem;
        [Inject]
        public void Construct(LocalizationSystem localizationSystem)
        {
            _localizationSystem = localizationSystem;
        }

        public void SetText(string id, ECharacter character)
        {
            _text.text = _localizationSystem._(id);

            var rotation = new Vector3(character == ECharacter.Left ? -1f : 1f, 1f, 1f);
            _text.transform.localScale = rotation;
            _back.transform.localScale = rotation;
        }
    }
}
