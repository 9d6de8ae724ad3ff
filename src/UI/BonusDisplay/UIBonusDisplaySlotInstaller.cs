/*
 * Builds the bindings for one bonus slot in a Zenject container. The slot component is added to
 * the container's default parent GameObject, and each image, the count text and each button the
 * slot needs is bound by looking up a named child of that slot. Every binding is limited to
 * injection into UIBonusDisplaySlot, and the injected bonus is passed on the same way.
 */
namespace Game.UI.BonusDisplay
{
	using System.Linq;
	using UnityEngine;
	using Zenject;
	using UnityEngine.UI;
	
	using Game.Managers.GameManager;
	using Game.Managers.BonusManager.Interfaces;

    public class UIBonusDisplaySlotInstaller : Installer<UIBonusDisplaySlotInstaller>
	{
		[Inject]
		public IBonus Bonus;
		
		public override void InstallBindings()
		{
			// BindInterfacesAndSelfTo also binds IInitializable, so Zenject calls the slot's
			// Initialize after injection. NonLazy creates the slot even if nothing requests it.
			this.Container.BindInterfacesAndSelfTo<UIBonusDisplaySlot>().FromNewComponentOn(this.Container.DefaultParent.gameObject).AsSingle().NonLazy();

			// Bind Images
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconOn").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			// Several bindings of the same type are gathered into the List<Image> parameter of
			// Construct. Each getter takes the first child with the given name, and ToArray()[0]
			// throws when no child has that name.
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconOff").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "CountContent").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "IconActive").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "Lock").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "BuyContent").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "Timer").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Image>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Image>().Where(y => y.name == "TimerContent").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();


			// Bind Text
			this.Container.Bind<Text>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Text>().Where(y => y.name == "Count").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();


			// Bind Buttons
			this.Container.Bind<Button>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Button>().Where(y => y.name == "IconOn").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			// These buttons are bound in a different order from Construct's fields, which is
			// harmless because Construct picks buttons by name.
			this.Container.Bind<Button>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Button>().Where(y => y.name == "BuyContent").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Button>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Button>().Where(y => y.name == "IconOff").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();
			this.Container.Bind<Button>().FromResolveGetter<UIBonusDisplaySlot>(x => x.GetComponentsInChildren<Button>().Where(y => y.name == "RaycastTarget").ToArray()[0]).AsTransient().WhenInjectedInto<UIBonusDisplaySlot>();

			// The Bonus field is filled by injection into this installer and is handed on only to
			// the slot.
			this.Container.BindInstance<IBonus>(this.Bonus).WhenInjectedInto<UIBonusDisplaySlot>();
		}
	}
}
