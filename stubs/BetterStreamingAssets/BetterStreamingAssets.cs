// Stand-in for BetterStreamingAssets (streaming-assets file reader): reads real files under Application.streamingAssetsPath.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Paths are relative to Application.streamingAssetsPath ("splash/a.png", a leading '/' is
/// ignored). The root is taken from Application.streamingAssetsPath at each call, so Initialize
/// has nothing to prepare and the other calls work before it too.
/// </summary>
public static class BetterStreamingAssets
{
    private static string Root
    {
        get { return Application.streamingAssetsPath; }
    }

    public static void Initialize()
    {
    }

    public static bool FileExists(string path)
    {
        return File.Exists(FullPath(path));
    }

    public static byte[] ReadAllBytes(string path)
    {
        return File.ReadAllBytes(FullPath(path));
    }

    public static string[] ReadAllLines(string path)
    {
        return File.ReadAllLines(FullPath(path));
    }

    public static Stream OpenRead(string path)
    {
        return File.OpenRead(FullPath(path));
    }

    /// <summary>
    /// Files under the folder that match the pattern, as paths relative to the streaming assets
    /// root with '/' separators, sorted. A missing folder gives no files.
    /// </summary>
    public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        var root = Path.GetFullPath(Root);
        var directory = FullPath(path ?? string.Empty);
        if (!Directory.Exists(directory))
        {
            return new string[0];
        }

        return Directory.GetFiles(directory, searchPattern ?? "*", searchOption)
            .Select(file => Path.GetRelativePath(root, file).Replace('\\', '/'))
            .OrderBy(file => file, StringComparer.Ordinal)
            .ToArray();
    }

    /// <summary>Loads the file as an asset bundle, as AssetBundle.LoadFromFileAsync does.</summary>
    public static AssetBundleCreateRequest LoadAssetBundleAsync(string path)
    {
        return AssetBundle.LoadFromFileAsync(FullPath(path));
    }

    private static string FullPath(string path)
    {
        if (path == null)
        {
            throw new ArgumentNullException(nameof(path));
        }

        return Path.Combine(Root, path.Replace('\\', '/').TrimStart('/'));
    }
}
