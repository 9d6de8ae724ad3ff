/*
 * Serializable pairing of a display name with a file name for a save storage.
 */
using System;

namespace Game.Managers.SaveManager
{
	[Serializable]
	public class SaveStorageReference
	{
		public string DisplayName;
		public string FileName;
	}
}
