/*
 * Declares a class with no members, state or behavior.
 */
namespace Game.Systems.AnalyticsSystem
{
    public class AppsFlyerInitializer 
    {
        
    }
}
