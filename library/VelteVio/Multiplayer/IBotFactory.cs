namespace VelteVio.Multiplayer
{
    /// <summary>
    /// Creates bot users and tells bot ids apart from real users.
    /// </summary>
    public interface IBotFactory
    {
        /// <summary>
        /// The level passed in sets the bot's level; how it maps to skill is up to the
        /// implementation.
        /// </summary>
        User Create(int level);
        
        /* Tells if the specified user id corresponds to a bot or not */
        bool IsBot(string id);

        /* Gets the picture url that should be used by the specified user */
        string GetPicUrl(User user);
    }
}
