/*
 * Serializable per-node data: the LocalKit string, the left and right character strings, the
 * background string and an ECharacter value.
 */
using System;

namespace Game.Systems.DialogueSystem
{
	[Serializable]
	public class DialogueNode
	{
		public string LocalKit;
		public string LeftCharacter;
		public string RightCharacter;
		public string Background;
		public ECharacter Character;
	}
}
