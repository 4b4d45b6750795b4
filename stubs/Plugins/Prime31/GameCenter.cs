// Stand-in for Prime31's Game Center plugin (GameCenterBinding, GameCenterManager and the result classes):
// there is no Game Center on this machine, so the stand-in keeps a local player, which signs in at once,
// and the scores reported to it in memory. Requests answer through GameCenterManager's events, as the
// native side would: leaderboards are the ones scores were reported to, score queries rank the reported
// scores, the player has no friends and no pictures. The time scope is the game's own enum, taken by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public class GameCenterPlayer
{
	public string playerId;
	public string alias;
}

public class GameCenterScore
{
	public string category;
	public string playerId;
	public string alias;
	public int value;
	public string formattedValue;
	public int rank;
	public bool isFriend;
	public DateTime date;
}

public class GameCenterLeaderboard
{
	public string leaderboardId;
	public string title;
}

/// <summary>
/// Each handler here runs inside the GameCenterBinding call that raises it, before that call
/// returns. With Prime31, the native side answers later through Unity messages.
/// </summary>
public static class GameCenterManager
{
	public static event Action playerAuthenticated;
	public static event Action<string> playerFailedToAuthenticate;
	public static event Action playerLoggedOut;
	public static event Action<List<GameCenterPlayer>> playerDataLoaded;
	public static event Action<string> loadPlayerDataFailed;
	public static event Action<List<GameCenterLeaderboard>> categoriesLoaded;
	public static event Action<string> loadCategoryTitlesFailed;
	public static event Action<string> reportScoreFinished;
	public static event Action<string> reportScoreFailed;
	public static event Action<List<GameCenterScore>> scoresLoaded;
	public static event Action<string> retrieveScoresFailed;
	public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
	public static event Action<string> retrieveScoresForPlayerIdFailed;
	public static event Action<string> playerWorldRankReceived;
	public static event Action<string> imageReceived;

	internal static void OnPlayerAuthenticated()
	{
		if (playerAuthenticated != null) playerAuthenticated();
	}

	internal static void OnPlayerFailedToAuthenticate(string error)
	{
		if (playerFailedToAuthenticate != null) playerFailedToAuthenticate(error);
	}

	internal static void OnPlayerDataLoaded(List<GameCenterPlayer> players)
	{
		if (playerDataLoaded != null) playerDataLoaded(players);
	}

	internal static void OnCategoriesLoaded(List<GameCenterLeaderboard> leaderboards)
	{
		if (categoriesLoaded != null) categoriesLoaded(leaderboards);
	}

	internal static void OnReportScoreFinished(string leaderboardId)
	{
		if (reportScoreFinished != null) reportScoreFinished(leaderboardId);
	}

	internal static void OnReportScoreFailed(string error)
	{
		if (reportScoreFailed != null) reportScoreFailed(error);
	}

	internal static void OnScoresLoaded(List<GameCenterScore> scores)
	{
		if (scoresLoaded != null) scoresLoaded(scores);
	}

	internal static void OnRetrieveScoresFailed(string error)
	{
		if (retrieveScoresFailed != null) retrieveScoresFailed(error);
	}

	internal static void OnPlayerWorldRankReceived(string json)
	{
		if (playerWorldRankReceived != null) playerWorldRankReceived(json);
	}

	internal static void OnImageReceived(string error)
	{
		if (imageReceived != null) imageReceived(error);
	}

	internal static void OnLoadPlayerDataFailed(string error)
	{
		if (loadPlayerDataFailed != null) loadPlayerDataFailed(error);
	}
}

public static class GameCenterBinding
{
	// The local player of this machine (settings of the stand-in).
	public static string LocalPlayerId = "G:1000000001";
	public static string LocalPlayerAlias = Environment.UserName;

	private class Entry
	{
		public string playerId;
		public string alias;
		public int value;
		public DateTime date;
	}

	private static bool sAuthenticated;
	private static readonly List<string> sLeaderboardIds = new List<string>();
	private static readonly Dictionary<string, List<Entry>> sScores = new Dictionary<string, List<Entry>>();

	private static void Log(string text)
	{
		UnityEngine.Debug.Log("[GameCenter] " + text);
	}

