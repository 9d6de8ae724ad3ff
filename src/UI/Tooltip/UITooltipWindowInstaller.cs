/*
 * Registers UITooltipWindow as one shared instance, created only when something first resolves it.
 */
using Zenject;

namespace Game.UI.Tooltip
{
    public class UITooltipWindowInstaller : Installer<UITooltipWindowInstaller>
    {
        public override void InstallBindings()
        {
            this.Container.Bind<UITooltipWindow>().AsSingle();
        }
    }
}
