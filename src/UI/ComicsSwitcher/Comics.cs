/*
 * Wraps one comic panel: an Animator and optional AudioSource that an outside caller starts, polls
 * and stops together, plus the localization key and fade flags that caller reads. Construct
 * rescales the animation to the audio and hides the panel, so Play must be called before anything
 * is shown.
 */
#region NAMESPACES

using UnityEngine;
using Zenject;

#endregion

namespace Game.UI.ComicsSwitcher
{
  public class Comics : MonoBehaviour
  {
    [SerializeField] private Animator _animator;
    [SerializeField] private AudioSource _audio;
    [SerializeField] private string _text;
    [SerializeField] private bool _isNeedFadeIn;
    [SerializeField] private bool _isNeedFadeOut;

    [Inject]
    public void Construct()
    {
      if (_audio != null && _audio.clip != null)
      {
        float audioLength = _audio.clip.length;
        float animationLength = _animator.GetCurrentAnimatorStateInfo(0).length;
        // Stretches layer 0's current state to the clip length: a 4 s animation with an 8 s clip
        // gives speed 0.5, so both end together.
        _animator.speed = animationLength / audioLength;
      }

      _animator.gameObject.SetActive(false);
      gameObject.SetActive(false);
    }

    public string GetComicsText()
    {
      return _text;
    }

    public bool IsNeedFadeIn()
    {
      return _isNeedFadeIn;
    }

    public bool IsNeedFadeOut()
    {
      return _isNeedFadeOut;
    }

    public bool IsPlaying()
    {
      // Reports the panel finished as soon as either the audio stops or layer 0 passes 95% of its
      // normalized time.
      return _audio.isPlaying && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.95f;
    }

    public void Play()
    {
      gameObject.SetActive(true);
      _animator.gameObject.SetActive(true);
      _audio.Play();
    }

    public void Stop()
    {
      _audio.Stop();
      gameObject.SetActive(false);
      _animator.gameObject.SetActive(false);
    }
  }
}
