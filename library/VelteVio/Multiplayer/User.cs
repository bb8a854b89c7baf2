namespace VelteVio.Multiplayer
{
    /// <summary>
    /// A player as the server reports it; the client keeps its properties up to date from the
    /// service's user callbacks.
    /// </summary>
    public class User
    {
        public User(string id, string name, int level, bool selfPaused)
        {
            Id = id;
            Name = name;
            Level = level;
            SelfPaused = selfPaused;
        }

        public string Id { get; private set; }
        public string Name { get; internal set; }
        public int Level { get; internal set; }
        public bool SelfPaused { get; internal set; }
        public int Skill { get; internal set; }
        public int ReadyToStart { get; internal set; }
        public int RestartForMatchId { get; internal set; }

        public override string ToString()
        {
            return string.Format("[User: Id={0}, Name={1}, Level={2}]", Id, Name, Level);
        }
    }
}
