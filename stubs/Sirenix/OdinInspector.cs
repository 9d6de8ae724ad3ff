// Stand-in for Sirenix.OdinInspector (Odin Inspector): editor-only attributes, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        Error
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ValidateInputAttribute : Attribute
    {
        public ValidateInputAttribute(string condition, string message = null, InfoMessageType messageType = InfoMessageType.Error)
        {
            Condition = condition;
            Message = message;
            MessageType = messageType;
        }

        public string Condition { get; }
        public string Message { get; }
        public InfoMessageType MessageType { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class AssetsOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SceneObjectsOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DisableInPrefabAssetsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class WrapAttribute : Attribute
    {
        public WrapAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition)
        {
            Condition = condition;
        }

        public string Condition { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class MultiLinePropertyAttribute : Attribute
    {
        public MultiLinePropertyAttribute(int lines = 5)
        {
            Lines = lines;
        }

        public int Lines { get; }
    }
}
