/*
 * Loads INI files from one base directory, caches each under its bare name, and hands out files,
 * sections and values from that cache. Names listed at construction are loaded right away.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Game.Managers.ConfigurationManager
{
    public class IniFileNotLoadedException : Exception
    {
    }

    public class ConfigurationManager
    {
        private readonly string _basePath;
        private readonly Dictionary<string, IniFile> _files;

        public ConfigurationManager(string basePath, string[] autoLoad)
        {
            _files   = new Dictionary<string, IniFile>();
            _basePath = basePath;
            
            foreach (var fileName in autoLoad)
            {
                LoadFile(fileName);
            }
        }

        public void LoadFile(string fileName)
        {
            // Names already in the cache are skipped, so loading the same name twice reads the
            // disk only once.
            if (!_files.ContainsKey(fileName))
            {
                var file = new IniFile();
                // The extension is added here, so callers pass bare names: with base path cfg, the
                // name game becomes cfg/game.ini.
                file.Load(Path.Combine(_basePath, $"{fileName}.ini"));
                _files.Add(fileName, file);
            }
        }

        public bool FileExists(string fileName)
        {
            // Reports only whether the name is in the cache, not whether a file exists on disk.
            return _files.ContainsKey(fileName);
        }

        public IniFile GetFile(string fileName)
        {
            if (!_files.ContainsKey(fileName))
            {
                throw new IniFileNotLoadedException();
            }

            return _files[fileName];
        }

        public IniSection GetSection(string fileName, string section)
        {
            return GetFile(fileName)[section];
        }

        public IniValue GetValue(string fileName, string section, string key)
        {
            return GetSection(fileName, section)[key];
        }
    }
}
