/*
 * Button contract with Return and Complete, plus a Subscrube hook whose callback receives an
 * IButton.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

namespace Game.Entities.Interactable.Interfaces {
    public interface IButton {

        void Return();
        void Complete();

        void Subscrube(Action<IButton> action);
    }
}
