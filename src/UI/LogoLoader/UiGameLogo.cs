/*
 * On Awake, if a ribbon image is assigned and the main logo file exists, loads the main logo and a
 * ribbon for the system language, falling back to the English ribbon.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.LogoLoader
{
    public class UiGameLogo : MonoBehaviour
    {
        public Image LogoRibbonImage;
        public Image MainLogoImage;

        public void Awake()
        {
            // The enum name is lowercased, e.g. "english", to match the folder used for the
            // default path.
            var lang = Application.systemLanguage.ToString().ToLower();

            if (LogoRibbonImage != null)
            {
                const string sRibbon_MainLogo = "ce";

                const string PATH_MainLogo = "Logo/logo.png";
                string PATH_LogoRibbon = "Logo//" + lang + "/logo_" + sRibbon_MainLogo + ".png";
                string PATH_LogoRibbonDefault = "Logo//english/logo_" + sRibbon_MainLogo + ".png";

                if (BetterStreamingAssets.FileExists(PATH_MainLogo))
                {
                    MainLogoImage.sprite = LogoLoader.GetSprite(PATH_MainLogo);
                    // GetSprite returns null for a missing file, so the English ribbon is used
                    // when no localized one exists.
                    LogoRibbonImage.sprite = LogoLoader.GetSprite(PATH_LogoRibbon) ?? LogoLoader.GetSprite(PATH_LogoRibbonDefault);
                }
            }
        }
    }
}
