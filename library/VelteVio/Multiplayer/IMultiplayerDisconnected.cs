/*
 * Starting state: connecting a user resolves to the connected-to-master handle.
 */
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerDisconnected
	{
		Promise<IMultiplayerConnectedToMaster> Connect(User user);
	}
}
