/*
 * Serializable bonus state: Stop (0) or Start (1).
 */
using Game.Managers.BonusManager.Signals;
using UnityEngine;
using Zenject;

namespace Game.Managers.BonusManager.Interfaces {
    [System.Serializable]
    public enum BonusState {
        Stop,
        Start
    }
}
