using System;
using System.Collections.Generic;
using Game.Managers.AudioManager.Interface;
using Game.Managers.AudioManager.Signals;
using Game.Managers.MusicManager;
using UnityEngine;
using Zenject;

namespace Game.Managers.AudioManager.Handlers
{
    /// <summary>
    /// Plays interface clips on request through signals. Clips load by enum name at creation.
    /// </summary>
    public class AudioUIHandler : IDisposable
    {
        public enum EUIAudioClip
        {
            BonusClick, // Включился бонус 
            BonusCancel, // Отмена бонуса.
            ButtonClick, // Нажатие кнопки.
            TutorialOpen, // Попап туториала.
            GoalFlying, // Полёт цели в цель.
            GoalInCenter, // Цель в ячейке.
            GoalCompleted, // цель выполнена
            PreVictory, // Перед победным попапом.
            VictoryFlyGem, // Полёт драгоценностей к сердечку.
            VictoryFlyStar, // Полёт баллов за зарабатывание очков на попапе викторин.
            VictoryCollectStar, // Подсчет баллов на попапе викторины.
            VictoryCollectGem, //  Подсчет полученных драгоценностей за экран \
            LoseHeart, // Потеря сердечка.
            ChestAviable, // Сундук стал доступен (загорелся) для сбора награды.
            ChestOpen, // Открытие сундука.
            ChestAwardFlying, // Полёт наград из сундука в коллекцию.
            MenuGemFlying, // Полет наград в счётчик драгоценностей на карте.
        }

        /// <summary>
        /// Filled as the async loads finish. Requests for clips not loaded yet are skipped.
        /// </summary>
        private readonly Dictionary<EUIAudioClip, AudioClip> _audioClips = new Dictionary<EUIAudioClip, AudioClip>();
        private readonly IAudioLoader _audioLoader;
        private readonly AudioManager _audioManager;
        private readonly MusicManager.MusicManager _musicManager;
        private readonly SignalBus _signalBus;

        public AudioUIHandler(IAudioLoader audioLoader, AudioManager audioManager, SignalBus signalBus,
            MusicManager.MusicManager musicManager)
        {
            _audioLoader = audioLoader;
            _audioManager = audioManager;
            _signalBus = signalBus;
            _musicManager = musicManager;

            // Loads are started before subscribing. Early signals are still dropped until each
            // clip arrives.
            LoadUIAudioClips();

            _signalBus.Subscribe<UIAudioPlaySignal>(OnUIAudioPlay);
            _signalBus.Subscribe<UIAudioPlaySignalMusicCrowdingOut>(OnUIAudioPlayMusicCrowdingOut);
        }

        public void Dispose()
        {
            _signalBus.Unsubscribe<UIAudioPlaySignal>(OnUIAudioPlay);
            _signalBus.Unsubscribe<UIAudioPlaySignalMusicCrowdingOut>(OnUIAudioPlayMusicCrowdingOut);
            _audioClips.Clear();
        }

        private void OnUIAudioPlayMusicCrowdingOut(UIAudioPlaySignalMusicCrowdingOut signal)
        {
            var clip = signal.AudioClip;

            // A clip not yet loaded plays nothing and leaves the music unchanged.
            if (_audioClips.ContainsKey(clip))
            {
                _musicManager.FadeOut();
                // Routed through the music mixer, so its volume follows the music setting.
                _audioManager.Play(_audioClips[clip], AudioManager.EPlayMode.Single, isIgnorePause: signal.IsIgnorePause, mixer: AudioManager.EMixer.Music);
                // The music returns after half the clip length. For a 2 s clip, this is 1 s.
                _musicManager.FadeIn(_audioClips[clip].length/2f);
            }
        }

        private void OnUIAudioPlay(UIAudioPlaySignal signal)
        {
            var clip = signal.AudioClip;
            if (_audioClips.ContainsKey(clip))
                _audioManager.Play(_audioClips[clip], AudioManager.EPlayMode.Single, isIgnorePause: signal.IsIgnorePause);
        }

        private void LoadUIAudioClips()
        {
            // One clip per enum member, so adding a member needs a matching asset under Other/.
            var values = (EUIAudioClip[])Enum.GetValues(typeof(EUIAudioClip));
            foreach (var clip in values)
                _audioLoader.LoadAudioClipAsync($"Other/{clip}", audioClip => { _audioClips.Add(clip, audioClip); });
        }
    }
}
