// Stand-in for UnityEngine.TextAnchor (Unity engine): text and layout alignment values.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0,
        MiddleLeft = 3,
        MiddleCenter = 4
    }
}
