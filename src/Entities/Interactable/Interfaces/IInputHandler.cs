/*
 * Starts a bonus with an Action callback, and stops it.
 */
using System;

namespace Game.Entities.Interactable.Interfaces {
    public interface IInputHandler {
         void StartBonus(Action callback);

         void StopBonus();

    }
}
