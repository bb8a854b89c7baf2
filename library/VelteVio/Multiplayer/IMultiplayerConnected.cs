/*
 * Operations shared by connected states: the local user, and disconnecting to a disconnected
 * handle. It also covers managing friends, messaging, querying friend presence, and updating the
 * local user's name, level, pause flag and skill.
 */
using System.Collections.Generic;
using VelteVio.Foundation.Async;

namespace VelteVio.Multiplayer
{
	public interface IMultiplayerConnected
	{
		User LocalUser { get; }

		Promise<IMultiplayerDisconnected> Disconnect();
		void AddFriends(IList<string> friendIds);
		void RemoveFriends(IList<string> friendIds);
		void SendPrivateNotification(string receiver, string message);
		void SendBroadcast(byte[] message);
        ChatStatusCode FriendOnlineStatus(string friendId);
        Promise UpdateUserName(string name);
        Promise UpdateUserLevel(int level);
        Promise SetUserPaused(bool paused);
        Promise UpdateUserSkill(int skill);
    }
}
