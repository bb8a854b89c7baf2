/*
 * Read-only view over a RoomProperties whose fields may be unset; its properties turn unset values
 * into defaults. With merges a partial change into a new RoomProperties, from which a new Room can
 * be made. Players and MatchOrder are copies taken at construction.
 */
using System.Collections.Generic;
using System.Linq;
using VelteVio.Multiplayer.Backend;

namespace VelteVio.Multiplayer
{
    /// <summary>
    /// A room as last reported by the server; unset properties read as their defaults. A change
    /// makes a new Room (see With), so an old Room keeps its values.
    /// </summary>
    public class Room
    {
        /// <summary>
        /// initialProperties must not be null. Null Players or MatchOrder become empty. Both are
        /// copied, so later edits to the given lists do not show here, but CustomProperties keeps
        /// the given dictionary itself.
        /// </summary>
        public Room(RoomProperties initialProperties)
        {
            Properties = initialProperties;
            Players = (initialProperties.Players ?? new List<User>()).ToList();
            MatchOrder = (initialProperties.MatchOrder ?? new List<Seat>()).ToArray();
            CustomProperties = initialProperties.CustomProperties ?? new Dictionary<string, object>();
        }

        internal RoomProperties Properties { get; private set; }

        public string Id { get { return Properties.Id; } }
        /// <summary>
        /// Unset numbers read as 0. For example, a room with no reported NumberOfPlayers reads as a
        /// 0-player room.
        /// </summary>
        public int Version { get { return Properties.Version ?? 0; } }
        public int NumberOfPlayers { get { return Properties.NumberOfPlayers ?? 0; } }
        public IList<User> Players { get; private set; }
        public Seat[] MatchOrder { get; private set; }
        public int CurrentTurn { get { return Properties.CurrentTurn ?? 0; } }
        public int TurnTimer { get { return Properties.TurnTimer ?? 0; } }
        public int CurrentMatchId { get { return Properties.CurrentMatchId ?? 0; } }
        /// <summary>
        /// An unset state reads as WaitingForFullRoom, and an unset Visible below reads as false.
        /// </summary>
        public RoomState State { get { return Properties.State ?? RoomState.WaitingForFullRoom; } }
        public MatchInitializer MatchInitializer { get { return Properties.MatchInitializer; } }
        public int Skill { get { return Properties.Skill ?? 0; } }
        public bool Visible { get { return Properties.Visible ?? false; } }
        public IDictionary<string, object> CustomProperties { get; private set; }

        /// <summary>
        /// This room's properties with the ones set in changes put over them.
        /// </summary>
        internal RoomProperties With(RoomProperties changes)
        {
            // Field by field, a set value in changes wins and a null keeps the old one, so a
            // change can never unset a property. Example: old CurrentTurn 2 and TurnTimer 10, with
            // changes setting only TurnTimer 30, gives CurrentTurn 2 and TurnTimer 30. Players,
            // MatchOrder and CustomProperties are replaced whole, not merged.
            var p = Properties;
            return new RoomProperties
            {
                Id = changes.Id ?? p.Id,
                Version = changes.Version ?? p.Version,
                NumberOfPlayers = changes.NumberOfPlayers ?? p.NumberOfPlayers,
                Players = changes.Players ?? p.Players,
                MatchOrder = changes.MatchOrder ?? p.MatchOrder,
                CurrentTurn = changes.CurrentTurn ?? p.CurrentTurn,
                TurnTimer = changes.TurnTimer ?? p.TurnTimer,
                CurrentMatchId = changes.CurrentMatchId ?? p.CurrentMatchId,
                State = changes.State ?? p.State,
                MatchInitializer = changes.MatchInitializer ?? p.MatchInitializer,
                Skill = changes.Skill ?? p.Skill,
                Visible = changes.Visible ?? p.Visible,
                CustomProperties = changes.CustomProperties ?? p.CustomProperties,
            };
        }

        public override string ToString()
        {
            return string.Format("[Room: Id={0}, Version={1}, State={2}, MatchOrder={3}]", Id, Version, State, MatchOrder.ToShortString());
        }
    }
}
