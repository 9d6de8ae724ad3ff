// Stand-in for UnityEngine.Caching, Gizmos, AndroidJavaObject and AndroidJavaClass (Unity engine): cache always ready, gizmos not drawn, Java bridge absent off Android.
using System;

namespace UnityEngine
{
    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    // Editor drawing helpers; nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    // There is no Java VM here: creating one fails as it does in Unity outside Android.
    public class AndroidJavaObject : IDisposable
    {
        protected AndroidJavaObject() { }

        public T Call<T>(string methodName, params object[] args) { throw new Exception("AndroidJavaObject is only available on Android"); }
        public T GetStatic<T>(string fieldName) { throw new Exception("AndroidJavaObject is only available on Android"); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new Exception("AndroidJavaClass is only available on Android (class '" + className + "')");
        }
    }
}
