/*
 * Shows the life count from LifesChangedSignal messages, switching to an infinity icon when the
 * count equals int.MaxValue.
 */
#region NAMESPACES

using Game.Managers.LifesManager.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

#endregion

namespace Game.UI.CounterLife
{
  public class UICounterLife : MonoBehaviour
  {
    #region EXPORTED VARS

    [SerializeField] private Text _countLifeText;
    [SerializeField] private GameObject _infinityIcon;

    private SignalBus _signalBus;

    #endregion


    /// <summary>
    /// The standard monobehavior construct
    /// </summary>
    [Inject]
    public void Conctruct(SignalBus signalBus)
    {
      _signalBus = signalBus;

      if (_infinityIcon)
        _infinityIcon.SetActive(false);

      // Subscribes before firing the callback signal, so any LifesChangedSignal sent in reply is
      // already received.
      _signalBus?.Subscribe<LifesChangedSignal>(ChangedLifes);
      _signalBus?.Fire(new LifesCallbackSignal());
    }

    public void ChangedLifes(LifesChangedSignal signal)
    {
      // int.MaxValue is shown as unlimited, with the number hidden and the icon shown; both
      // branches allow the icon to be unassigned.
      if (signal.Count < int.MaxValue)
      {
        if (_infinityIcon)
          _infinityIcon.SetActive(false);

        _countLifeText.text = signal.Count.ToString();
      }
      else
      {
        if (_infinityIcon)
          _infinityIcon.SetActive(true);

        _countLifeText.text = "";
      }
    }

    private void OnDestroy()
    {
      _signalBus?.Unsubscribe<LifesChangedSignal>(ChangedLifes);
    }
  }
}
