/*
 * Outcome codes for checking an action; Ok is zero, the rest name refusal reasons.
 */
namespace Scopa.Logic
{
    public enum ActionValidity : int
    {
        Ok = 0,

        NotYourTurn = 1,

        GameAlreadyStarted = 2,

        CardNotInHand = 3,

        TakenCardNotInTable = 4,

        TakenSumNotCorrect = 5,

        TakeSingleNotValid = 6
    }
}
