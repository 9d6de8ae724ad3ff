// Stand-in for SimpleDiskUtils.DiskUtils (disk space plugin): free megabytes of a local drive via System.IO.DriveInfo.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleDiskUtils
{
    public static class DiskUtils
    {
        static DiskUtils()
        {
            EngineLoop.Resetting += () => StandInAvailableSpaceOverride = null;
        }

        /// <summary>
        /// Stand-in only: when set, CheckAvailableSpace answers this many megabytes instead of
        /// asking the disk. Cleared on EngineLoop.Resetting.
        /// </summary>
        public static int? StandInAvailableSpaceOverride { get; set; }

        /// <summary>
        /// Free megabytes on the drive that holds the given folder, or, when that folder does not
        /// exist here (the game passes "C:/", which means nothing on Linux), on the drive that holds
        /// Application.persistentDataPath.
        /// </summary>
        public static int CheckAvailableSpace(string drivePath)
        {
            if (StandInAvailableSpaceOverride.HasValue)
            {
                return StandInAvailableSpaceOverride.Value;
            }

            var path = !string.IsNullOrEmpty(drivePath) && Directory.Exists(drivePath)
                ? drivePath
                : Application.persistentDataPath;
            var drive = DriveHolding(Path.GetFullPath(path));
            return (int) Math.Min(int.MaxValue, drive.AvailableFreeSpace / (1024L * 1024L));
        }

        /// <summary>The mounted drive whose root is the longest prefix of the path.</summary>
        private static DriveInfo DriveHolding(string fullPath)
        {
            var comparison = Path.DirectorySeparatorChar == '\\'
                ? StringComparison.OrdinalIgnoreCase
                : StringComparison.Ordinal;
            var drive = DriveInfo.GetDrives()
                .Where(d => d.IsReady && IsUnder(fullPath, d.RootDirectory.FullName, comparison))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .FirstOrDefault();
            if (drive == null)
            {
                throw new IOException("No drive holds " + fullPath);
            }

            return drive;
        }

        private static bool IsUnder(string path, string root, StringComparison comparison)
        {
            if (!path.StartsWith(root, comparison))
            {
                return false;
            }

            return path.Length == root.Length || root.EndsWith(Path.DirectorySeparatorChar.ToString()) ||
                   path[root.Length] == Path.DirectorySeparatorChar;
        }
    }
}
