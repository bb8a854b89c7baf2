/*
 * Bot with a tunable search iteration count and exploration weight.
 */
namespace Scopa.Bot.MCTS
{
    public interface IMCTSBot : IBot
    {
        int Iterations
        {
            get;
            set;
        }

        double Exploration
        {
            get;
            set;
        }
    }
}
