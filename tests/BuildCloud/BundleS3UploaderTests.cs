/*
 * Starts a moto S3 server as a child process in the constructor, points the SDK at it through a
 * process-wide environment variable, and stops the server in Dispose. xUnit creates a new instance
 * for each test, so every test gets its own server, port and temporary folder. The test runs the
 * uploader and then reads the results back with its own AmazonS3Client: the object keys, one
 * object's body and one object's ACL.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Game.BuildCloud;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildCloud
{
    /// <summary>
    /// Runs the uploader on the real AWS SDK against moto's S3 server on 127.0.0.1, with the
    /// bucket, region and keys of a parsed settings asset. The uploader builds its client from
    /// credentials and region only, so the endpoint comes from the AWS_ENDPOINT_URL_S3 variable
    /// that the SDK reads; a bucket name without dots is addressed by path on an IP endpoint.
    /// </summary>
    public sealed class BundleS3UploaderTests : IDisposable
    {
        private readonly Process _moto;
        private readonly string _endpoint;
        /// <summary>
        /// A unique folder for each instance; Dispose deletes it with everything inside.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "bundles-" + Guid.NewGuid().ToString("N"));

        public BundleS3UploaderTests()
        {
            // Listening on port 0 makes the OS choose a free port. The listener is stopped at once
            // so that moto can bind the same port number.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            _endpoint = "http://127.0.0.1:" + port;
            _moto = Process.Start(new ProcessStartInfo("python3", "-m moto.server -H 127.0.0.1 -p " + port)
                { RedirectStandardOutput = true, RedirectStandardError = true });
            // The empty handlers and the Begin...ReadLine calls keep reading the redirected
            // streams, so the server cannot block on a full output pipe.
            _moto.OutputDataReceived += (s, e) => { };
            _moto.ErrorDataReceived += (s, e) => { };
            _moto.BeginOutputReadLine();
            _moto.BeginErrorReadLine();
            using (var http = new HttpClient())
            {
                // Polls every 200 ms until the server answers with a success status. The exception
                // filter stops catching once i reaches 100 (about 20 seconds) or moto has exited,
                // so a failed start throws from the constructor instead of waiting forever.
                for (var i = 0; ; i++)
                {
                    try
                    {
                        http.GetAsync(_endpoint).Result.EnsureSuccessStatusCode();
                        break;
                    }
                    catch (Exception) when (i < 100 && !_moto.HasExited)
                    {
                        Thread.Sleep(200);
                    }
                }
            }

            // Set only after the server answers. The variable applies to the whole process, so it
            // reaches every SDK client created after this point, including the test's own client.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", _endpoint);
        }

        public void Dispose()
        {
            // Cleared first so that no later client in the process picks up an endpoint that is
            // about to stop.
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_S3", null);
            _moto.Kill();
            _moto.WaitForExit();
            _moto.Dispose();
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task UploadsBundlesAndFilesPubliclyAndDeletesByKey()
        {
            var settings = BuildManagerSettingsParserTests.ParseText(BuildManagerSettingsParserTests.Asset);
            var region = RegionEndpoint.GetBySystemName(settings.S3Region);
            var bucket = settings.S3BucketName;
            var s3 = new AmazonS3Client(settings.S3AccessKey, settings.S3SecretKey, region);
            // The test creates the bucket itself, in the asset's region (us-west-2), before the
            // uploader runs.
            await s3.PutBucketAsync(new PutBucketRequest { BucketName = bucket, BucketRegionName = settings.S3Region });
            Directory.CreateDirectory(Path.Combine(_dir, "bundles", "sub"));
            File.WriteAllText(Path.Combine(_dir, "bundles", "a.bundle"), "a");
            File.WriteAllText(Path.Combine(_dir, "bundles", "sub", "b.bundle"), "b");
            File.WriteAllText(Path.Combine(_dir, "version.json"), "{}");
            string warning = null;
            // Keeps only the warning the uploader logs for a file it cannot upload; no other log
            // messages are recorded.
            Application.LogCallback log = (message, stack, type) =>
            {
                if (message.StartsWith("Can't upload file to S3")) warning = message;
            };
            Application.logMessageReceived += log;

            var uploader = new BundleS3Uploader(settings.S3AccessKey, settings.S3SecretKey, bucket, region);
            // The assertions below expect key = version + "/" + platform + "/" + path inside the
            // folder, with sub-folders kept: sub/b.bundle becomes 1.2/Android/sub/b.bundle.
            uploader.UploadDirectory(Path.Combine(_dir, "bundles"), "1.2", "Android");
            // A single file is stored under the version only, so version.json becomes
            // 1.2/version.json.
            uploader.UploadFile("version.json", _dir, "1.2");
            uploader.DeleteObject("1.2/Android/a.bundle");
            // A missing file must log the warning instead of throwing, because the test goes on
            // afterwards.
            uploader.UploadFile("missing.json", _dir, "1.2");
            // Removed before the assertions so the handler does not outlive this test.
            Application.logMessageReceived -= log;

            // Sorted before comparing: the deleted a.bundle must be gone, and the other two keys
            // must remain.
            var keys = (await s3.ListObjectsV2Async(new ListObjectsV2Request { BucketName = bucket })).S3Objects.Select(o => o.Key);
            Assert.Equal(new[] { "1.2/Android/sub/b.bundle", "1.2/version.json" }, keys.OrderBy(k => k));
            using (var body = new StreamReader((await s3.GetObjectAsync(bucket, "1.2/Android/sub/b.bundle")).ResponseStream))
            {
                Assert.Equal("b", body.ReadToEnd());
            }

            var grants = (await s3.GetObjectAclAsync(new GetObjectAclRequest { BucketName = bucket, Key = "1.2/version.json" })).Grants;
            // A READ grant to the AllUsers group is how S3 records a public-read object.
            Assert.Contains(grants, g => g.Grantee.URI == "http://acs.amazonaws.com/groups/global/AllUsers" && g.Permission == S3Permission.READ);
            Assert.NotNull(warning);
        }
    }
}
