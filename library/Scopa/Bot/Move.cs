using System.Collections.Generic;

namespace Scopa.Bot
{
    /// <summary>
    /// A move as the evaluators rate it: the played card and the table cards it takes (empty when
    /// it takes nothing).
    /// </summary>
    public class Move
    {
        public int Card { get; set; }

        public List<int> Takens { get; set; } = new List<int>();
    }
}
