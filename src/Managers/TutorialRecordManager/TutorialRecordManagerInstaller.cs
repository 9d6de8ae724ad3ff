/*
 * Binds the tutorial recorder, its signals, the recording flag and the level records, but only for
 * builds that are not release builds. The records array and the IsRecording flag are scoped to
 * TutorialRecordManager, and the flag uses the id its constructor asks for.
 */
using static Game.Managers.VersionManager.VersionManagerInstaller;
using UnityEngine;
using Zenject;

namespace Game.Managers.TutorialRecordManager
{
    [CreateAssetMenu(fileName = "TutorialRecordManagerInstaller", menuName = "Installers/TutorialRecordManagerInstaller")]
    public class TutorialRecordManagerInstaller : ScriptableObjectInstaller<TutorialRecordManagerInstaller>
    {
        public bool IsRecording;
        [SerializeField] public TutorialLevelRec[] TutorialRecs;
        /// <summary>
        /// Filled by injection before InstallBindings reads it to decide whether anything is bound.
        /// </summary>
        [Inject] private GameVersion _version;

        public override void InstallBindings()
        {
            if (_version.BuildType != GameBuildType.Release)
            {
                Container.BindInterfacesAndSelfTo<TutorialRecordManager>().AsSingle().NonLazy();
                Container.DeclareSignal<TutorialLevelRecShowSignal>();
                Container.DeclareSignal<TutorialLevelRecCloseSignal>();
                Container.DeclareSignal<TutorialLevelRecArrowsSetupSignal>();
                Container.BindInstance(TutorialRecs).WhenInjectedInto<TutorialRecordManager>();
                Container.BindInstance(IsRecording).WithId("IsRecording").WhenInjectedInto<TutorialRecordManager>();
            }
        }
    }
}
