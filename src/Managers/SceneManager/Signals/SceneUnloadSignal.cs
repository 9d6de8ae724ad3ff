/*
 * Empty marker signal fired when a scene switch reaches its unload step.
 */
using UnityEngine;

namespace Game.Managers.SceneManager.Signals
{
	public class SceneUnloadSignal
	{

	}
}
