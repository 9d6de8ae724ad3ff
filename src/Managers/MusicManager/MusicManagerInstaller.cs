/*
 * Editor-created installer asset. It hands its serialized MusicSettings only to MusicManager and
 * registers MusicManager as one eagerly created instance behind all its interfaces, so Zenject
 * drives its Initialize, Tick and Dispose.
 */
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.MusicManager
{
    [CreateAssetMenu(fileName = "MusicManagerInstaller", menuName = "Installers/MusicManagerInstaller")]
    public class MusicManagerInstaller : ScriptableObjectInstaller<MusicManagerInstaller>
    {
        [Serializable]
        public class MusicSettings
        {
            public bool Enabled;
            public string[] GameplayMusic;
            public string MenuMusic;
            public string ComicsMusic;
            public string VictoryMusic;
        }
        
        public MusicSettings Settings;
        public override void InstallBindings()
        {
            Container.BindInstance(Settings).WhenInjectedInto<MusicManager>();

            Container.BindInterfacesAndSelfTo<MusicManager>().AsSingle().NonLazy();
        }
    }
}
