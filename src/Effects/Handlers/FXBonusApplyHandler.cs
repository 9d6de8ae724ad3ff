/*
 * Plays the bonus-apply effect prefab through FXPlayer at the position a settings provider
 * reports.
 */
using Game.Effects.FXPlayer;
using Game.Entities.Interactable.Interfaces;
using UnityEngine;

namespace Game.Effects.Handlers
{
    public class FXBonusApplyHandler
    {
        private readonly GameObject _fxBonusApply;
        private readonly FXPlayer.FXPlayer _fxPlayer;
        
        public FXBonusApplyHandler(GameObject fxBonusApply, FXPlayer.FXPlayer fxPlayer)
        {
            _fxBonusApply = fxBonusApply;
            _fxPlayer = fxPlayer;
        }

        public void FXBonusApply(IFXSettingsProvider provider)
        {
            // The position is read once here and wrapped as a fixed vector; 2f is passed as the
            // last argument to Play.
            _fxPlayer.Play(_fxBonusApply, new VectorPositionProvider(provider.GetFXPosition()), 2f);
        }
    }
}
