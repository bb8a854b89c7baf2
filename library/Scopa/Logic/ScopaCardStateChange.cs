/*
 * Card move subtypes; the Scopa variant also lists taken card ids.
 */
using VelteVio.Rules;

namespace Scopa.Logic
{
    public class ScopaCardStateChange : CardStateChange
    {
        public int[] takenCards;
    }

    public class ConsecutiveCardStateChange : CardStateChange
    {
      
    }
}
