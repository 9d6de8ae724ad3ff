/*
 * Two visibility states for an event, numbered from 1, so a default value of 0 matches neither
 * member.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
}
