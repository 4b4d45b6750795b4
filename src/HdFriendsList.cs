using System.Collections.Generic;

/*
 * The local player's friends, filled by HdGameCenter's friends job: entries are added one by one and
 * Finalise indexes them by player id for GetFriend.
 */
public class HdFriendsList
{
	private List<HdFriend> mFriendList = new List<HdFriend>();
	private Dictionary<string, HdFriend> mById = new Dictionary<string, HdFriend>();

	public List<HdFriend> FriendList
	{
		get { return mFriendList; }
	}

	public int count
	{
		get { return mFriendList.Count; }
	}

	public void Clear()
	{
		mFriendList.Clear();
		mById.Clear();
	}

	public void AddEntry(string id, string alias)
	{
		mFriendList.Add(new HdFriend(id, alias));
	}

	public void Finalise()
	{
		mById.Clear();
		foreach (HdFriend friend in mFriendList)
		{
			mById[friend.PlayerId] = friend;
		}
	}

	public HdFriend GetFriend(string id)
	{
		HdFriend friend;
		return id != null && mById.TryGetValue(id, out friend) ? friend : null;
	}
}
