/*
 * A friend of the local player on the social service: the player id and the alias shown beside it.
 */
public class HdFriend
{
	public HdFriend(string playerId, string user)
	{
		PlayerId = playerId;
		User = user;
	}

	public string PlayerId { get; private set; }
	public string User { get; private set; }
}
