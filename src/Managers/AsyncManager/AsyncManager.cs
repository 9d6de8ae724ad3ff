/*
 * Component that gives plain classes access to Unity's Destroy for game objects.
 */
using UnityEngine;

namespace Game.Managers.AsyncManager
{
	public class AsyncManager : MonoBehaviour
	{
		public void DestroyObject(GameObject obj)
		{
			Destroy(obj);
		}
	}
}
