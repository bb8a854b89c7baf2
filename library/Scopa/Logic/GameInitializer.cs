using System;
using ProtoBuf;

namespace Scopa.Logic
{
    /// <summary>
    /// What Game.CreateGame needs: the seed of the starter draw and the shuffle, and the match the
    /// game belongs to.
    /// </summary>
    [Serializable]
    [ProtoContract]
    public class GameInitializer
    {
        public GameInitializer() { }

        [ProtoMember(1)]
        public int RandomSeed { get; set; }

        [ProtoMember(2)]
        public MatchState MatchState { get; set; }
    }
}
