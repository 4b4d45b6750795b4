/// <summary>
/// Holds one leaderboard row: player ID, display name, rank, score and friend flag. All are fixed
/// at construction except rank and score, which stay settable so an existing row can be updated in
/// place.
/// </summary>
public class HdScoreEntry
{
	public HdScoreEntry(string playerId, string user, int rank, int score, bool isFriend)
	{
		mPlayerId = playerId;
		mUser = user;
		mRank = rank;
		mScore = score;
		mIsFriend = isFriend;
	}

	~HdScoreEntry()
	{
	}

	public int Rank 
	{ 
		get 
		{
			return mRank;
		} 

		set
		{
			mRank = value;
		}
	}

	public int Score 
	{ 
		get 
		{
			return mScore;
		} 
		
		set
		{
			mScore = value;
		}
	}

	public string PlayerId 
	{ 
		get 
		{
			return mPlayerId;
		} 
	}

	public string User 
	{ 
		get 
		{
			return mUser;
		} 
	}

	public bool IsFriend
	{
		get 
		{
			return mIsFriend;
		} 
	}
	
	private string mUser;
	private string mPlayerId;
	private int    mScore;
	private int    mRank;
	private bool   mIsFriend;
}
