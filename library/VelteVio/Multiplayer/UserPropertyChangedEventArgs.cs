/*
 * Carries a user's ID alongside the old and new values of a changed property, for change events.
 */
using System.Diagnostics;
using VelteVio.Foundation;

namespace VelteVio.Multiplayer {
	public class UserPropertyChangedEventArgs<T> : ValueChangedEventArgs<T> {
		/// <summary>
		/// Hidden from the debugger view so only the UserId property shows.
		/// </summary>
		[DebuggerBrowsable (DebuggerBrowsableState.Never)] string _userId;


		public UserPropertyChangedEventArgs (string userId, T oldValue, T newValue) : base (oldValue, newValue) {
			UserId = userId;
		}


		public string UserId {
			get { return _userId; }
			private set { _userId = value; }
		}

		public override string ToString () {
			return string.Format ("[UserPropertyChangedEventArgs: {0} => {1}, UserId={2}]", OldValue, NewValue, UserId);
		}
	}
}
