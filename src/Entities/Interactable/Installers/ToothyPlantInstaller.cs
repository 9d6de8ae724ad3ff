/*
 * Installs the standard interactable bindings with Spine animation pausing on game pause turned
 * off.
 */
namespace Game.Entities.Interactable.Installers
{
    public class ToothyPlantInstaller : InteractableInstaller
    {
        public override void InstallBindings()
        {
            PauseAnimationsWhenGamePaused = false;
            base.InstallBindings();
        }
    }
}
