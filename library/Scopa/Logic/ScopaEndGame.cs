/*
 * End-of-game change carrying the match result and prior game scores, which ApplyExecutor copies
 * into MatchState.
 */
using System.Collections.Generic;
using VelteVio.Rules;

namespace Scopa.Logic
{
    public class ScopaEndGame : EndGame
    {
        public MatchResult Result { get; set; }
        private List<GameScore> _PreviousScores;
        public List<GameScore> PreviousScores { get { return _PreviousScores; } set { _PreviousScores = value; } }

    }
}
