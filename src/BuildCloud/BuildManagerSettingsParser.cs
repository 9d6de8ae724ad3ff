/*
 * Rebuilds BuildManagerSettings from a Unity asset text file under the project's Assets folder.
 * Indented lines that are not Unity "m_" fields are trimmed, each setting is found by substring
 * and its value is taken after ": ". When the file does not exist, the defaults are returned.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game.BuildCloud {
	public static class BuildManagerSettingsParser
	{
		public static BuildManagerSettings Parse(string fileName)
		{
			var path = Application.dataPath + "/" + fileName;
			var buildSettings = new BuildManagerSettings();
			if (File.Exists(path))
			{
				var lines = File.ReadAllLines(path);
				// Example: "  NameBuild: f2p" becomes "NameBuild: f2p". Every double space is
				// removed, including any inside a value.
				var data =  lines.Where(x => x.StartsWith("  ")).Where(x => !x.Contains("m_")).Select(x => x.Replace("  ", "")).ToList();
				// A missing key makes Find return null, and a line without ": " has no index 1.
				// Either one throws, so the file must contain every key read here.
				buildSettings.NameBuild = data.Find(x => x.Contains("NameBuild")).Split(new []{": "}, StringSplitOptions.None)[1];
      
				buildSettings.LengthPack = Int32.Parse(data.Find(x => x.Contains("LengthPack")).Split(new []{": "}, StringSplitOptions.None)[1]);
				// Unity writes bools as 0 or 1, so any nonzero integer counts as true.
				buildSettings.RebuildingLevelPack = Int32.Parse(data.Find(x => x.Contains("RebuildingLevelPack")).Split(new []{": "}, StringSplitOptions.None)[1]) != 0;
				buildSettings.RebuildingLPInCloud = Int32.Parse(data.Find(x => x.Contains("RebuildingLPInCloud")).Split(new []{": "}, StringSplitOptions.None)[1]) != 0;
				buildSettings.IncludeAllLevelPack = Int32.Parse(data.Find(x => x.Contains("_includeAllLevelPack")).Split(new []{": "}, StringSplitOptions.None)[1]) != 0;
				// The integer is cast to the enum by position, e.g. 1 gives IOS.
				buildSettings.TargetPlatform = (BuildManagerSettings.Platform)Int32.Parse(data.Find(x => x.Contains("TargetPlatform")).Split(new []{": "}, StringSplitOptions.None)[1]);
				buildSettings.S3AccessKey = data.Find(x => x.Contains("S3AccessKey")).Split(new []{": "}, StringSplitOptions.None)[1];
				buildSettings.S3SecretKey = data.Find(x => x.Contains("S3SecretKey")).Split(new []{": "}, StringSplitOptions.None)[1];
				buildSettings.S3BucketName = data.Find(x => x.Contains("S3BucketName")).Split(new []{": "}, StringSplitOptions.None)[1];
				buildSettings.S3Region = data.Find(x => x.Contains("S3Region")).Split(new []{": "}, StringSplitOptions.None)[1];
				// Webpify and AndroidAab are not read, so they keep their field defaults.
				buildSettings.UploadToS3 = Int32.Parse(data.Find(x => x.Contains("UploadToS3")).Split(new []{": "}, StringSplitOptions.None)[1]) != 0;
			}
			
			return buildSettings;
		}
		
	}
}
