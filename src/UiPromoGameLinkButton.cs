/*
 * Opens the configured url on click, doing nothing when it is empty, and SetupTexture shows a
 * sprite built from the whole given texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPromoGameLinkButton : MonoBehaviour
{
    public string url;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if (!string.IsNullOrEmpty(url))
        {
            Application.OpenURL(url);
        }
    }

    public void SetupTexture(Texture2D texture)
    {
        // The sprite spans the full texture with a bottom-left pivot.
        var sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        GetComponent<Image>().sprite = sprite;
    }
}
