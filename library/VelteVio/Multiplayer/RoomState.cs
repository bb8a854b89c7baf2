namespace VelteVio.Multiplayer
{
	/// <summary>
	/// Byte-backed room phase: waiting to fill, in match, match over.
	/// </summary>
	public enum RoomState : byte
	{
		WaitingForFullRoom,
		InMatch,
		MatchOver
	}
}
