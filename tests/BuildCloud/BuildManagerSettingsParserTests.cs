/*
 * Tests for BuildManagerSettingsParser. One test writes a settings asset in Unity's YAML form to a
 * temporary file, parses it and checks every field it reads back. The other test checks the
 * defaults returned for a file that does not exist and the exceptions thrown for a missing key and
 * for a non-numeric value. ParseText and Asset are internal so that BundleS3UploaderTests can take
 * its bucket, region and keys from the same parsed asset.
 */
using System;
using System.IO;
using Game.BuildCloud;
using UnityEngine;
using Xunit;

namespace Game.Tests.BuildCloud
{
    public class BuildManagerSettingsParserTests
    {
        /// <summary>
        /// The test expects TargetPlatform 1 to read as Platform.IOS, 0 and 1 flags to read as
        /// bools, and UploadToS3: 2 to read as true. The missing-key case removes the text "
        /// LengthPack: 25\n", so it depends on this verbatim literal having \n line endings.
        /// </summary>
        internal const string Asset = @"%YAML 1.1
%TAG !u! tag:unity3d.com,2011:
--- !u!114 &11400000
MonoBehaviour:
  m_ObjectHideFlags: 0
  m_Enabled: 1
  m_Name: BuildManagerSettings
  m_EditorClassIdentifier: 
  TargetPlatform: 1
  NameBuild: premium
  LengthPack: 25
  _includeAllLevelPack: 0
  RebuildingLevelPack: 1
  RebuildingLPInCloud: 0
  UploadToS3: 2
  Webpify: 1
  AndroidAab: 1
  S3AccessKey: TEST_ACCESS_KEY
  S3SecretKey: test/secret+key
  S3BucketName: test-bundles
  S3Region: us-west-2
";

        // Parse takes a name under Application.dataPath; the file goes to the temp folder instead.
        internal static BuildManagerSettings ParseText(string text)
        {
            // A new Guid in the name keeps tests running in parallel from sharing a file. The
            // finally block deletes the file even when Parse throws, which the exception cases
            // rely on.
            var path = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N") + ".asset");
            File.WriteAllText(path, text);
            try
            {
                // The relative path may climb out of dataPath with ".." segments to reach the temp
                // folder.
                return BuildManagerSettingsParser.Parse(Path.GetRelativePath(Application.dataPath, path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadsTheSettingsAssetText()
        {
            var settings = ParseText(Asset);

            Assert.Equal(BuildManagerSettings.Platform.IOS, settings.TargetPlatform);
            Assert.Equal("premium", settings.NameBuild);
            Assert.Equal(25, settings.LengthPack);
            Assert.False(settings.IncludeAllLevelPack);
            Assert.True(settings.RebuildingLevelPack);
            Assert.False(settings.RebuildingLPInCloud);
            Assert.True(settings.UploadToS3);
            Assert.Equal(new[] { "TEST_ACCESS_KEY", "test/secret+key", "test-bundles", "us-west-2" },
                new[] { settings.S3AccessKey, settings.S3SecretKey, settings.S3BucketName, settings.S3Region });
        }

        [Fact]
        public void BadInputGivesDefaultsOrThrowsAsTheParserDoes()
        {
            // No file is read here, so every field keeps its default, for example NameBuild "f2p"
            // and S3Region "eu-central-1".
            var absent = BuildManagerSettingsParser.Parse("no-such-settings-" + Guid.NewGuid().ToString("N") + ".asset");
            Assert.Equal("f2p", absent.NameBuild);
            Assert.Equal("com.example.bundles", absent.S3BucketName);
            Assert.Equal("eu-central-1", absent.S3Region);

            // These assertions check the parser's current behaviour: a missing LengthPack line
            // gives a NullReferenceException, and a non-numeric value gives a FormatException.
            Assert.Throws<NullReferenceException>(() => ParseText(Asset.Replace("  LengthPack: 25\n", "")));
            Assert.Throws<FormatException>(() => ParseText(Asset.Replace("LengthPack: 25", "LengthPack: many")));
        }
    }
}
