/*
 * Editor-created asset holding the list of dialogues that DialogueSystem searches by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Systems.DialogueSystem
{
	[CreateAssetMenu(fileName = "DialogueAsset", menuName = "Assets/DialogueAsset")]
	public class DialogueAsset: ScriptableObject
	{
		public List<Dialogue> Dialogues;
	}
}
