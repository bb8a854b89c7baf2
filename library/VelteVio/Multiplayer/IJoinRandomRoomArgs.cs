/*
 * Random-room matchmaking parameters; only MaxPlayers and StartTimeout are settable, the others
 * are read-only.
 */
using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
    public interface IJoinRandomRoomArgs
    {
        string MatchMaker { get; }

        IDictionary<string, object> CustomData { get; }
        int UserSkill { get; }

        int MaxPlayers { get; set; }

        int StartTimeout { get; set; }
    }
}
