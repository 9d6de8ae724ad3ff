/*
 * Shows the main menu either straight in its "Loop" animation state or after an "anim" intro. On
 * the intro path the menu canvas is hidden and non-interactive at injection. Update waits for the
 * Loop state, then fades the canvas in over one second, enables it, and sets
 * GameManager.FirstMenuLaunch.
 */
using Game.Managers.GameManager;
using UnityEngine;
using Zenject;
using DG.Tweening;

public class MainMenuAnimation : MonoBehaviour
{
    public CanvasGroup _MenuCanvasGroup;
    private GameManager _gameManager;
    /// <summary>
    /// Guards Update so the fade and flag set happen once.
    /// </summary>
    private bool _isLoopAnimStarted = false;

    public Animator MenuAnimator;
    
    [Inject]
    private void Construct(GameManager gameManager)
    {
        _gameManager = gameManager;

        // When the flag is already true the intro is skipped; Update still runs its one-time fade
        // once Loop is reached.
        if (gameManager.FirstMenuLaunch)
        {
            MenuAnimator.Play("Loop");
        }
        else
        {
            _MenuCanvasGroup.alpha = 0.0f;
            _MenuCanvasGroup.interactable = false;
            MenuAnimator.Play("anim");
        }
    }
    
    void Update()
    {
        if (_isLoopAnimStarted == false)
        {
            if (MenuAnimator.GetCurrentAnimatorStateInfo(0).IsName("Loop"))
            {
                _isLoopAnimStarted = true;
                _gameManager.FirstMenuLaunch = true;
                _MenuCanvasGroup.DOFade(1.0f, 1f);
                _MenuCanvasGroup.interactable = true;
            }
        }
    }
}
