/*
 * Binds ProfileWindow as one non-lazy instance made from its prefab under the global canvas
 * "Windows" child. It also sets up Profile.Factory so that each Create runs ProfileInstaller in a
 * new subcontainer, which receives the entry prefab.
 */
using Game.UI.GlobalCanvas;
using UnityEngine;
using Zenject;

namespace Game.UI.Windows.ProfileWindow
{
    public class ProfileWindowInstaller : Installer<ProfileWindowInstaller>
    {
        [Inject] public GameObject ChangeProfilePrebab;
        [Inject(Id = "ProfilePrefab")] public GameObject ProfilePrefab;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<ProfileWindow>()
                .FromComponentInNewPrefab(ChangeProfilePrebab)
                .UnderTransform(x => x.Container.Resolve<UIGlobalCanvas>().transform.Find("Windows")).AsSingle().NonLazy();

            // The entry prefab is bound again under the id "ProfileInst", which matches
            // ProfileInstaller's inject id, and only for ProfileInstaller.
            Container.BindInstance(ProfilePrefab).WithId("ProfileInst").WhenInjectedInto<ProfileInstaller>();
            // The factory's string argument is passed into the subcontainer, where
            // ProfileInstaller binds it for Profile.
            Container.BindFactory<string, Profile, Profile.Factory>().FromSubContainerResolve().ByInstaller<ProfileInstaller>();
        }
    }
}
