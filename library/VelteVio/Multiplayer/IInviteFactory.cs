/*
 * Builds invites from a friend and room, or from sender, room id and properties.
 */
using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
    public interface IInviteFactory
    {
        Invite CreateInvite(string friendId, Room currentRoom);
        Invite CreateInvite(string senderId, string roomId, IDictionary<string, object> roomProperties);
    }
}
