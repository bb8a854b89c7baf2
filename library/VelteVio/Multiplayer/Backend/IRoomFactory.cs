/*
 * Builds a Room from its initial properties for the backend.
 */
namespace VelteVio.Multiplayer.Backend
{
    public interface IRoomFactory
    {
        Room Create(RoomProperties initialProperties);
    }
}
