/*
 * Tests of audio routing. Playing finds a currently playing pooled source by clip name among
 * PlayableAudio objects. Volume reads an exposed parameter from a mixer group's mixer. The tests
 * fire UI sound signals, change the game state or change AudioSettings, then check which clips
 * play, which mixer group they go through and the mixer values, including after a restart.
 */
using System.Linq;
using Game.Managers.AudioManager;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using Game.Managers.GameManager;
using Game.Tests.Menu;
using Game.Tests.Support;
using Player;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Zenject;
using AudioSettings = Game.Systems.AudioSettings.AudioSettings;

namespace Game.Tests.Meta
{
    public class AudioTests
    {
        /// <summary>The pooled sources now playing, by clip name.</summary>
        private static AudioSource Playing(string clip) =>
            Object.FindObjectsOfType<PlayableAudio>().Select(p => p.GetComponentInChildren<AudioSource>()).FirstOrDefault(s => s.isPlaying && s.clip != null && s.clip.name == clip);

        private static float Volume(AudioMixerGroup group, string parameter)
        {
            // The bool result of GetFloat is ignored, so the returned value is whatever the out
            // parameter holds.
            group.audioMixer.GetFloat(parameter, out float value);
            return value;
        }

        [Fact]
        public void UiSounds_PlayOnPooledSourcesThroughTheSoundMixer_WhichAreFreedWhenDone()
        {
            using var game = new GameHost();
            EngineLoop.Frames(2);

            game.Resolve<SignalBus>().Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ChestOpen });

            // The UI sound must be playing on a pooled source routed through the installer's sound
            // mixer group.
            AudioSource source = Playing("ChestOpen");
            Assert.NotNull(source);
            Assert.Equal(PackServer.Installer<AudioManagerInstaller>().SoundMixer, source.outputAudioMixerGroup);
            // Within 90 frames the finished source drops its clip and is deactivated. The next UI
            // sound then plays on that same source, so it returned to the pool.
            Assert.True(game.RunUntil(() => source.clip == null && !source.gameObject.activeInHierarchy, 90));
            game.Resolve<SignalBus>().Fire(new UIAudioPlaySignal { AudioClip = AudioUIHandler.EUIAudioClip.ButtonClick });
            Assert.Same(source, Playing("ButtonClick"));
        }

        [Fact]
        public void Music_FollowsTheGameState()
        {
            using GameHost game = MenuScene.Start();
            AudioMixerGroup music = PackServer.Installer<AudioManagerInstaller>().MusicMixer;
            // Menu music starts within 60 frames and goes through the music mixer group.
            Assert.True(game.RunUntil(() => Playing("Menu") != null, 60));
            Assert.Equal(music, Playing("Menu").outputAudioMixerGroup);

            game.ChangeState(GameState.Comics);
            // Comics music plays at volume 0.2 and replaces the menu track.
            Assert.True(game.RunUntil(() => Playing("Comics") != null && Playing("Comics").volume == 0.2f, 60));
            Assert.Null(Playing("Menu"));
            game.ChangeState(GameState.PreGameplay);
            // Gameplay music is one of two tracks, so either is accepted.
            Assert.True(game.RunUntil(() => Playing("Gameplay1") != null || Playing("Gameplay2") != null, 60));
            game.ChangeState(GameState.Victory);
            Assert.True(game.RunUntil(() => Playing("Victory") != null, 60));
            // Victory music stops on its own within 11 * 60 frames rather than looping.
            Assert.True(game.RunUntil(() => Playing("Victory") == null, 11 * 60));
            Assert.Null(Playing("Victory"));
        }

        [Fact]
        public void MixerVolumes_FollowTheAudioSettings_AndAreRestoredOnTheNextStart()
        {
            using var game = new GameHost();
            EngineLoop.Frame();
            var installer = PackServer.Installer<AudioManagerInstaller>();
            // At start both exposed volumes read -10.
            Assert.Equal((-10f, -10f), (Volume(installer.SoundMixer, "SoundVolume"), Volume(installer.MusicMixer, "MusicVolume")));

            var settings = game.Resolve<AudioSettings>();
            // Sound 50 gives -25 and music 10 gives -60. Disabling music then drives its parameter
            // to -80.
            settings.SoundVolume = 50;
            settings.MusicVolume = 10;
            Assert.Equal((-25f, -60f), (Volume(installer.SoundMixer, "SoundVolume"), Volume(installer.MusicMixer, "MusicVolume")));
            settings.MusicEnabled = false;
            Assert.Equal(-80f, Volume(installer.MusicMixer, "MusicVolume"));

            game.Restart();
            EngineLoop.Frame();
            installer = PackServer.Installer<AudioManagerInstaller>();
            // After the restart the mixers come back at -25 and -80, so both the volumes and the
            // disabled flag are kept.
            Assert.Equal((-25f, -80f), (Volume(installer.SoundMixer, "SoundVolume"), Volume(installer.MusicMixer, "MusicVolume")));
        }
    }
}
