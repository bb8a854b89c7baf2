/*
 * Classifies seat statuses and renders a seat order as one letter per seat.
 */
using VelteVio.Foundation.JoinToStringExtensions;

namespace VelteVio.Multiplayer {
	public static class SeatStatusExt {

		// Special case methods
		public static bool IsBotOrHuman (this SeatStatus ss) {
			return ss == SeatStatus.Bot || ss == SeatStatus.PlayerSeated;
		}

		// Arrays of Seat
		#region static string ToShortString (this Seat[])
		public static string ToShortString (this Seat[] matchOrder) {
			// Each seat contributes the first letter of its status name, joined with no separator.
			return matchOrder.JoinToString ("", s => s.Status.ToString ().Substring (0, 1));
		}

		#endregion
	}
}
