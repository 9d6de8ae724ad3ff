/*
 * Enables the inspector-assigned InControlManager component when Initialize is called.
 */
using UnityEngine;
using Zenject;
using Game.Systems.ControlSettings;
using Game.Managers.InputManager;
using InControl;

public class InControllManagerController : MonoBehaviour, IInitializable  {
	public InControlManager InControlManager;
 
	public void Initialize()
	{
		InControlManager.enabled = true;
	}
}
