/*
 * Byte-backed seat occupancy: empty, pending invite, seated player or bot.
 */
namespace VelteVio.Multiplayer
{
	public enum SeatStatus : byte
	{
		Empty,
		InvitePending,
		PlayerSeated,
		Bot
	}
}
