/*
 * Pending-invite state: accepting resolves to the in-room handle; refusing returns nothing.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerInvited : IMultiplayerConnected
	{
		Promise<IMultiplayerInRoom> AcceptInvite();
		void RefuseInvite();
		T CurrentIncomingInvite<T>() where T : Invite;
	}
}
