/*
 * Forwards pointer events to the global UICanvasManager instance. Entering marks the mouse as over
 * a button and shows the tooltip for this ButtonType, leaving clears both, and OnButtonClicked
 * passes the type along as a click.
 */
using Game.Managers.AudioManager.Handlers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PEButtonScript : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler  {
    Button myButton;
    public ButtonTypes ButtonType;

    void Start () {
        myButton = gameObject.GetComponent<Button> ();
    }
    public void OnPointerEnter (PointerEventData eventData) {
        UICanvasManager.GlobalAccess.MouseOverButton = true;
        UICanvasManager.GlobalAccess.UpdateToolTip (ButtonType);
    }
    public void OnPointerExit (PointerEventData eventData) {
        UICanvasManager.GlobalAccess.MouseOverButton = false;
        UICanvasManager.GlobalAccess.ClearToolTip ();
    }
    public void OnButtonClicked () {
        UICanvasManager.GlobalAccess.UIButtonClick (ButtonType);
    }
}
