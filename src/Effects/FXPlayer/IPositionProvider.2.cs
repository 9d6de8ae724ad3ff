using UnityEngine;

namespace Game.Effects.FXPlayer {
    /// <summary>
    /// Supplies a world position for effect playback.
    /// </summary>
    public interface IPositionProvider {
        Vector3 GetPosition();
    }
}
