namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// This class represents a player that has been invited to play a game.
    /// </summary>
    public class Player : PlayGamesUserProfile
    {
        /// <summary>
        /// Internal, so only this assembly can create players.
        /// </summary>
        internal Player(string displayName, string playerId,
            string avatarUrl)
            : base(displayName, playerId, avatarUrl)
        {
        }
    }
}
