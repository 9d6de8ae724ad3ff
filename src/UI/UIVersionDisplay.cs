/*
 * Shows the application version as "v" plus Application.version. The object stays active only in
 * QA builds, unless ShowOnlyInQA is cleared.
 */
using static Game.Managers.VersionManager.VersionManagerInstaller;
using TMPro;
using UnityEngine;
using Zenject;

namespace Game.UI
{
    public class UIVersionDisplay : MonoBehaviour
    {
        private GameVersion _version;

        public bool ShowOnlyInQA = true;

        [Inject]
        public void Construct(GameVersion version)
        {
            this._version = version;
            // Init runs at injection time, so the text and visibility are set once and do not
            // follow later changes to ShowOnlyInQA.
            this.Init();
        }

        private void Init()
        {
            TextMeshProUGUI text = this.GetComponentInChildren<TextMeshProUGUI>();

            if (text != null)
            {
                text.text = "v" + Application.version;
            }

            this.gameObject.SetActive(this._version.VersionType == GameVersionType.QA || !this.ShowOnlyInQA);
        }
    }
}
