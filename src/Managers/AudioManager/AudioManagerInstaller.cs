/*
 * Asset-based Zenject installer that declares the two UI audio signals and binds the audio
 * services: the UI handler, a pool of PlayableAudio prefab instances, the two mixer groups, and
 * AudioManager as a single instance created at startup. The mixer and prefab fields are set on the
 * asset in the inspector.
 */
using Game.Managers.AudioManager.AudioLoader;
using Game.Managers.AudioManager.Handlers;
using Game.Managers.AudioManager.Signals;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace Game.Managers.AudioManager
{
    [CreateAssetMenu(fileName = "AudioManagerInstaller", menuName = "Installers/AudioManagerInstaller")]
    public class AudioManagerInstaller : ScriptableObjectInstaller<AudioManagerInstaller>
    {
        public AudioMixerGroup MusicMixer;

        public GameObject PlayablePrefab;

        public AudioMixerGroup SoundMixer;

        public override void InstallBindings()
        {
            Container.DeclareSignal<UIAudioPlaySignal>();
            Container.DeclareSignal<UIAudioPlaySignalMusicCrowdingOut>();

            Container.BindInterfacesAndSelfTo<AudioLoaderBundle>()
                .AsSingle()
                .NonLazy();

            Container.BindInterfacesAndSelfTo<AudioUIHandler>()
                .AsSingle()
                .NonLazy();
            
            // Ten pool items are prepared up front, each a new instance of PlayablePrefab carrying
            // a PlayableAudio component.
            Container.BindMemoryPool<PlayableAudio, PlayableAudio.Pool>()
                .WithInitialSize(10)
                .FromNewComponentOnNewPrefab(PlayablePrefab);

            // These ids must match the Inject ids on AudioManager's constructor parameters, and
            // WhenInjectedInto keeps the bindings from reaching any other class.
            Container.BindInstance(SoundMixer)
                .WithId("SoundMixer")
                .WhenInjectedInto<AudioManager>();
            Container.BindInstance(MusicMixer)
                .WithId("MusicMixer")
                .WhenInjectedInto<AudioManager>();
            // Binding its interfaces is what lets Zenject call Initialize, Tick and Dispose on it.
            Container.BindInterfacesAndSelfTo<AudioManager>()
                .AsSingle()
                .NonLazy();
        }
    }
}