	// Game Center only exists on iOS.
	public static bool isGameCenterAvailable()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}

	// No player pictures are kept here.
	public static bool canRetrieveImages()
	{
		return false;
	}

	public static void authenticateLocalPlayer()
	{
		if (!isGameCenterAvailable())
		{
			GameCenterManager.OnPlayerFailedToAuthenticate("Game Center is not available on this platform");
			return;
		}
		sAuthenticated = true;
		Log("local player authenticated: " + LocalPlayerAlias);
		GameCenterManager.OnPlayerAuthenticated();
	}

	public static bool isPlayerAuthenticated()
	{
		return sAuthenticated;
	}

	public static string playerAlias()
	{
		return sAuthenticated ? LocalPlayerAlias : null;
	}

	public static string playerIdentifier()
	{
		return sAuthenticated ? LocalPlayerId : null;
	}

	public static void retrieveFriends()
	{
		if (!sAuthenticated)
		{
			GameCenterManager.OnLoadPlayerDataFailed("not authenticated");
			return;
		}
		GameCenterManager.OnPlayerDataLoaded(new List<GameCenterPlayer>());
	}

	public static void retrieveFriendsImages(string rootPath, string playerIds)
	{
		GameCenterManager.OnImageReceived("no player pictures on this machine");
	}

	public static void loadAllLeaderboards()
	{
		List<GameCenterLeaderboard> leaderboards = new List<GameCenterLeaderboard>();
		foreach (string id in sLeaderboardIds)
		{
			leaderboards.Add(new GameCenterLeaderboard { leaderboardId = id, title = id });
		}
		GameCenterManager.OnCategoriesLoaded(leaderboards);
	}

	private static List<Entry> Board(string leaderboardId)
	{
		List<Entry> board;
		if (!sScores.TryGetValue(leaderboardId, out board))
		{
			board = new List<Entry>();
			sScores.Add(leaderboardId, board);
			// Any lookup adds the id, so a score query or world-rank query on an unknown
			// leaderboard also makes it appear in loadAllLeaderboards. Game Center lists only the
			// leaderboards set up for the game.
			sLeaderboardIds.Add(leaderboardId);
		}
		return board;
	}

	// Game Center keeps each player's best score on a leaderboard.
	public static void reportScore(int score, string leaderboardId)
	{
		if (!sAuthenticated)
		{
			GameCenterManager.OnReportScoreFailed("not authenticated");
			return;
		}
		List<Entry> board = Board(leaderboardId);
		Entry entry = board.Find(e => e.playerId == LocalPlayerId);
		if (entry == null)
		{
			entry = new Entry { playerId = LocalPlayerId, alias = LocalPlayerAlias, value = score, date = DateTime.UtcNow };
			board.Add(entry);
		}
		else if (score > entry.value)
		{
			entry.value = score;
			entry.date = DateTime.UtcNow;
		}
		GameCenterManager.OnReportScoreFinished(leaderboardId);
	}

	// The scope is the game's time-scope enum: Today, Week or AllTime by name.
	private static List<Entry> Ranked(string leaderboardId, Enum timeScope)
	{
		string scope = timeScope == null ? "AllTime" : timeScope.ToString();
		DateTime from = DateTime.MinValue;
		if (scope == "Today")
		{
			from = DateTime.UtcNow.Date;
		}
		else if (scope == "Week")
		{
			from = DateTime.UtcNow.AddDays(-7);
		}
		List<Entry> ranked = Board(leaderboardId).FindAll(e => e.date >= from);
		ranked.Sort((a, b) => b.value.CompareTo(a.value));
		return ranked;
	}

	public static void retrieveScores(bool friendsOnly, Enum timeScope, int start, int end, string leaderboardId)
	{
		if (!sAuthenticated)
		{
			GameCenterManager.OnRetrieveScoresFailed("not authenticated");
			return;
		}
		// friendsOnly is ignored, so every score kept for the leaderboard is ranked. Game Center
		// would keep only the player's friends.
		List<Entry> ranked = Ranked(leaderboardId, timeScope);
		List<GameCenterScore> scores = new List<GameCenterScore>();
		for (int i = Math.Max(start, 1); i <= end && i <= ranked.Count; ++i)
		{
			Entry e = ranked[i - 1];
			scores.Add(new GameCenterScore
			{
				category = leaderboardId,
				playerId = e.playerId,
				alias = e.alias,
				value = e.value,
				formattedValue = e.value.ToString(CultureInfo.InvariantCulture),
				rank = i,
				isFriend = false,
				date = e.date,
			});
		}
		GameCenterManager.OnScoresLoaded(scores);
	}

	// Answers a JSON array with the player's rank and score, both as strings; empty when the player has
	// no score on the leaderboard.
	public static void retrieveWorldRankForPlayerId(string playerId, string leaderboardId)
	{
		List<Entry> ranked = Ranked(leaderboardId, null);
		int index = ranked.FindIndex(e => e.playerId == playerId);
		StringBuilder json = new StringBuilder("[");
		if (index >= 0)
		{
			json.Append("{\"rank\":\"").Append(index + 1).Append("\",\"score\":\"").Append(ranked[index].value).Append("\"}");
		}
		json.Append("]");
		GameCenterManager.OnPlayerWorldRankReceived(json.ToString());
	}

	/// <summary>
	/// This only logs. With Prime31, this call opens Game Center's own leaderboard screen.
	/// </summary>
	public static void showLeaderboardWithTimeScope(Enum timeScope)
	{
		Log("showLeaderboardWithTimeScope " + timeScope + ": no native Game Center screen here");
	}

	public static void showLeaderboardWithTimeScopeAndLeaderboard(Enum timeScope, string leaderboardId)
	{
		Log("showLeaderboard " + leaderboardId + " " + timeScope + ": no native Game Center screen here");
	}

	/// <summary>
	/// Achievements are not kept here: a metadata request raises no event, a report is only logged
	/// and resetAchievements does nothing. Game Center returns the metadata, records the progress
	/// and clears it on reset.
	/// </summary>
	public static void retrieveAchievementMetadata()
	{
		Log("retrieveAchievementMetadata");
	}

	public static void reportAchievement(string achievementId, float percentComplete)
	{
		Log("reportAchievement " + achievementId + " " + percentComplete + "%");
	}

	public static void resetAchievements()
	{
	}
}
