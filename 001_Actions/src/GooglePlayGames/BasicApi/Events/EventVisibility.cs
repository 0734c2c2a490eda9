/*
 * Declares two event visibility states, Hidden as 1 and Revealed as 2, so 0 names neither.
 */
namespace GooglePlayGames.BasicApi.Events
{
    public enum EventVisibility
    {
        Hidden = 1,
        Revealed = 2
    }
}
