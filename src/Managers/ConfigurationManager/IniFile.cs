using System;
using System.Collections.Generic;
using System.IO;

namespace Game.Managers
{
    /// <summary>
    /// INI text read into sections of key/value pairs. "[name]" starts a section and "key=value"
    /// adds to the current one; lines before the first header go to the section named "". Blank
    /// lines and lines starting with ';' or '#' are skipped. Section and key names ignore case.
    /// </summary>
    public class IniFile
    {
        private readonly Dictionary<string, IniSection> _sections =
            new Dictionary<string, IniSection>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A section that is not in the file gives an empty section, so its values read as empty.
        /// </summary>
        public IniSection this[string section]
        {
            get
            {
                IniSection result;
                return _sections.TryGetValue(section, out result) ? result : new IniSection();
            }
        }

        public void Load(string path)
        {
            using (var reader = new StreamReader(path))
            {
                Load(reader);
            }
        }

        /// <summary>
        /// Replaces what was loaded before. A repeated header continues the same section, and a
        /// repeated key keeps its last value.
        /// </summary>
        public void Load(StreamReader reader)
        {
            _sections.Clear();

            var current = GetOrAddSection(string.Empty);
            string line;

            while ((line = reader.ReadLine()) != null)
            {
                line = line.Trim();

                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }

                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    current = GetOrAddSection(line.Substring(1, line.Length - 2).Trim());
                    continue;
                }

                // Only the first '=' splits, so values may contain '=' themselves. A line with no
                // '=' is a key with an empty value.
                var separator = line.IndexOf('=');

                if (separator < 0)
                {
                    current.Set(line, string.Empty);
                }
                else
                {
                    current.Set(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim());
                }
            }
        }

        private IniSection GetOrAddSection(string name)
        {
            IniSection section;

            if (!_sections.TryGetValue(name, out section))
            {
                section = new IniSection();
                _sections.Add(name, section);
            }

            return section;
        }
    }
}
