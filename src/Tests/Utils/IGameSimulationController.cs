/*
 * Test helper given a scene's Zenject container. Tick is a coroutine step and IsSimulationFinished
 * reports the end of the run.
 */
using System.Collections;
using Zenject;

namespace Game.Tests.Utils
{
    public interface IGameSimulationController
    {
        void InjectSceneContext(DiContainer sceneContainer);
        bool IsSimulationFinished();
        IEnumerator Tick();
    }
}
