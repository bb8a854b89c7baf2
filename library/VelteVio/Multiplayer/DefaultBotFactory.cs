/*
 * Creates bot users whose ids are "server-" followed by a new GUID, and later recognises bots by
 * that same prefix.
 */
using System;

namespace VelteVio.Multiplayer
{
    public class DefaultBotFactory : IBotFactory
    {
        static readonly Random rng = new Random();

        public DefaultBotFactory()
        {
        }

        #region IBotFactory implementation

        public User Create(int level)
        {
            // The one static Random is shared by every factory instance, and System.Random is not
            // thread-safe, so calls are serialised here.
            lock (rng) {
                return new User(
                    string.Format("server-{0}", Guid.NewGuid ()),
                    string.Format("$GUEST$ {0}", rng.Next(1000000, 9999999)),
                    level, false);
            }
        }

        public bool IsBot(string id)
        {
            // A null id throws here, and any id that merely begins with "server-" counts as a bot.
            return id.StartsWith ("server-");
        }

        public string GetPicUrl(User user)
        {
            return null;
        }

        #endregion
    }
}
