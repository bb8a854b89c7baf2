/*
 * Friend chat presence values, backed by int: offline, online or playing.
 */
namespace VelteVio.Multiplayer
{
    public enum ChatStatusCode : int
    {
        Offline = 0,
        Online = 1,
        Playing = 2,
    };
}
