/*
 * Picks the main-menu background sprite from the player's current level, using a serialized list
 * of sprites that each cover a run of levels. The component subscribes to level-settings updates,
 * applies the choice at once in Construct and reapplies it on every update. The installer exposes
 * the existing scene component found under the "MenuCanvas" sub-canvas.
 */
using System;
using System.Collections.Generic;
using Game.Managers.LevelSettingsManager.Signals;
using Game.Managers.SaveManager.Interfaces;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Zenject;
using Game.UI.SubCanvas;

namespace Game.UI.MainMenu
{
    public class MenuBackground : MonoBehaviour
    {
        [SerializeField]
        private Image _image;

        [SerializeField]
        private Settings _settings;

        private SignalBus _signalBus;
        private ISaveManager _saveManager;

        [Inject]
        public void Construct(ISaveManager saveManager, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _saveManager = saveManager;
            
            _signalBus?.Subscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
            OnLevelSettingsUpdated();
        }

        public void OnDestroy()
        {
            _signalBus?.Unsubscribe<LevelSettingsUpdatedSignal>(OnLevelSettingsUpdated);
        }

        public void OnLevelSettingsUpdated()
        {
            // With no active storage the level falls back to 1.
            int level = _saveManager.GetActiveStorage()?.GetCurrentLevel() ?? 1;
            int counter = 0;
            // Counts add up as the loop runs: with counts 3 and 5 and level 4, the running total
            // is 3 (not above 4) and then 8, so the second sprite is chosen.
            foreach (Pair item in _settings.PairList)
            {
                counter += item.Count;
                if (counter > level)
                {
                    _image.sprite = item.Image;
                    break;
                }
            }

            // A level at or beyond the sum of all counts gets the last entry's sprite, so PairList
            // needs at least one entry.
            if (counter <= level)
            {
                _image.sprite = _settings.PairList[_settings.PairList.Count - 1].Image;
            }
        }
        
        [Serializable]
        public class Pair
        {
            public Sprite Image;
            public int Count;
        }

        [Serializable]
        public class Settings
        {
            public List<Pair> PairList;
        }
    }

    public class MenuBackgroundInstaller : MonoInstaller<MenuBackgroundInstaller>
    {
        public MenuBackground.Settings Settings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<MenuBackground>()
                .FromResolveGetter<UISubCanvas, MenuBackground>("MenuCanvas",x=>x.transform.Find("MenuBackground").gameObject.GetComponent<MenuBackground>()).AsSingle()
                .NonLazy();
        }
    }
}
