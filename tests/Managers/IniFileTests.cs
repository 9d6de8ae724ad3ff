/*
 * Checks the ini reading that goal definitions and configuration files rely on: IniFile loads a
 * stream into sections of keyed values, and ConfigurationManager reads files from a folder. Values
 * come back as objects offering GetString, ToInt and TryConvertInt. The tests pin down trimming,
 * missing keys and number conversion.
 */
using System;
using System.IO;
using System.Text;
using Game.Managers;
using Game.Managers.ConfigurationManager;
using Xunit;

namespace Game.Tests.Managers
{
    public class IniFileTests
    {
        // Read as GoalManager reads a LevelSettings goal definition: "[tmp]" prepended, loaded from memory.
        private static IniSection ParseGoalDefinition(string definition)
        {
            var file = new IniFile();
            // A goal definition has no section header of its own, so one is added and the text is
            // read as that section.
            file.Load(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("[tmp]\n" + definition))));
            return file["tmp"];
        }

        [Fact]
        public void GoalDefinition_ParsesIntoKeysOfTheTmpSection()
        {
            // Spaces around keys and values are trimmed and the blank line is ignored, so "type =
            // count" reads as count and "count= 12 " as 12.
            var section = ParseGoalDefinition("type = count\nresource=Wood\n\ncount= 12 \nicon=wood\nguids=north, south");

            Assert.Equal("count", section["type"].GetString());
            Assert.Equal("Wood", section["resource"].GetString());
            Assert.Equal(12, section["count"].ToInt());
            Assert.Equal("north, south", section["guids"].GetString());
            Assert.True(section.ContainsKey("icon"));
        }

        [Fact]
        public void MissingKeyOrNonNumber_ReadsAsTheCallersExpect()
        {
            var section = ParseGoalDefinition("resource=Wood\ncount=3.5");

            // GoalManager stops at a definition without "type", and reads absent "guids" as no tag.
            Assert.False(section.ContainsKey("type"));
            // Indexing a missing key does not throw; it reads as an empty string.
            Assert.Equal(string.Empty, section["guids"].GetString());

            // "count" of a task goal goes through TryConvertInt, of an event goal through ToInt.
            Assert.False(section["count"].TryConvertInt(out var count));
            Assert.Equal(0, count);
            Assert.Throws<FormatException>(() => section["count"].ToInt());
            Assert.True(ParseGoalDefinition("count=-4")["count"].TryConvertInt(out count));
            Assert.Equal(-4, count);
        }

        [Fact]
        public void ConfigurationManager_ReadsValuesBySectionFromItsIniFiles()
        {
            var folder = Path.Combine(Path.GetTempPath(), "ini-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The key before any section header and the semicolon comment line belong to no
                // named section, and a value is split at its first equals sign only, so portal
                // reads web=1.
                File.WriteAllText(Path.Combine(folder, "main.ini"),
                    "; settings\r\nlanguage=de\r\n[main]\r\nlanguage=fr\r\nportal=web=1\r\n[other]\r\nlanguage=it\r\n");

                // Files are named without their .ini extension; GetValue takes the file, the
                // section and the key, and an absent section reads as an empty string.
                var configuration = new ConfigurationManager(folder, new[] {"main"});

                Assert.Equal("fr", configuration.GetValue("main", "main", "language").GetString());
                Assert.Equal("web=1", configuration.GetValue("main", "main", "portal").GetString());
                Assert.Equal("it", configuration.GetValue("main", "other", "language").GetString());
                Assert.Equal(string.Empty, configuration.GetValue("main", "absent", "language").GetString());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
