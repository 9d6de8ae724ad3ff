using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Canvas of the effect showcase: the PEButtonScript buttons step through the effects, one shown
/// at a time, and name their action in the tooltip while the pointer is over them.
/// </summary>
public class UICanvasManager : MonoBehaviour {
    public static UICanvasManager GlobalAccess;

    public bool MouseOverButton = false;
    public Text ToolTipText;
    public GameObject[] Effects;

    private int currentEffect = 0;

    void Awake () {
        GlobalAccess = this;
    }

    void Start () {
        ShowCurrentEffect ();
        ClearToolTip ();
    }

    void OnDestroy () {
        if (GlobalAccess == this) {
            GlobalAccess = null;
        }
    }

    public void UpdateToolTip (ButtonTypes buttonType) {
        if (ToolTipText == null) {
            return;
        }
        switch (buttonType) {
            case ButtonTypes.Previous:
                ToolTipText.text = "Previous Effect";
                break;
            case ButtonTypes.Next:
                ToolTipText.text = "Next Effect";
                break;
            default:
                ToolTipText.text = "";
                break;
        }
    }

    public void ClearToolTip () {
        if (ToolTipText != null) {
            ToolTipText.text = "";
        }
    }

    /// <summary>
    /// Previous and Next wrap around the list; NotDefined changes nothing.
    /// </summary>
    public void UIButtonClick (ButtonTypes buttonType) {
        if (Effects == null || Effects.Length == 0) {
            return;
        }
        switch (buttonType) {
            case ButtonTypes.Previous:
                currentEffect = (currentEffect - 1 + Effects.Length) % Effects.Length;
                break;
            case ButtonTypes.Next:
                currentEffect = (currentEffect + 1) % Effects.Length;
                break;
            default:
                return;
        }
        ShowCurrentEffect ();
    }

    private void ShowCurrentEffect () {
        if (Effects == null) {
            return;
        }
        for (int i = 0; i < Effects.Length; i++) {
            if (Effects[i] != null) {
                Effects[i].SetActive (i == currentEffect);
            }
        }
    }
}
