/*
 * Holds serialized comic entries and looks them up either by level or by comic number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Managers.ComicsManager
{
    [Serializable]
    public class ComicsSettings
    {
        public List<ComicsSet> ComicsSets = new List<ComicsSet>();
    }
    
    [Serializable]
    public class ComicsSet
    {
        public int ComicsNumber;
        public int LevelAfterPlay;
    }
    
    public class ComicsManager
    {
        private readonly ComicsSettings _comicsSettings;

        public ComicsManager(ComicsSettings comicsSettings)
        {
            _comicsSettings = comicsSettings;
        }

        public ComicsSet GetComicsForLevel(int level)
        {
            // List.Find returns the first entry whose LevelAfterPlay matches, or null when none
            // does; if two entries both name level 5, the earlier one in the list wins.
            return _comicsSettings.ComicsSets.Find(x => x.LevelAfterPlay == level);
        } 

        public ComicsSet GetComicsForChapter(int chapter)
        {
            return _comicsSettings.ComicsSets.Find(x => x.ComicsNumber == chapter);
        }
    }
}
