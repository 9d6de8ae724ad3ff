/*
 * Serializable dialogue entry: the id used for lookup and its nodes in array order.
 */
using System;

namespace Game.Systems.DialogueSystem
{
	[Serializable]
	public class Dialogue
	{
		public string Id;
		public DialogueNode[] Nodes;
		
	}
}
