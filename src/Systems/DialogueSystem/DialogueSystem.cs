/*
 * Looks up dialogues by id in the bound asset.
 */
using System.Collections.Generic;

namespace Game.Systems.DialogueSystem
{
	public class DialogueSystem
	{
		private readonly DialogueAsset _asset;

		public DialogueSystem(DialogueAsset asset)
		{
			_asset = asset;
		}

		public Dialogue GetDialogue(string id)
		{
			// Linear search in which the first dialogue with an equal id wins. A missing id throws
			// KeyNotFoundException instead of returning null.
			var dialogue = _asset.Dialogues.Find(x => x.Id == id);
			if (dialogue == null)
				throw new KeyNotFoundException("No found dialogue "+id);
			return dialogue;
		}

		
	}
}
