/*
 * Binds the spell bar and two spell-button factories. Each factory builds a button from its own
 * prefab in a subcontainer set up by UISpellButtonInstaller and parents it under the spell bar.
 * The spell bar component is added to the object found at a fixed path under the game canvas, so
 * that path must exist.
 */
using Game.Managers.SpellManager;
using UnityEngine;
using Zenject;

namespace Game.UI.SpellBar
{
    public class UISpellBarInstaller : Installer<UISpellBarInstaller>
    {
        [Inject(Id = "Simple")] public GameObject ButtonPrefab;

        [Inject(Id = "End")] public GameObject EndButtonPrefab;

        public override void InstallBindings()
        {
            // Both factories share one type and differ only by id and prefab, so consumers must
            // request the matching id.
            Container.BindFactory<ESpellType, UISpellButton, UISpellButton.Factory>().WithId("SimpleFactory").FromSubContainerResolve().ByNewPrefabInstaller<UISpellButtonInstaller>(ButtonPrefab).UnderTransform(ctx => ctx.Container.Resolve<UISpellBar>().transform).NonLazy();
            Container.BindFactory<ESpellType, UISpellButton, UISpellButton.Factory>().WithId("EndFactory").FromSubContainerResolve().ByNewPrefabInstaller<UISpellButtonInstaller>(EndButtonPrefab).UnderTransform(ctx => ctx.Container.Resolve<UISpellBar>().transform).NonLazy();

            Container.BindInterfacesAndSelfTo<UISpellBar>().FromNewComponentOn(x => x.Container.Resolve<Game.UI.GameCanvas.UIGameCanvas>().transform.Find("Static/SafeHorizontal/SpellBar").gameObject).AsSingle().NonLazy();
        }
    }
}
