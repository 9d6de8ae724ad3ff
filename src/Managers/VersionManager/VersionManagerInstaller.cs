/*
 * Editor-created installer asset that binds its GameVersion instance into the container, and
 * GameVersion derives display strings from the version text by version type.
 */
using System.Linq;
using UnityEngine;
using Zenject;

namespace Game.Managers.VersionManager
{
    [CreateAssetMenu(fileName = "VersionManagerInstaller", menuName = "Installers/VersionManagerInstaller")]
    public class VersionManagerInstaller : ScriptableObjectInstaller<VersionManagerInstaller>
    {
        public GameVersion Version;

        public override void InstallBindings()
        {
            Container.BindInstance(Version);
        }

        [System.Serializable]
        public class GameVersion
        {
            public string Version;
            public GameVersionType VersionType;
            public GameBuildType BuildType;

            public string ShortVersion
            {
                get
                {
                    return string.Join(".", Version.Split('.').Reverse().Skip(1).Reverse());
                }
            }

            /// <summary>
            /// Prod shows the short form, Stage appends "S" (for example "1.4.2S"), and QA and any
            /// other value show the full version.
            /// </summary>
            public string TypedVersion
            {
                get
                {
                    return VersionType switch
                    {
                        GameVersionType.Prod => ShortVersion,
                        GameVersionType.QA => Version + string.Empty,
                        GameVersionType.Stage => Version + "S",
                        _ => Version
                    };
                }
            }
        }

        public enum GameBuildType { SE, CE, PE, ST, All, Release, GooglePlay, Debug, MobileGlobal, release_level_C }

        public enum GameVersionType { QA, Prod, Stage }
    }
}
