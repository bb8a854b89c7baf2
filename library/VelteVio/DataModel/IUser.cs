using System;

namespace VelteVio.DataModel
{
    /// <summary>
    /// The game's user as the analytics user context reads it.
    /// </summary>
    public interface IUser
    {
        string UserId { get; }
        string Username { get; }
        long Coins { get; }
        long Experience { get; }
        int Level { get; }
        DateTime JoinDate { get; }
        int ClusterId { get; }
    }
}
