// Stand-in for UnityEngine.Resources (Unity engine): loads `Assets/Resources/<path>.json` through the JSON asset loader.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return AssetStore.Load("Resources/" + path);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = AssetStore.Adapt(Load(path), systemTypeInstance);
            // No art was committed: art types without a file are blank placeholders named after the path.
            if (asset == null && AssetStore.IsArtType(systemTypeInstance))
            {
                asset = AssetStore.Blank(systemTypeInstance, path.Substring(path.LastIndexOf('/') + 1));
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        // Loaded now, reported done at the start of the next frame.
        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return Schedule(new ResourceRequest(Load(path, typeof(T))));
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Schedule();
            return op;
        }

        private static ResourceRequest Schedule(ResourceRequest request)
        {
            request.Schedule();
            return request;
        }
    }
}
