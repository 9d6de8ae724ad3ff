// Stand-in for the PlayMaker editor attributes (HutongGames.PlayMaker.TooltipAttribute, UIHintAttribute...): markers only.
using System;

namespace HutongGames.PlayMaker
{
    public enum UIHint
    {
        Variable
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TooltipAttribute : Attribute
    {
        /// <summary>
        /// The text is dropped in this stub, while PlayMaker's attribute keeps it for the editor to
        /// show.
        /// </summary>
        public TooltipAttribute(string text)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class UIHintAttribute : Attribute
    {
        public UIHintAttribute(UIHint hint)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ArrayEditorAttribute : Attribute
    {
        public ArrayEditorAttribute(Type objectType, string elementName = "", int fixedSize = 0, int minSize = 0, int maxSize = 65536)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ObjectTypeAttribute : Attribute
    {
        public ObjectTypeAttribute(Type objectType)
        {
        }
    }
}
