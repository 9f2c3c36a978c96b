/*
 * Keeps the local player's friends, received requests and sent requests as three static sets of
 * player IDs. ReloadFriends replaces all three from server data, while the add and remove methods
 * change one entry at a time. Every reload, and each add or remove that actually alters a set,
 * increments lastChangeID, which UI elements poll to know when to refresh. Query helpers combine
 * the sets into rules such as whether a player may be sent a request, and two helpers select a
 * chat channel and open the chat window.
 */
using System.Collections.Generic;
using System.Linq;

public class FriendManager
{
    private static HashSet<string> friends = new HashSet<string>();
    private static HashSet<string> requestRecv = new HashSet<string>();
    private static HashSet<string> requestSend = new HashSet<string>();

	/// <summary>
	/// Starts at 1 so a listener initialised to 0 sees a change on its first check.
	/// </summary>
	private static ulong lastChangeID = 1;
	public static ulong LastChangeID { get { return lastChangeID; } }

	public static void ReloadFriends(IEnumerable<object> friendsArray, IDictionary<string, object> recvArray, IDictionary<string, object> sendArray)
    {
        friends.Clear();
        requestRecv.Clear();
        requestSend.Clear();

        // Friend entries are converted with ToString and duplicates are dropped; for received and
        // sent requests only the dictionary keys, the player IDs, are kept.
        foreach (var name in friendsArray)
        {
            string playerID = name.ToString();
            if (!friends.Contains(playerID)) {
                friends.Add(playerID);
            }
        }
        foreach (var entry in recvArray)
        {
            if (!requestRecv.Contains(entry.Key)) {
                requestRecv.Add(entry.Key);
            }
        }
        foreach (var entry in sendArray)
        {
            if (!requestSend.Contains(entry.Key)) {
                requestSend.Add(entry.Key);
            }
        }

		// Incremented once per reload even when the contents come back unchanged.
		lastChangeID++;
	}

    public static bool ContainsAnyReference()
    {
        return (friends.Count > 0 || requestRecv.Count > 0 || requestSend.Count > 0);
    }

    public static void AddFriend(string playerID)
    {
        if (!friends.Contains(playerID))
        {
            friends.Add(playerID);
			lastChangeID++;
		}
    }

    public static void RemoveFriend(string playerID)
    {
        if (friends.Contains(playerID))
        {
            friends.Remove(playerID);
			lastChangeID++;
			// Removing a friend also drops the chat channel named for that player.
			ChatManager.RemoveChannel(ChatManager.CreateChannelName(playerID));
		}
    }

    public static void AddRequestRecv(string playerID)
    {
        if (!requestRecv.Contains(playerID))
        {
            requestRecv.Add(playerID);
			lastChangeID++;
		}
    }

    public static void RemoveRequestRecv(string playerID)
    {
        if (requestRecv.Contains(playerID))
        {
            requestRecv.Remove(playerID);
			lastChangeID++;
		}
    }

    public static void AddRequestSend(string playerID)
    {
        if (!requestSend.Contains(playerID))
        {
            requestSend.Add(playerID);
			lastChangeID++;
		}
    }

    public static void RemoveRequestSend(string playerID)
    {
        if (requestSend.Contains(playerID))
        {
            requestSend.Remove(playerID);
			lastChangeID++;
		}
    }

    public static bool IsFriend(string playerID)
    {
        return friends.Contains(playerID);
    }

    public static bool IsRequestRecv(string playerID)
    {
        return requestRecv.Contains(playerID);
    }

    public static bool IsRequestSend(string playerID)
    {
        return requestSend.Contains(playerID);
    }

    public static bool IsRequestAny(string playerID)
    {
        return (IsRequestRecv(playerID) || IsRequestSend(playerID));
    }

    public static bool IsSelf(string playerID)
    {
        // Calls Equals on playerID, so it must not be null; compares against the logged-in user's
        // ID.
        return playerID.Equals(GlobalController.Instance.UserID);
    }

    public static bool CanOpenChat(string playerID)
    {
		return IsFriend(playerID);
    }

    public static bool CanRequestFriend(string playerID)
    {
        // A received request does not block sending one; only an existing friendship, an already
        // sent request or the player's own ID do.
        return (!IsFriend(playerID) && !IsRequestSend(playerID) && !IsSelf(playerID));
    }

    public static bool CanAcceptFriend(string playerID)
    {
        // Accepting requires a pending received request from someone who is not yet a friend.
        return (!IsFriend(playerID) && IsRequestRecv(playerID));
    }

    public static void OpenFriendChatByID(string PlayerID, string displayName)
    {
        ChatManager.SelectChannel(ChatManager.CreateChannelName(PlayerID), displayName);
        WindowManager.OpenWindow(WindowType.CHAT, true);
    }

    public static void OpenFriendChatByChannel(string Channel, string displayName)
    {
        ChatManager.SelectChannel(Channel, displayName);
        WindowManager.OpenWindow(WindowType.CHAT, true);
    }

    /// <summary>
    /// Returns the set itself rather than a copy, so its contents follow later changes.
    /// </summary>
    public static IEnumerable<string> GetFriendIDs() { return friends; }
    public static int CountRecv() { return requestRecv.Count; }
}
