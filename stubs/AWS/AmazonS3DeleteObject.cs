// Stand-in for the synchronous AmazonS3Client.DeleteObject(bucketName, key) of AWSSDK.S3, which its .NET (Core) build keeps non-public.
using System.Threading;

namespace Amazon.S3
{
    public static class AmazonS3DeleteObjectExtensions
    {
        /// <summary>Deletes the object with the given key and waits for the answer.</summary>
        public static void DeleteObject(this IAmazonS3 client, string bucketName, string key)
        {
            client.DeleteObjectAsync(bucketName, key, CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
