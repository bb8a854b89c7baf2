using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// The properties a new room starts with; NumberOfPlayers is its number of seats.
    /// </summary>
    public class CreateRoomOptions
    {
        public int Version { get; set; }
        public int NumberOfPlayers { get; set; }
        public bool Visible { get; set; }
        public int Skill { get; set; }
        public int? TurnTimer { get; set; }
        public IDictionary<string, object> CustomProperties { get; set; }
    }
}
