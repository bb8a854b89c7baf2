/*
 * Contract for computing a game's score from its GameState.
 */
using Scopa.Logic;
namespace Scopa.Logic
{
    public interface IScoreCalculator
    {
        GameScore CalculateGameScore(GameState gameState);
    }
}
