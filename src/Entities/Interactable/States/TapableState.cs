using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Entities.Settings;
using Game.Managers.AudioManager;
using UnityEngine;

namespace Game.Entities.Interactable.States
{
    /// <summary>
    /// State for (regular) interactables made to be interacted with by touching. See <see cref="ITapable"/>.
    /// </summary>
    public class TapableState : BaseState
    {
        public override void Enter()
        {
        }

        /// <summary>
        /// Marks the interactable as attached
        /// </summary>
        public void Attach()
        {
            PathSettings.Attached = true;
        }

        /// <summary>
        /// Marks the interactable as detached
        /// </summary>
        public void Detach()
        {
            PathSettings.Attached = false;
        }

        /// <summary>
        /// Plays the interaction sound
        /// </summary>
        public override void Jump()
        {
            _audioManager.Play(
                AudioSettings.Interaction,
                AudioManager.EPlayMode.Single,
                -1,
                mixer: AudioManager.EMixer.Sound);
        }

        /// <summary>
        /// Plays the finish sound; unlike Jump, it is not given a position of its own.
        /// </summary>
        public override void OnInteractionFinished(int multiplier = 1)
        {
            _audioManager.Play(AudioSettings.Finish, AudioManager.EPlayMode.Single, -1, mixer: AudioManager.EMixer.Sound);
        }
    }
}
