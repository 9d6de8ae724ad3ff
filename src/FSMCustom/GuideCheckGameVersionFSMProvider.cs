/*
 * Branches the tutorial flow on build type: each update sends GUIDE_TUTORIAL for any non-Release
 * build and SKIP_GUIDE_TUTORIAL for Release. The game version comes from SetOption argument index
 * 10.
 */
using Game.FSMCustom.Interfaces;
using Game.Managers.VersionManager;
using HutongGames.PlayMaker;

namespace Game.FSMCustom
{
    [Tooltip("Custom actions"), UIHint(UIHint.Variable)]
    public class GuideCheckGameVersionFSMProvider : FsmStateAction, ITutorialProvider
    {
        private VersionManagerInstaller.GameVersion _gameVersion;

        private void Open()
        {
            if (_gameVersion.BuildType != VersionManagerInstaller.GameBuildType.Release)
            {
                Fsm.Event("GUIDE_TUTORIAL");
            }
            else
            {
                Fsm.Event("SKIP_GUIDE_TUTORIAL");
            }
        }

        /// <summary>
        /// Finish is not called here, so the state is left only through the transition on the sent
        /// event; without one, the event is sent again each update.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();
            Open();
        }

        public void SetOption(params object[] args)
        {
            _gameVersion = (VersionManagerInstaller.GameVersion)args[10];
        }
    }
}
