/*
 * Stores the options for a build as a Unity asset: target platform, build name, pack length,
 * level-pack rebuild and inclusion flags, image and bundle format switches, and the S3 account,
 * bucket and region for uploads. The static Instance field gives every caller one shared
 * reference.
 */
using Amazon;
using UnityEngine;

namespace Game.BuildCloud {
	public class BuildManagerSettings : ScriptableObject    {
 		private const string PackManagerAssetPath = "Assets/Installers/ProjectInstallers/PackManagerInstaller.asset";
		private const string VersionManagerAssetPath = "Assets/Installers/ProjectInstallers/VersionManagerInstaller.asset";
        private const string AnalyticsAssetPath = "Assets/Installers/ProjectInstallers/AnalyticsInstaller.asset";
        private const string DevModeManagerAssetPath = "Assets/Installers/ProjectInstallers/DevModeManagerInstaller.asset";
        
		/// <summary>
		/// Static, so all callers see one value; nothing in this class assigns it.
		/// </summary>
		public static BuildManagerSettings Instance;
		
		public Platform TargetPlatform = Platform.Android;
		public string NameBuild = "f2p";
		public int LengthPack = 30;
		/// <summary>
		/// Wraps a hidden serialized field, so the YAML key is "_includeAllLevelPack" and not the
		/// property name.
		/// </summary>
		public bool IncludeAllLevelPack {
			get {
        		return this._includeAllLevelPack;
			}
			set {
         		this._includeAllLevelPack = value;
			}
		}
		[SerializeField, HideInInspector]
		private bool _includeAllLevelPack = true;
		public bool RebuildingLevelPack = true;
		public bool RebuildingLPInCloud = true;
		public bool UploadToS3 = false;
		public bool Webpify = false;
		public bool AndroidAab = false;
		public string S3AccessKey = "YOUR_S3_ACCESS_KEY";
		public string S3SecretKey = "YOUR_S3_SECRET_KEY";
		public string S3BucketName = "com.example.bundles";
		/// <summary>
		/// Stored as the region's system-name string, not as a RegionEndpoint.
		/// </summary>
		public string S3Region = RegionEndpoint.EUCentral1.SystemName;
		/// <summary>
		/// Serialized as an integer index, so reordering members changes what saved assets and the
		/// parser map to.
		/// </summary>
		public enum Platform
		{
			Android,
			IOS,
			Editor,
            Windows,
            OSX,
		}
	}
}
