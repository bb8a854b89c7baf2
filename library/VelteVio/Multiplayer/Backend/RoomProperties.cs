/*
 * Carries a room's description as a bag of optional, settable values: id and version, player count
 * and players, match order, turn data, state, match setup, skill, visibility and free-form custom
 * entries. Every value-type member is nullable, so each field can be left null independently of
 * the others, and the collections can be null too.
 */
using System;
using System.Collections.Generic;

namespace VelteVio.Multiplayer.Backend
{
    public class RoomProperties
    {
        public string Id { get; set; }

        public int? Version { get; set; }

        public int? NumberOfPlayers { get; set; }

        public IList<User> Players { get; set; }

        public IList<Seat> MatchOrder { get; set; }

        public int? CurrentTurn { get; set; }

        public int? TurnTimer { get; set; }

        public int? CurrentMatchId { get; set; }

        public RoomState? State { get; set; }

        public MatchInitializer MatchInitializer { get; set; }

        public int? Skill { get; set; }

        public bool? Visible { get; set; }

        public IDictionary<string, object> CustomProperties { get; set; }

        public override string ToString()
        {
            // string.Format renders null arguments as empty text, so any unset member shows as
            // nothing after its equals sign.
            return string.Format("[RoomProperties: Id={0}, Version={1}, NumberOfPlayers={2}, Players={3}, MatchOrder={4}, CurrentTurn={5}, TurnTimer={6}, CurrentMatchId={7}, State={8}, MatchInitializer={9}, Skill={10}, Visible={11}, CustomProperties={12}]", Id, Version, NumberOfPlayers, Players, MatchOrder, CurrentTurn, TurnTimer, CurrentMatchId, State, MatchInitializer, Skill, Visible, CustomProperties);
        }
    }
}
