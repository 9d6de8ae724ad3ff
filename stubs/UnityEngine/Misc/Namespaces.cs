// Stand-in for the UnityEngine namespaces the game only names in `using` lines (Unity engine): Assertions, Serialization, Scripting and Rendering, each with one real type of its own.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public class PreserveAttribute : Attribute
    {
    }
}

namespace UnityEngine.Rendering
{
    // Sorts a group of renderers together; nothing reads its settings, so none are kept.
    public sealed class SortingGroup : Behaviour
    {
    }
}
