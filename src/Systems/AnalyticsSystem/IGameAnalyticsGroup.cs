namespace Game.Systems.AnalyticsSystem
{
    /// <summary>
    /// The one analytics sink callers inject: it takes the same events as a single backend and
    /// hands each of them on to every bound IGameAnalytics.
    /// </summary>
    public interface IGameAnalyticsGroup : IGameAnalytics
    {
    }
}
