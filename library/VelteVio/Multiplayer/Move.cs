namespace VelteVio.Multiplayer
{
    /// <summary>
    /// A move as it travels between the clients of a room. Game actions are numbered from 0 in
    /// the room, so a client that rejoins can say which one it expects next.
    /// </summary>
    public class Move
    {
        public int Id { get; set; }
        public MoveType Type { get; set; }
        public string SenderId { get; set; }
        public byte[] Data { get; set; }

        public override string ToString()
        {
            return string.Format("[Move: Id={0}, Type={1}, SenderId={2}]", Id, Type, SenderId);
        }
    }
}
