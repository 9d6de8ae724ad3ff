/*
 * A single entry in the profile list. Profile.Factory creates it with a display name, which
 * becomes both its label and its lookup key. A click passes the entry to ProfileWindow, which
 * decides the highlight and calls Select or Unselect.
 */
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.UI.Windows.ProfileWindow
{
    public class Profile : MonoBehaviour
    {
        [SerializeField] private Button _selectedProfileClick;
        [SerializeField] private Text _text;
        [SerializeField] private Image _select;
        [SerializeField] private Image _unselect;
        /// <summary>
        /// Holds the display name; ProfileWindow matches entries to storages and to the highlighted
        /// profile by this value.
        /// </summary>
        [HideInInspector] public string PrefabName;
        private ProfileWindow _profileWindow;

        [Inject]
        public void Construct(SignalBus signalBus, string prefabName, ProfileWindow profileWindow, DiContainer container)
        {
            _selectedProfileClick.onClick.AddListener(OnClickSelectedProfile);
            _text.text = prefabName;
            _profileWindow = profileWindow;
            PrefabName = prefabName;
        }

        public void Select()
        {
            _select.enabled = true;
            _select.color = new Color(1f, 1f, 1f);
        }

        public void Unselect()
        {
            // An unselected entry stays visible but is tinted grey; Select enables it and restores
            // white.
            _select.color = new Color(0.3f, 0.3f, 0.3f);
        }

        public class Factory : PlaceholderFactory<string, Profile> { }
        
        private void OnClickSelectedProfile()
        {
            _profileWindow.OnSelectedProfile(this);
        }
    }
}
