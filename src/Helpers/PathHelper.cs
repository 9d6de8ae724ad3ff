/*
 * Joins the StreamingAssets folder and the given relative path with a slash.
 */
using UnityEngine;

namespace Game.Helpers
{
    public static class PathHelper
    {
        public static string GetPath(string path)
        {
            return Application.streamingAssetsPath + '/' + path;
        }
    }
}
