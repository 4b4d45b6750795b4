/*
 * Holds one leaderboard's score entries in a list kept in descending order by score. AddEntry
 * inserts each entry before the first lower score, and UpdateScore replaces a player's entry only
 * when the new score is higher. The board also tracks the local player's best score and the latest
 * reported score, and stamps the time of every change to the list.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class HdScoreboard
{
    public delegate void Delegate(HdScoreEntry item);

    private string mleaderboardId;
    private DateTime mUpdateTime;
    private List<HdScoreEntry> mScores;
    private int mHighestScoreOfCurrentUser;
    private int mCurrentScore;

    public HdScoreboard(string leaderboardId)
    {
        mleaderboardId = leaderboardId;
        mScores = new List<HdScoreEntry>();
    }

    ~HdScoreboard()
    {
    }

    public List<HdScoreEntry> AllScore
    {
        get
        {
            return mScores;
        }
    }

    public int ScoreCount
    {
        get
        {
            return mScores.Count;
        }
    }

    public DateTime UpdatedTime
    {
        get
        {
            return mUpdateTime;
        }
    }

    public int PlayerCurrentHighestScore
    {
        get
        {
            return mHighestScoreOfCurrentUser;
        }
        set
        {
            mHighestScoreOfCurrentUser = value;
        }
    }

    public int PlayerCurrentScore
    {
         get
         {
             return mCurrentScore;
         }
    }

    public void AddEntry(string playerId, string user, int rank, int score, bool isFriend)
    {
        SetUpdated();
        // For the authenticated local player, the stored score never drops below the best seen so
        // far. If the best is 500 and 300 arrives, 500 is stored; if 700 arrives, the best becomes
        // 700.
        if (Singleton<HdGameCenter>.Instance.IsPlayerAuthenticated && playerId == Singleton<HdGameCenter>.Instance.LocalPlayerId)
        {
            if (score < mHighestScoreOfCurrentUser)
            {
                score = mHighestScoreOfCurrentUser;
            }
            else
            {
                mHighestScoreOfCurrentUser = score;
            }

        }

        HdScoreEntry addScore = new HdScoreEntry(playerId, user, rank, score, isFriend);
        // The comparison is strict, so ties go after existing entries. Adding 500 to [900, 500,
        // 200] inserts it at index 2, before 200; each entry keeps the Rank it was given,
        // unchanged by where it lands.
        for (int i = 0; i < mScores.Count; ++i)
        {
            HdScoreEntry score_i = mScores[i];
            if (score > score_i.Score)
            {
                mScores.Insert(i, addScore);
                return;
            }
        }

        mScores.Add(addScore);
    }

    public void RemoveEntry(HdScoreEntry entry)
    {
        SetUpdated();
        mScores.Remove(entry);
    }

    public void ApplyDelegateToScores(HdScoreboard.Delegate delegateMethod)
    {
        foreach (HdScoreEntry score in mScores)
        {
            delegateMethod(score);
        }
    }

    public HdScoreEntry GetScoreByPlayerId(string playerId)
    {
        foreach (HdScoreEntry score in mScores)
        {
            if (playerId == score.PlayerId)
            {
                return score;
            }
        }

        return null;
    }

    public HdScoreEntry GetScoreByUser(string user)
    {
        foreach (HdScoreEntry score in mScores)
        {
            if (user == score.User)
            {
                return score;
            }
        }

        return null;
    }

    public HdScoreEntry GetScoreByRank(int rank)
    {
        // rank is a 1-based list position rather than an entry's Rank field; values outside 1 to
        // Count return null.
        if (rank > 0 && rank <= mScores.Count)
        {
            return mScores[rank - 1];
        }

        return null;
    }

    public int GetExpectedRank(int score)
    {
        if (mScores.Count > 0)
        {
            // Scans from the lowest score upward and returns the Rank plus 1 of the first entry
            // scoring at least as much. With 900 (rank 1), 500 (rank 2) and 200 (rank 3), a score
            // of 600 yields 2; an empty list, or a score above every entry, yields 1.
            for (int index = mScores.Count - 1; index >= 0; --index)
            {
                if (mScores[index].Score >= score)
                {
                    return mScores[index].Rank + 1;
                }
            }
        }
        return 1;
    }

    public bool ContainsPlayerId(string playerId)
    {
        return GetScoreByPlayerId(playerId) != null;
    }

    public bool ContainsUser(string user)
    {
        return GetScoreByUser(user) != null;
    }

    public void Clear()
    {
        SetUpdated();
        mScores.Clear();
    }


    public void UpdateScore(string playerId, string user, int score, bool isFriend)
    {
        // The latest score is recorded even when it does not improve on the stored entry.
        mCurrentScore = score;

        Debug.Log("Current score of " + mleaderboardId + " is " + mCurrentScore + " of user : " + user);

        HdScoreEntry currentScore = GetScoreByPlayerId(playerId);
        if (currentScore != null)
        {
            // An equal or lower score leaves the list untouched.
            if (currentScore.Score >= score)
            {
                return;
            }

            RemoveEntry(currentScore);
        }

        if (score > mHighestScoreOfCurrentUser)
        {
            mHighestScoreOfCurrentUser = score;
        }

        // The entry is always added with rank 1, whatever position it takes in the list.
        AddEntry(playerId, user, 1, score, isFriend);
    }

    public void DebugPrint()
    {
        AddMessage("Leaderboard - " + mleaderboardId);
        foreach (HdScoreEntry score in mScores)
        {
            AddMessage("rank:" + score.Rank + " id:" + score.PlayerId + " user:" + score.User + " score:" + score.Score);
        }
    }

    /// <summary>
    /// Has no body, so DebugPrint produces no output.
    /// </summary>
    private void AddMessage(string text)
    {
    }

    private void SetUpdated()
    {
        // Stores local time.
        mUpdateTime = System.DateTime.Now;
    }
}
