/*
 * Root of a state-based view of multiplayer. Each property exposes one state, from disconnected
 * through lobby and room, as an IMultiplayerState. Restart resolves to a disconnected handle, and
 * Events gathers notifications.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayer
	{
		IMultiplayerState<IMultiplayerDisconnected> Disconnected { get; }
		IMultiplayerState<IMultiplayerConnected> Connected { get; }
		IMultiplayerState<IMultiplayerConnectedToMaster> ConnectedToMaster { get; }
		IMultiplayerState<IMultiplayerInvited> InviteIncoming { get; }
		IMultiplayerState<IMultiplayerInLobby> InLobby { get; }
		IMultiplayerState<IMultiplayerInRoom> InRoom { get; }

        Promise<IMultiplayerDisconnected> Restart();

        IMultiplayerEvents Events { get; }
	}
}
