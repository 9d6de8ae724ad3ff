/*
 * Serializable row shapes for hints, each a Header string plus a ResourceStack array; one variant
 * adds a Slash string and another adds a second array, ResourcesNotEnough.
 */
using System;
using Game.Entities;
using Game.Entities.Enums;

namespace Game.UI.Hint
{
	[Serializable]
	public class UIRowDefinition
	{
		public string Header;
		public ResourceStack[] Resources;
	}
    [Serializable]
    public class UIRowDefinitionSlash
    {
        public string Header;
        public ResourceStack[] Resources;
        public string Slash;
    }
    [Serializable]
    public class UIRowDefinitionNegative
    {
        public string Header;
        public ResourceStack[] Resources;
    }
    [Serializable]
    public class UIRowDefinitionMixed
    {
        public string Header;
        public ResourceStack[] Resources;
        public ResourceStack[] ResourcesNotEnough;
    }
}
