namespace Scopa.Bot
{
    /// <summary>
    /// The weights that the move evaluators give to each fact of a move.
    /// </summary>
    public class BenefitPoints
    {
        public float Capture;
        public float TakeScopa;
        public float GoldCard;
        public float PrimieraCard;
        public float Cardinality;
        public float Pairing;
        public float TableGoldSeven;
        public float HandGoldSeven;
        public float Napola;
        public float GiveScopa;
        public float Seven;
        public float LowerCard;
        public float AceTakesAll;
        public float NoAce;
    }
}
