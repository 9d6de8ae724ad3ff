/*
 * Sets animation parameters for an AI character: state, 2D direction, interaction, speed
 * multiplier and move type as floats, and whether animation ignores pause. GetState reads back the
 * current state.
 */
using Game.Systems.AISystem.Enums;
using UnityEngine;

namespace Game.Systems.AISystem.Interfaces
{
    public interface IAIAnimationController
    {
        void SetInteractAnimation(float interactAnimation);
        void SetDirection(Vector2 direction);
        void SetState(EAIAnimationState animationState);
        void SetSpeedMultiplier(float i);
        void SetMoveType(float moveType);
        void SetIgnorePause(bool flag);
        EAIAnimationState GetState();
    }
}
