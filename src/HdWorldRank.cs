/*
 * Holds one player's world rank on a leaderboard as strings. The leaderboard id is fixed at
 * construction, and AddEntry overwrites the rank, score and player id each time, so only the
 * latest entry is kept.
 */
using UnityEngine;


public class HdWorldRank
{
    string mWorldRank;
    string mLeaderBoardId;
	string mScore;
	string mPlayerId;


	public HdWorldRank(string leaderBoard)
	{
		mLeaderBoardId = leaderBoard;
	}

	public void AddEntry(string rank, string score, string playerId)
	{
		mWorldRank = rank;
		mScore = score;
		mPlayerId = playerId;
	}

	~HdWorldRank()
	{
	}

	public string LeaderBoardID
	{
		get
		{
			return mLeaderBoardId;
		}
	}

	public string WorldRank
	{
		get
		{
			return mWorldRank;
		}
	}
	
	public string Score
	{
		get
		{
			return mScore;
		}
	}
	public string PlayerId
	{
		get
		{
			return mPlayerId;
		}
	}
}
