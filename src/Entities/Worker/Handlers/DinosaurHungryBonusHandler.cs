/*
 * Declares an empty class with no fields, methods or behaviour.
 */
using UnityEngine;
using Zenject;

namespace Game.Entities.Worker.Handlers
{
    public class DinosaurHungryBonusHandler
    {
        
    }
}
