/*
 * Binds the dialogue asset for DialogueSystem only and registers DialogueSystem as one shared
 * instance. Without NonLazy, that instance is built on its first request.
 */
using UnityEngine;
using Zenject;

namespace Game.Systems.DialogueSystem
{
	[CreateAssetMenu(fileName = "DialogueSystemInstaller", menuName = "Installers/DialogueSystemInstaller")]
	public class DialogueSystemInstaller : ScriptableObjectInstaller<DialogueSystemInstaller>
	{
		public DialogueAsset DialogueAsset;
		

		public override void InstallBindings()
		{
			Container.BindInstance(DialogueAsset).WhenInjectedInto<DialogueSystem>();
			Container.BindInterfacesAndSelfTo<DialogueSystem>().AsSingle();
		}
	}
}
