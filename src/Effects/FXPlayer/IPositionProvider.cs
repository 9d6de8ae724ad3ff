/*
 * Returns a position through one interface, either fixed when the provider is built or read from a
 * Transform each time it is asked. Callers can then treat a static point and a moving object the
 * same way.
 */
using UnityEngine;

namespace Game.Effects.FXPlayer
{
    public class VectorPositionProvider : IPositionProvider
    {
        private readonly Vector3 _position;
        

        public VectorPositionProvider(Vector3 position)
        {
            _position = position;
        }
        public Vector3 GetPosition()
        {
            return _position;
        }
    }
    
    public class TransformPositionProvider : IPositionProvider
    {
        private readonly Transform _transform;
        

        public TransformPositionProvider(Transform transform)
        {
            _transform = transform;
        }
        public Vector3 GetPosition()
        {
            // The Transform is read on every call, so the result follows the object as it moves.
            return _transform.position;
        }
    }
}


namespace Game.Effects.FXPlayer {
    public interface IPositionProvider {
        Vector3 GetPosition();
    }
}
