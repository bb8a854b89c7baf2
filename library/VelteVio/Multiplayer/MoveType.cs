/*
 * Kinds of move: none, game action, reliable or unreliable misc event, self ping.
 */
namespace VelteVio.Multiplayer
{
	public enum MoveType
	{
		None,
		GameAction,
		MiscEventReliable,
		MiscEventUnreliable,
		PingSelf
	}
}
