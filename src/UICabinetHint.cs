/*
 * Hint label that builds its text key from "ui.cabinet.item." plus an item key, and whose HideHint
 * fades its CanvasGroup to zero over 0.3 s. Construct only fetches an existing CanvasGroup, so one
 * must be on the object, and HideHint needs injection to have run.
 */
using DG.Tweening;
using Game.Systems.LocalizationSystem;
using static Game.UI.Cabinet.CabinetSignals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class UICabinetHint : MonoBehaviour
{
    private CanvasGroup _canvasGroup;
    private string _localizationKey;
    private LocalizationSystem _localizationSystem;
    private readonly string _localizationPrefix = "ui.cabinet.item.";
    public Text Text;

    [Inject]
    private void Construct(LocalizationSystem localizationSystem, SignalBus signalBus)
    {
        _localizationSystem = localizationSystem;
        _canvasGroup = GetComponent<CanvasGroup>();
    }

    private void Localize()
    {
        Text.text = _localizationSystem._(_localizationPrefix + _localizationKey);
    }

    public void HideHint()
    {
        _canvasGroup.DOFade(0, 0.3f);
    }
}
