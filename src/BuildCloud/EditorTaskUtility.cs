/*
 * StartBackgroundTask takes an enumerator and an optional end callback. Its body is empty, so
 * calling it has no effect.
 */
using System;
using System.Collections;

namespace Game.BuildCloud {
	public static class EditorTaskUtility
	{
		public static void StartBackgroundTask(IEnumerator update, Action end = null) {
           
		}
	}
}
