/*
 * Chooses a playout move from a state; ISScopaBotState delegates here.
 */
using Scopa.Bot.MCTS;

namespace Scopa.Bot
{
    public interface IMCTSSimulation
    {
        IBotMove GetSimulationMove(IBotState state, int iterations);
    }
}
