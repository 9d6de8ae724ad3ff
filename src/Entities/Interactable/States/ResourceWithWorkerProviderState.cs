/*
 * Keeps all of ResourceProviderState's behavior and only gives it a distinct state type.
 */
using Game.Entities.Enums;
using Game.Entities.Interactable.Interfaces;
using Game.Managers.BonusManager.Interfaces;
using Game.Managers.WorkerManager;
using UnityEngine;


namespace Game.Entities.Interactable.States
{
	public class ResourceWithWorkerProviderState : ResourceProviderState
	{
	}
}
