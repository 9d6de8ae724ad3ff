// Stand-in for UnityEngine.Experimental.UIElements.Image (Unity engine): the type only, nothing uses it.
namespace UnityEngine.Experimental.UIElements
{
    public class Image
    {
    }
}
