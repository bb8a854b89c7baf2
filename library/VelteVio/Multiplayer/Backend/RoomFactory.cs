/*
 * Implements IRoomFactory by building a new Room from the given initial properties, with no
 * validation or caching of its own.
 */
namespace VelteVio.Multiplayer.Backend
{
    public class RoomFactory : IRoomFactory
    {
        public RoomFactory()
        {
        }

        #region IRoomFactory implementation

        public Room Create(RoomProperties initialProperties)
        {
            return new Room(initialProperties);
        }

        #endregion
    }
}
