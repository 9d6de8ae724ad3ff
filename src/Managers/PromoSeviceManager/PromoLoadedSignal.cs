/*
 * Empty marker type fired through the SignalBus once promo textures are available.
 */
namespace Game.Managers.PromoSeviceManager
{
    public class PromoLoadedSignal
    {
    }
}
