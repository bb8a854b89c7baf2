namespace Scopa.Bot
{
    /// <summary>
    /// Rates the moves of the player whose turn it is: a higher rating is a better move, a higher
    /// risk a worse one.
    /// </summary>
    public interface IMoveEvaluator
    {
        float EvaluateMove(Move move);

        float CalculateRisk(Move move);
    }
}
