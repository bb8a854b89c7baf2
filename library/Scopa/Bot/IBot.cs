/*
 * Bot contract: compute a card play for a player, or stop computing.
 */
using Scopa.Logic;

namespace Scopa.Bot
{
    public interface IBot
    {
        PlayCard CalculateMove(int player, Game game);
        void StopCalculate();
    }
}
