/*
 * Uploads build output to one S3 bucket, using credentials and a region fixed at construction.
 * Each call creates its own AmazonS3Client. The upload methods first delete the object at their
 * target key, then send files through TransferUtility with five concurrent requests and a
 * public-read ACL. UploadFile logs and swallows any exception. DeleteObject and UploadDirectory
 * let exceptions reach the caller.
 */
using System;

using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;

using UnityEngine;

namespace Game.BuildCloud {
	public class BundleS3Uploader {
		private readonly string _bucketName;
	 
		private readonly RegionEndpoint _regionEndpoint;
	 
		private readonly BasicAWSCredentials _credentials;
		
		public BundleS3Uploader(string accessKey, string secretKey, string bucketName, RegionEndpoint regionEndpoint = null) {
			_bucketName = bucketName;
			// With no region given, uploads go to EU Central 1.
			_regionEndpoint = regionEndpoint ?? RegionEndpoint.EUCentral1;
			_credentials = new BasicAWSCredentials(accessKey, secretKey);
		}
		
		public void DeleteObject(string key) {
			var client = new AmazonS3Client(_credentials, _regionEndpoint);
			client.DeleteObject(_bucketName, key);
		}
		
		public void UploadDirectory(string directoryPath, string version, string platform = null) {
			// Example: version "1.2" and platform "Android" give the prefix "1.2/Android/".
			string targetFile = string.IsNullOrEmpty(platform) ? version + "/" : version + "/" + platform  + "/";
			Debug.Log("Upload " + directoryPath + " into " + targetFile + " using " + _regionEndpoint.SystemName);
			var client = new AmazonS3Client(_credentials, _regionEndpoint);
			// S3 deletes only the object whose key is exactly this prefix. Files already stored
			// under it stay, and uploads with the same keys overwrite them.
			client.DeleteObject(_bucketName, targetFile);
			
			var config = new TransferUtilityConfig()
			{
				ConcurrentServiceRequests = 5
			};
			TransferUtility fileTransferUtility = new TransferUtility(client, config);
            
			TransferUtilityUploadDirectoryRequest request = new TransferUtilityUploadDirectoryRequest
			{
				BucketName = _bucketName,
				Directory = directoryPath,
				SearchOption = System.IO.SearchOption.AllDirectories,
				SearchPattern = "*.*",
				CannedACL = S3CannedACL.PublicRead,
				KeyPrefix = targetFile 
			};
 
			fileTransferUtility.UploadDirectory(request);
		}
  
		public void UploadFile(string fileName, string sourceDirectory, string targetDirectory, string platform = null) {
         
			try {
				
				// Examples: "bundles" with no platform gives "bundles/". Both empty gives "", so
				// the key is the bare file name. An empty directory with platform "iOS" gives
				// "/iOS/".
				string targetFile = string.IsNullOrEmpty(platform) ? targetDirectory + "/" : targetDirectory + "/" + platform + "/";
				if (string.IsNullOrEmpty(targetDirectory) && string.IsNullOrEmpty(platform))
				{
					targetFile = "";
				}
				var key = targetFile + fileName;
				Debug.Log("Upload " + fileName + " from " + sourceDirectory + " into " + targetFile + " using " + _regionEndpoint.SystemName + " with key " + key);
				var client = new AmazonS3Client(_credentials, _regionEndpoint);
				// Removes the existing object with this key before the upload.
				client.DeleteObject(_bucketName, key);
				var config = new TransferUtilityConfig()
				{
					ConcurrentServiceRequests = 5
				};
				TransferUtility fileTransferUtility = new TransferUtility(client, config);
				
				TransferUtilityUploadRequest request = new TransferUtilityUploadRequest
				{
					BucketName = _bucketName,
					FilePath = sourceDirectory + "/" + fileName,
					CannedACL = S3CannedACL.PublicRead,
					Key = key
				};
				

				fileTransferUtility.Upload(request);
			}
			catch (Exception e) {
				Debug.LogWarning("Can't upload file to S3 " + e.Message);
			}
		}
	}  
}
