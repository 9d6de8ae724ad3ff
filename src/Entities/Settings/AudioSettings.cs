/*
 * Serializable set of audio clips for interaction start, interaction, finish and one extra slot.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class AudioSettings
    {
        public AudioClip StartInteraction;
        public AudioClip Interaction;
        public AudioClip Finish;
        public AudioClip Special1;
    }
}
