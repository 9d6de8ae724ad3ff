// Stand-in for Sirenix.OdinInspector (Odin Inspector): editor-only attributes, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Only Error exists, so it is 0 here; Odin's Error follows None, Info and Warning.
    /// </summary>
    public enum InfoMessageType
    {
        Error
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ValidateInputAttribute : Attribute
    {
        /// <summary>
        /// Arguments are dropped here, unlike Odin, which stores them.
        /// </summary>
        public ValidateInputAttribute(string condition, string message = null, InfoMessageType messageType = InfoMessageType.Error)
        {
        }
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
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class MultiLinePropertyAttribute : Attribute
    {
        public MultiLinePropertyAttribute(int lines = 5)
        {
        }
    }
}
