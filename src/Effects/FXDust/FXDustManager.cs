/*
 * Attaches one pooled dust effect to a game object and releases it on request; the dictionary
 * links each object to its effect so Show and Hide must be called in pairs.
 */
namespace Game.Effects.FXDust
{
    using System.Collections.Generic;
    using UnityEngine;

    public class FXDustManager
    {
        private readonly FXDust.Pool _dustPool;
        private readonly Dictionary<GameObject, FXDust> _fxDusts;

        public FXDustManager(FXDust.Pool dustPool)
        {
            this._dustPool = dustPool;
            this._fxDusts = new Dictionary<GameObject, FXDust>();
        }

        public void Show(GameObject go)
        {
            // The dust appears at the object's position moved 10 units along +Z.
            var dust = this._dustPool.Spawn(go.transform.position + Vector3.forward * 10);
            // Dictionary.Add throws if this object already has dust showing, so Show must not be
            // called twice before Hide.
            this._fxDusts.Add(go, dust);
        }

        public void Hide(GameObject go)
        {
            // The indexer throws KeyNotFoundException if Show was never called for this object.
            this._dustPool.Despawn(this._fxDusts[go]);
            this._fxDusts.Remove(go);
        }
    }
}
