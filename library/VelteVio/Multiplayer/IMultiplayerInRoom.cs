/*
 * In-room state for inviting and cancelling invites, making the room public and setting readiness
 * flags. It also starts a match, exchanges moves, sets turns, ends and rematches, edits custom
 * room properties and leaves. Leaving resolves to the connected-to-master handle. CurrentRoom
 * returns the room as a caller-chosen Room subtype. The events declared here are obsolete copies
 * of those on IMultiplayerEvents.
 */
using System;
using VelteVio.Foundation;
using VelteVio.Foundation.Async;
using System.Collections.Generic;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerInRoom : IMultiplayerConnected
	{
		/// <summary>
		/// seatNumber defaults to null, so callers may omit it.
		/// </summary>
		Promise<Invite> InvitePlayer(string playerId, int? seatNumber = null);
		void CancelInvite(string playerId);

		Promise MakeRoomPublic();

		Promise SetReadyToStart(int flags);

	    bool CanStartMatch { get; }

		/// <summary>
		/// The promise yields a MatchInitializer; the argument is only a candidate.
		/// </summary>
		Promise<MatchInitializer> StartMatch(MatchInitializer matchInitializerCandidate);
		Promise SendMove(MoveToSend move);

		/// <summary>
		/// Try-style read: the bool result says whether a Move was handed back through the out
		/// parameter.
		/// </summary>
		bool ReceiveGameAction(out Move move);

		/// <summary>
		/// timeout is nullable, so a caller may pass no value.
		/// </summary>
		Promise SetTurn(int nextTurn, string nextPlayer, int? timeout);
		Promise EndMatch();
		Promise AskRematch();

		Promise<IMultiplayerConnectedToMaster> LeaveRoom();

		T CurrentRoom<T>() where T : Room;

		Promise UpdateCustomRoomProperties(IDictionary<string, object> customProperties);

		/// <summary>
		/// Every event from here on is marked Obsolete, so subscribing produces a compiler warning;
		/// subscribe through IMultiplayerEvents instead.
		/// </summary>
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<int>> NumberOfPlayersChanged;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<int>> CurrentTurnChanged;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<int>> TurnTimerChanged;
        [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<RoomState>> RoomStateChanged;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<SingleEventArgs<MatchInitializer>> MatchStarted;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler MatchOver;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler Rematch;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<Seat[]>> MatchOrderChanged;

		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<bool>> VisibilityChanged;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<ValueChangedEventArgs<int>> RoomSkillChanged;
		[Obsolete("Use ImultiplayerEvents instead")] event EventHandler<RoomPropertiesChangedEventArgs> CustomRoomPropertiesChanged;

	    [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<string>> UserNameChanged;
	    [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<int>> UserLevelChanged;
	    [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<int>> UserReadyToStartChanged;
        [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<int>> UserRestartForMatchIdChanged;
        [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<bool>> UserSelfPauseChanged;
	    [Obsolete("Use ImultiplayerEvents instead")] event EventHandler<UserPropertyChangedEventArgs<int>> UserSkillChanged;
    }
}
