/*
 * Runs inside a fresh subcontainer for each Profile.Factory.Create call. It binds the factory's
 * string argument so Profile.Construct receives it, and creates the entry prefab under
 * ProfileWindow's profiles content list.
 */
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.UI.Windows.ProfileWindow
{
    public class ProfileInstaller : Installer<ProfileInstaller>
    {
        [Inject(Id = "ProfileInst")] public GameObject ProfilePrefab;
        /// <summary>
        /// This is the name passed to the factory's Create call.
        /// </summary>
        [Inject] private string _name;

        public override void InstallBindings()
        {
            Container.BindInstance(_name);

            Container.BindInterfacesAndSelfTo<Profile>()
                .FromComponentInNewPrefab(ProfilePrefab)
                .UnderTransform(x => x.Container.Resolve<ProfileWindow>().transform.Find("Window/List/Viewport/ProfilesContent"))
                .AsCached();
        }
    }
}
