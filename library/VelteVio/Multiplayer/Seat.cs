using System;
using System.Collections.Generic;

namespace VelteVio.Multiplayer {
	/// <summary>
	/// Represents a player slot on a multi-player game.
	/// </summary>
	[Serializable]
	public sealed class Seat : IEquatable<Seat> {

		public static readonly IEqualityComparer<Seat> CompareUserID = new StatusAndIdComparer ();

		public readonly SeatStatus Status;

		/// <summary>
		/// A string representing the user ID. Non-variant to the backend.
		/// 
		/// Valid exactly when Status is not Empty.
		/// </summary>
		public readonly string UserId;


		/// <summary>
		/// A string representing the user's preferred name.
		/// 
		/// Valid exactly when Status is PlayerSeated or Bot.
		/// </summary>
		public readonly string UserName;


		/// <summary>
		/// The progress record of the player seated in this seat.
		/// 
		/// Valid exactly when Status is PlayerSeated or Bot.
		/// </summary>
		public readonly int UserLevel;


		/// <summary>
		/// In case Status is InvitePending, InviteSender is a string representing the User ID of
		/// the player that sent the invite.
		/// 
		/// Valid exactly when Status is InvitePending.
		/// </summary>
		public readonly string InviteSender;

		#region Static Constructors

		private Seat () {
		}

		private Seat (string uid, string inviteSender) {
			Status = SeatStatus.InvitePending;
			// Nulls become empty strings, so hashing and comparing an invitation never read a null
			// ID.
			UserId = uid ?? string.Empty;
			InviteSender = inviteSender ?? string.Empty;
		}


		public Seat (SeatStatus status, string uid, string uname, int ulevel) {
			// An empty seat keeps every other field at its default: null strings and level 0.
			if ((Status = status) == SeatStatus.Empty)
				return;
			UserId = uid ?? string.Empty;
			UserName = uname ?? string.Empty;
			// Levels are clamped to 1..200, so 0 becomes 1 and 250 becomes 200.
			UserLevel = Math.Min (Math.Max (ulevel, 1), 200);
		}


		public static Seat Empty () {
			return new Seat ();
		}

		public static Seat Invitation (string userId, string sender) {
			return new Seat (userId, sender);
		}

		#endregion

		#region Representation Interface

		public override string ToString () {
			return Status == SeatStatus.Empty ? "[Empty Seat]" :
				string.Format ("[{0}: User ID = {1}, Name = {2}, Level = {3}]", Status, UserId, UserName, UserLevel);
		}

		#region IEquatable<Seat> Members

		public bool Equals (Seat other) {
			// Delegates to operator ==, so a null argument yields false instead of throwing.
			return this == other;
		}

		#endregion

		#endregion

		#region Equality Comparision

		/// <see cref="Object.Equals(Object)"/>
		/// <seealso cref="IEquatable{T}"/>
		public override bool Equals (object obj) {
			return Equals (obj as Seat);
		}


		/// <see cref="Object.GetHashCode()"/>
		public override int GetHashCode () {
			switch (Status) {
			// All empty seats hash alike, matching operator == which treats any two empty seats as
			// equal.
			case SeatStatus.Empty: return Status.GetHashCode ();
			case SeatStatus.InvitePending: return Status.GetHashCode () ^ (UserId.GetHashCode () << 3) ^ (InviteSender.GetHashCode () << 5);
			default: return Status.GetHashCode () ^ (UserId.GetHashCode () << 3) ^ (UserName.GetHashCode () << 5) ^ (UserLevel.GetHashCode () << 7);
			}
		}


		/// <see cref="Object.op_Equality(Object, Object)"/>
		public static bool operator == (Seat lhs, Seat rhs) {
			if (object.ReferenceEquals (lhs, rhs))
				return true;
			if (object.ReferenceEquals (lhs, null) || object.ReferenceEquals (rhs, null))
				return false;
			if (lhs.Status != rhs.Status)
				return false;
			// Only fields valid for this status count; invitations ignore name and level.
			switch (lhs.Status) {
			case SeatStatus.Empty: return true;
			case SeatStatus.InvitePending: return lhs.UserId == rhs.UserId && lhs.InviteSender == rhs.InviteSender;
			default: return lhs.UserId == rhs.UserId && lhs.UserName == rhs.UserName && lhs.UserLevel == rhs.UserLevel;
			}
		}


		/// <see cref="Object.op_Inequality(Object, Object)"/>
		public static bool operator != (Seat lhs, Seat rhs) {
			return !(lhs == rhs);
		}

		#endregion


		#region Internals

		class StatusAndIdComparer : IEqualityComparer<Seat> {

			public bool Equals (Seat x, Seat y) {
				// Matches on status and user ID only, ignoring name, level and sender.
				return x.Status == y.Status && x.UserId == y.UserId;
			}

			public int GetHashCode (Seat obj) {
				// Empty seats hash to 0 so their null user ID is never read.
				return  obj.Status == SeatStatus.Empty ? 0 : ((byte)(obj.Status) << 8) ^ obj.UserId.GetHashCode ();
			}
		}
		#endregion
	}
}
