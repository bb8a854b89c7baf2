using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// An invite to a room, sent by SenderId to ReceiverId.
    /// </summary>
    public class Invite
    {
        public string Id { get; set; }
        public string SenderId { get; set; }
        public string ReceiverId { get; set; }
        public string RoomId { get; set; }
        public IDictionary<string, object> RoomProperties { get; set; }
    }
}
