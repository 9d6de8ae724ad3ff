/*
 * Serializable audio clips for a worker moving and winning.
 */
using System;
using UnityEngine;

namespace Game.Entities.Settings
{
    [Serializable]
    public class WorkerAudioSettings
    {
        public AudioClip Moving;
        public AudioClip Win;
    }
}
