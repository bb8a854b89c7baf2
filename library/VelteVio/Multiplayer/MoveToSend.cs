namespace VelteVio.Multiplayer
{
    /// <summary>
    /// What the game hands to SendMove; the client adds the id and the sender.
    /// </summary>
    public class MoveToSend
    {
        public MoveType Type { get; set; }
        public byte[] Data { get; set; }
    }
}
