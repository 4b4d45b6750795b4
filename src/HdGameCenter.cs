/*
 * Drives the platform's game service from an Update loop: the first Update after Init starts
 * authentication, and once it succeeds a first-in, first-out queue of Job objects is worked
 * through one at a time. Each public request wraps a binding call in a Job subclass. Update moves
 * the front job into mCurrentJob and starts it when the network is reachable. The binding's event
 * handlers, hooked in the constructor, cast mCurrentJob to the subclass they expect, hand it the
 * results and mark it Finished so the next job can run. Results land in shared caches
 * (scoreboards, friends list, leaderboards, world ranks) and are reported through the public
 * delegates.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Binding events are hooked in the constructor, so handlers can fire as soon as an instance
/// exists, but queued jobs only advance when Update is called.
/// </summary>
public class HdGameCenter : Singleton<HdGameCenter> {

	public delegate void OnPlayerLoggedIn();
	public OnPlayerLoggedIn onPlayerLoggedIn;

	public delegate void OnPlayerLoggedOut();
	public OnPlayerLoggedOut onPlayerLoggedOut;

	public delegate void OnAllLeaderboardsRetrieved(List<GameCenterLeaderboard> leaderboards);
	public OnAllLeaderboardsRetrieved onAllLeaderboardsRetrieved;

	public delegate void OnAllFriendsRetrieved(List<GameCenterPlayer> allFriends);
	public OnAllFriendsRetrieved onAllFriendsRetrieved;

	public delegate void OnScoreRetrieved(Dictionary<string, HdScoreboard> allScore);
	public OnScoreRetrieved onScoreRetrieved;

    public delegate void OnPlayerWorldRankReceived(int rank, int score);
	public OnPlayerWorldRankReceived onWorldRankReceived;

	/// <summary>
	/// Receives a null texture and a null friend when the cached file is read short; the UITexture
	/// is always handed back so the caller knows which widget the result belongs to.
	/// </summary>
	public delegate void OnImageLoadedDelegate(Texture2D texture, UITexture image, HdFriend friend);

	/// <summary>
	/// Authentication flow; Starting sends the first sign-in request, and only Finished lets Update
	/// start queued jobs.
	/// </summary>
	private enum eState
	{
		Starting,
		Authenticating,
		LoadAchievementMetaData,
		LoadingAchievementMetaData,
		AuthenticationFailed,
		Finished,
	};

	private eState mState;
	private bool mIsActive;
	/// <summary>
	/// Pending jobs in arrival order; index 0 is taken next. AddJob only fills it while the player
	/// is logged in.
	/// </summary>
	private List<Job> mJobQueue;
	/// <summary>
	/// The one job in flight. Event handlers find their job by casting this, so a response is
	/// credited to whichever job is current; Update clears it once the job is Finished.
	/// </summary>
	private Job mCurrentJob;
	/// <summary>
	/// Keyed by leaderboard ID; CacheScores creates entries on demand and JobGetScores fills them
	/// in place.
	/// </summary>
	private Dictionary<string, HdScoreboard> mScoreBoards;
	private HdFriendsList mFriendsList;
    private Dictionary<string, HdWorldRank> mWorldRankDict;
    /// <summary>
    /// Last accepted world rank string; it survives later responses, so a response without a valid
    /// rank leaves the previous value here.
    /// </summary>
    private string mCurrentRank;
	private List<GameCenterLeaderboard> mAllLeaderboadrs;
	private GCLeaderboardUIManager mUIManager;
	private bool mIsImageRetrievalSupported;
	private bool mIsImagesRetrieved;
	private bool mPlayerAuthenticated = true;
	/// <summary>
	/// Empty until LocalPlayerId first sees a non-empty identifier, then fixed.
	/// </summary>
	private string mUserID = string.Empty;
	/// <summary>
	/// While true, ScoresLoaded does not raise onScoreRetrieved; PlayerAuthenticated sets it so the
	/// startup score caching stays silent.
	/// </summary>
	private bool mCacheScoresFromStarting = true;

	public HdGameCenter()
	{
		mIsActive = false;
		mState = eState.Starting;
		mJobQueue = new List<Job>();
		mScoreBoards = new Dictionary<string, HdScoreboard>();
        mWorldRankDict = new Dictionary<string, HdWorldRank>();
		mFriendsList = new HdFriendsList();

		mAllLeaderboadrs = new List<GameCenterLeaderboard>();
		mUIManager = new GCLeaderboardUIManager();

		// Hooking game center event handlers
		GameCenterManager.loadPlayerDataFailed += LoadPlayerDataFailed;
		GameCenterManager.playerDataLoaded += PlayerDataLoaded;
		GameCenterManager.playerAuthenticated += PlayerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate += PlayerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut += PlayerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed += LoadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded += CategoriesLoaded;
		GameCenterManager.reportScoreFailed += ReportScoreFailed;
		GameCenterManager.reportScoreFinished += ReportScoreFinished;
		GameCenterManager.retrieveScoresFailed += RetrieveScoresFailed;
		GameCenterManager.scoresLoaded += ScoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed += RetrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded += ScoresForPlayerIdLoaded;
        GameCenterManager.playerWorldRankReceived += PlayerWorldRankReceived;
		GameCenterManager.imageReceived += OnImageReceived;

		// Checked once here; when false, CachesFriendImages queues nothing.
		mIsImageRetrievalSupported = GameCenterBinding.canRetrieveImages();
	}

	/// <summary>
	/// Removes exactly the handlers added in the constructor; when hooking a new event, add it to
	/// both lists.
	/// </summary>
	~HdGameCenter()
	{
		// Unhooking game center event handlers
		GameCenterManager.loadPlayerDataFailed -= LoadPlayerDataFailed;
		GameCenterManager.playerDataLoaded -= PlayerDataLoaded;
		GameCenterManager.playerAuthenticated -= PlayerAuthenticated;
		GameCenterManager.playerFailedToAuthenticate -= PlayerFailedToAuthenticate;
		GameCenterManager.playerLoggedOut -= PlayerLoggedOut;
		GameCenterManager.loadCategoryTitlesFailed -= LoadCategoryTitlesFailed;
		GameCenterManager.categoriesLoaded -= CategoriesLoaded;
		GameCenterManager.reportScoreFailed -= ReportScoreFailed;
		GameCenterManager.reportScoreFinished -= ReportScoreFinished;
		GameCenterManager.retrieveScoresFailed -= RetrieveScoresFailed;
		GameCenterManager.scoresLoaded -= ScoresLoaded;
		GameCenterManager.retrieveScoresForPlayerIdFailed -= RetrieveScoresForPlayerIdFailed;
		GameCenterManager.scoresForPlayerIdLoaded -= ScoresForPlayerIdLoaded;
        GameCenterManager.playerWorldRankReceived -= PlayerWorldRankReceived;
        GameCenterManager.imageReceived -= OnImageReceived;
	}

	public void Init()
	{
		// When the service is unavailable, Update returns at once, so no authentication or job
		// ever runs.
		mIsActive = GameCenterBinding.isGameCenterAvailable();
		mUIManager.SetDelegate();
		if (!mIsActive)
		{
			return;
		}
	}

	public void Update(float deltaTime)
	{
		if (!mIsActive)
		{
			return;
		}

		// A job is dequeued as soon as the player is logged in, even before mState reaches
		// Finished; it then sits in Waiting until the Finished branch starts it.
		if (mCurrentJob == null && IsLoggedIn() && mJobQueue.Count > 0)
		{
			mCurrentJob = mJobQueue[0];
			AddMessage("Assigned current job " + mCurrentJob.GetType());
			mCurrentJob.SetState(Job.eState.Waiting);
			mJobQueue.RemoveAt(0);
		}

		switch (mState)
		{
			case eState.Starting:
			{
				// The state changes before the call so the next Update does not request sign-in
				// again; the binding's events move it on to Finished or AuthenticationFailed.
				mState = eState.Authenticating;
				GameCenterBinding.authenticateLocalPlayer();
			}
			break;
			case eState.Authenticating:
			{
				// Do nothing, just wait for game center to signal back
			}
			break;
			case eState.LoadAchievementMetaData:
			{
				mState = eState.LoadingAchievementMetaData;
				GameCenterBinding.retrieveAchievementMetadata();
			}
			break;
			case eState.LoadingAchievementMetaData:
			{
				// Do nothing, just wait for game center to signal back
			}
			break;
			case eState.Finished:
			{
				if (mCurrentJob != null)
				{
					switch(mCurrentJob.state)
					{
						case Job.eState.Waiting:
						{
							// While unreachable, the job stays Waiting and is retried on every
							// Update, so offline periods only delay it.
							if(Singleton<InternetReachability>.Instance.Reachable)
							{
							   mCurrentJob.Start();
							}
						}
						break;
						// A running job stays current until an event handler marks it Finished;
						// every later job waits behind it.
						case Job.eState.Running:
						{
						}
						break;
						case Job.eState.Finished:
						{
							AddMessage(string.Format("Finished job '{0}'. Remaining job count = {1}.", mCurrentJob.ToString(), mJobQueue.Count));
							// Clearing it lets the next Update dequeue the following job.
							mCurrentJob = null;
						}
						break;
					}
				}
			}
			break;
			// Nothing happens here; only AuthenticatePlayer leaves this state.
			case eState.AuthenticationFailed:
			{
			}
			break;
		}
	}

	// Public functions that operate on one or more of the private vars.
	public void AuthenticatePlayer()
	{
		// Setting Authenticating directly keeps Update's Starting branch from sending a second
		// request.
		mState = eState.Authenticating;
		GameCenterBinding.authenticateLocalPlayer();
	}

	public void ShowLeaderboard(string leaderboardId)
	{
		GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.AllTime, leaderboardId);
	}

	public void ShowAllLeaderboard()
	{
		GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
	}

	public void DebugResetAchievements()
	{
		GameCenterBinding.resetAchievements();
	}

	/// <summary>
	/// CategoriesLoaded fills mAllLeaderboadrs later; AllLeaderboards returns that same list
	/// object, so callers see it change in place.
	/// </summary>
	public void LoadAllLeaderboadrs()
	{
		JobGetAllLeaderboards job = new JobGetAllLeaderboards(mAllLeaderboadrs);
		AddJob(job);
	}

	public void SetScore(string leaderboard, int score)
	{		
		// First report the score to backend.
		JobReportScore job = new JobReportScore(leaderboard, score);
		AddJob(job);
		
		// The local board changes immediately, without waiting for the report job; leaderboards
		// never cached by CacheScores are skipped.
		HdScoreboard board = GetScoreboard(leaderboard);
		if (board == null)
		{
			return;
		}
			
		board.UpdateScore(LocalPlayerId ,User, score, false);
	}
	
	public void UnlockAchievement(string achievement, float percentComplete)
	{
		GameCenterBinding.reportAchievement(achievement, percentComplete);
	}

	public void DebugPrint()
	{
		AddMessage(string.Format("User ID: {0}", LocalPlayerId));
		AddMessage(string.Format("User Alias: {0}", User));
	}

	/// <summary>
	/// Does nothing when logged out. The board is created before the job is queued, so
	/// GetScoreboard returns it at once and ScoresLoaded fills it later.
	/// </summary>
	public void CacheScores(bool friendsOnly, string leaderboardId)
	{
		if (IsLoggedIn())
		{
			// Make sure it is cached.
			HdScoreboard board = null;
			if (!mScoreBoards.TryGetValue(leaderboardId, out board))
			{
				board = new HdScoreboard(leaderboardId);
				mScoreBoards.Add(leaderboardId, board);
			}
			
			// Requests ranks 1 to 100 in the all-time scope.
			JobGetScores job = new JobGetScores(friendsOnly, 1, 100, leaderboardId, board);
			AddJob(job);
		}
	}

    /// <summary>
    /// Any ID not in the friends list, the local player's own included, falls back to an HdFriend
    /// built from the local player. A null or empty ID or a null callback returns without calling
    /// back.
    /// </summary>
    public void LoadAvatarImage(string userID, UITexture image, OnImageLoadedDelegate onLoadedDelegate)
    {
        if (string.IsNullOrEmpty(userID) || onLoadedDelegate == null)
            return;

		if(mFriendsList != null)
		{
			HdFriend friend = mFriendsList.GetFriend(userID);
			if( friend != null )
				LoadAvatarImage(friend, image, onLoadedDelegate);
			else
			{
				HdFriend myself = new HdFriend(LocalPlayerId, User);
				LoadAvatarImage(myself, image, onLoadedDelegate);
			}
		}
		else
			return;
    }

	/// <summary>
	/// Reads a PNG already cached on disk and decodes it synchronously, so the callback runs before
	/// this method returns.
	/// </summary>
	public void LoadAvatarImage(HdFriend friend, UITexture image, OnImageLoadedDelegate onLoadedDelegate)
    {
        if (friend == null || onLoadedDelegate == null)
            return;


        string filePath = OutputFile.getAppRoot();
        // Every "Documents" in the root becomes "Library", then CacheImages/, the player ID
        // without its first two characters and .png are appended. Example: root /app/Documents/
        // and ID ab123 give /app/Library/CacheImages/123.png.
        filePath = filePath.Replace("Documents","Library");
        filePath += "CacheImages/";
        // The ID needs at least two characters; Remove throws otherwise, and that happens before
        // the try below.
        string userId = friend.PlayerId.Remove(0,2);
      
        filePath =  filePath + userId + ".png";

        byte[] imageBits = null;
        try
        {
            using (FileStream fs = File.Open(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                int fileSize = (int)fs.Length;
                imageBits = new byte[fileSize];
                if (imageBits == null)
                {
                    fs.Close();
                    onLoadedDelegate(null, image, null);
                    return;
                }
                int bytesRead = fs.Read(imageBits, 0, fileSize);
                // A short read reports failure with a null texture and a null friend.
                if(bytesRead != fileSize)
                {
                    fs.Close();
                    onLoadedDelegate(null, image, null);
                    return;
                }
                fs.Close();
            }
        }
        catch (Exception)
        {
            // A missing or unreadable file ends here without any callback.
            return;
        }
		
        // LoadImage replaces the 32x32 starting size with the PNG's own dimensions.
        Texture2D resultTexture = new Texture2D(32, 32);
        resultTexture.LoadImage(imageBits);
        if (onLoadedDelegate != null)
        {
            onLoadedDelegate(resultTexture, image, friend);
        }
    }

	public bool IsLoggedIn()
	{
		// Asks the binding on every call instead of reading mPlayerAuthenticated, so it follows
		// the platform's current sign-in state.
		return GameCenterBinding.isPlayerAuthenticated();
	}

	public bool IsActive()
	{
		return mIsActive;
	}

    public string User
    {
        get 
        {
            // Falls back to "Player" when the alias is empty.
            string username = GameCenterBinding.playerAlias ();
            if(string.IsNullOrEmpty(username))
                return "Player";
            else
                return username;
        }
    }

	public string LocalPlayerId
	{
		get
		{
			string playerId = GameCenterBinding.playerIdentifier();
			// The first non-empty identifier is kept, and later calls return it even if the
			// binding reports a different one.
			if ((mUserID == string.Empty) &&
				!string.IsNullOrEmpty (playerId)) 
			{
                mUserID = playerId;
                Debug.Log("Player is added to Game Center with ID :" + mUserID);
			}

			return mUserID;
		}
	}

	public HdFriendsList FriendsList
	{
		get
		{
			return mFriendsList;
		}
	}

	public bool IsPlayerAuthenticated 
	{
		get
		{
			return mPlayerAuthenticated;
		}
	} 

	public GCLeaderboardUIManager UIManager 
	{
		get
		{
			return mUIManager;
		}
	}

	public List<GameCenterLeaderboard> AllLeaderboards
	{
		get
		{
			return mAllLeaderboadrs;
		}
	}

	public Dictionary<string, HdScoreboard> ScoreBoard
	{
		get
		{
			return mScoreBoards;
		}
	}
    
    public bool IsImagesRetrieved
    {
        get
        {
            return mIsImagesRetrieved;
        }
    }

	/// <summary>
	/// Setting this false makes later ScoresLoaded calls raise onScoreRetrieved.
	/// </summary>
	public bool CacheScoresFromStarting
	{
		get
		{
			return mCacheScoresFromStarting;
		}
		set
		{
			mCacheScoresFromStarting = value;
		}
	}

	// Private functions.
	private class Job
	{
		/// <summary>
		/// A job is Waiting until Update starts it, Running until an event handler reports results,
		/// and Finished when Update may drop it.
		/// </summary>
		public enum eState
		{
			Waiting,
			Running,
			Finished,
		};

		/// <summary>
		/// One counter shared by every job type, so IDs rise in creation order.
		/// </summary>
		private static int sId = 0;

		public Job()
		{
			mId = sId++;
			mState = eState.Waiting;
		}

		public eState state
		{
			get
			{
				return mState;
			}
		}

		/// <summary>
		/// Subclasses call base.Start before the binding request, so a response that arrives during
		/// that call can set Finished without being overwritten to Running.
		/// </summary>
		public virtual void Start()
		{
			mState = eState.Running;
		}

		public virtual void SetState(eState newState)
		{
			mState = newState;
		}

		/// <summary>
		/// Extra detail for the AddJob message; empty unless overridden.
		/// </summary>
		public virtual string GetString()
		{
			return string.Empty;
		}

		private eState mState;
		private int mId;
	}

	private class JobGetFriends : Job
	{
		public JobGetFriends(HdFriendsList list)
		{
			mFriends = list;
		}

		public override void Start()
		{
			base.Start();
			GameCenterBinding.retrieveFriends();
		}

		/// <summary>
		/// A null list, which signals failure, leaves the friends list untouched. A non-empty list
		/// replaces it, and an empty list keeps the old entries but still calls Finalise. The job
		/// finishes in every case.
		/// </summary>
		public void ProcessResults(List<GameCenterPlayer> players)
		{
			if (players != null)
			{
				if (players.Count > 0)
				{
					mFriends.Clear();
				}

				foreach (GameCenterPlayer player in players)
				{
					mFriends.AddEntry(player.playerId, player.alias);
				}
				mFriends.Finalise();
			}

			SetState(Job.eState.Finished);
		}

		private HdFriendsList mFriends;
	}

	private class JobGetAllLeaderboards : Job
	{
		public JobGetAllLeaderboards(List<GameCenterLeaderboard> list)
		{
			mLeaderboards = list;
		}
		
		public override void Start()
		{
			base.Start();
			GameCenterBinding.loadAllLeaderboards();
		}
		
		/// <summary>
		/// Same rule as the friends job: null keeps the list, a non-empty result replaces it, an
		/// empty one keeps the old entries.
		/// </summary>
		public void ProcessResults(List<GameCenterLeaderboard> data)
		{
			if (data != null)
			{
				if (data.Count > 0)
				{
					mLeaderboards.Clear();
				}
				
				foreach (GameCenterLeaderboard entry in data)
				{
					mLeaderboards.Add(entry);
				}
				
			}

			SetState(Job.eState.Finished);
		}

		private List<GameCenterLeaderboard> mLeaderboards;
	}

	private class JobGetFriendImgaes : Job
	{
		public JobGetFriendImgaes(string allIDs)
		{
			// Either one comma-separated batch of friend IDs from PlayerDataLoaded or the single
			// local ID from PlayerAuthenticated.
			friendIDs = allIDs;
		}

		public override void Start()
		{
			base.Start();
			GameCenterBinding.retrieveFriendsImages(OutputFile.getAppRoot(), friendIDs);
		}

		public void ProcessResults()
		{
			SetState(Job.eState.Finished);
		}

		private string friendIDs;
	}

	private class JobGetScores : Job
	{
		public JobGetScores(bool onlyFriends, int start, int end, string leaderboardId, HdScoreboard board)
		{
			mOnlyFriends	= onlyFriends;
			mStart			= start;
			mEnd			= end;
			mLeaderboardId	= leaderboardId;
			mScoreboard		= board;
		}

		public override void Start()
		{
			base.Start();
			GameCenterBinding.retrieveScores(mOnlyFriends, GameCenterLeaderboardTimeScope.AllTime, mStart, mEnd, mLeaderboardId);
		}

		/// <summary>
		/// scores must not be null. A non-empty result replaces the board's entries, while an empty
		/// one keeps them.
		/// </summary>
		public void ProcessResults(List<GameCenterScore> scores)
		{
			if (scores.Count > 0)
			{
				mScoreboard.Clear();
			}

			foreach (GameCenterScore score in scores)
			{
				mScoreboard.AddEntry(score.playerId, score.alias, score.rank, score.value, score.isFriend);
			}

			mScoreboard.DebugPrint();

			SetState(Job.eState.Finished);
		}

		private HdScoreboard mScoreboard;
		private int mStart;
		private int mEnd;
		private string mLeaderboardId;
		private bool mOnlyFriends;
	}

	private class JobReportScore : Job
	{
		public JobReportScore(string leaderboard, int score)
		{
			mLeaderboard = leaderboard;
			mScore = score;
		}

		public override void Start()
		{
			base.Start();
			GameCenterBinding.reportScore(mScore, mLeaderboard);
		}

		/// <summary>
		/// The job finishes whether the report succeeded or failed; the flag is not stored and the
		/// score is not queued again.
		/// </summary>
		public void ProcessResults(bool success)
		{
			SetState(Job.eState.Finished);
		}

		public override string GetString()
		{
			return string.Format(" Leaderboard Id : {0} Score : {1}", mLeaderboard, mScore);
		}

		private string mLeaderboard;
		private int mScore;
	}

    private class JobGetWorldRank : Job
    {
        public JobGetWorldRank(string leaderboardId, string playerId, HdWorldRank rank)
        {
            mLeaderboardId = leaderboardId;
            mLocalPlayerId = playerId;
            mWorldRank = rank;
        }

        public override void Start()
        {
            base.Start();
            GameCenterBinding.retrieveWorldRankForPlayerId(mLocalPlayerId, mLeaderboardId);
        }

        /// <summary>
        /// The entry is added only when both strings are non-empty; the job finishes either way.
        /// </summary>
        public void ProcessResults(string rank, string score)
        {
            if (!string.IsNullOrEmpty(rank) && !string.IsNullOrEmpty(score))
            {
                mWorldRank.AddEntry(rank, score, mLocalPlayerId);
            }

            SetState(Job.eState.Finished);
        }

        public string Leaderboard
        {
            get
            {
				return mLeaderboardId;
            }
        }

        private string mLeaderboardId;
        private string mLocalPlayerId;
        private HdWorldRank mWorldRank;
    }

	private void AddMessage(string text)
	{
	}

	/// <summary>
	/// Jobs requested while logged out are dropped, not deferred.
	/// </summary>
	private void AddJob(Job job)
	{
		if (IsLoggedIn())
		{
			mJobQueue.Add(job);
			AddMessage(string.Format("Added job '{0}' to end. Total job count = {1}. Data = {2} ", job.ToString(), mJobQueue.Count, job.GetString()));
		}
	}

	/// <summary>
	/// Calls the binding directly, outside the queue, so its friends-only result for ranks 1 to 100
	/// reaches ScoresLoaded and is applied to whichever JobGetScores is current.
	/// </summary>
	private void GetFriendScores(string leaderboardId)
	{
		GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 100, leaderboardId);
	}

	/// <summary>
	/// Same direct call as GetFriendScores, but for ranks 1 to 10, and also friends-only.
	/// </summary>
	private void GetTopScores(string leaderboardId)
	{
		GameCenterBinding.retrieveScores(true, GameCenterLeaderboardTimeScope.AllTime, 1, 10, leaderboardId);
	}

	// Singalled from Game Center (platform dependent code).
	private void PlayerAuthenticated()
	{
		AddMessage(string.Format("player Authenticated. Player Id: {0}", LocalPlayerId));
		
		// Fixes the ID before the state becomes Finished, so jobs that carry mUserID, such as
		// JobGetWorldRank, get a filled value.
		mUserID = LocalPlayerId;
		mState = eState.Finished;
		mPlayerAuthenticated = true;
		
		if (onPlayerLoggedIn != null)
		{
			onPlayerLoggedIn();
		}

		// Set before the startup score jobs are queued so their results do not raise
		// onScoreRetrieved.
		mCacheScoresFromStarting = true;
		string[] allLbs = { "HERCULES_TOP_FIGHTERS", 
						    "HERCULES_FIGHTING_PIT_1", 
						    "HERCULES_FIGHTING_PIT_2",
						    "HERCULES_FIGHTING_PIT_3",
						    "HERCULES_FIGHTING_PIT_4",
						    "HERCULES_FIGHTING_PIT_5" };
		
		// Queue order sets run order: six score jobs, then the friends list, then the image
		// request, one at a time.
		for (int i = 0; i < allLbs.Length; ++i)
		{
			CacheScores(true, allLbs[i]);
		}

		CachesFriendList();

        // Queues an image request whose ID list is the local ID alone.
        CachesFriendImages(mUserID);

		// Send analytics event
		AnalyticsEvents.GameCenterLogin();
	}

	/// <summary>
	/// Returns null for leaderboards never passed to CacheScores.
	/// </summary>
	public HdScoreboard GetScoreboard(string leaderboardId)
	{
		HdScoreboard board = null;
		
		mScoreBoards.TryGetValue(leaderboardId, out board);
		
		return board;
	}

	public void CachesFriendList()
	{
		Job job = new JobGetFriends(mFriendsList);
		AddJob(job);
	}

    public void CachesFriendImages(string allIds)
    {
		if( mIsImageRetrievalSupported )
		{
           Job job = new JobGetFriendImgaes(allIds);
           AddJob(job);
        }
    }

    /// <summary>
    /// Does nothing when logged out. One HdWorldRank per leaderboard is reused, and the job carries
    /// mUserID as it stands when the job is queued.
    /// </summary>
    public void CachesWorldRank(string leaderboardGameCenter)
    {
        if (IsLoggedIn())
        {
            HdWorldRank rank = null;
            if(!mWorldRankDict.TryGetValue(leaderboardGameCenter, out rank))
            {
                rank = new HdWorldRank(leaderboardGameCenter);
                mWorldRankDict.Add(leaderboardGameCenter, rank);
            }

            JobGetWorldRank job = new JobGetWorldRank(leaderboardGameCenter, mUserID, rank);
            AddJob(job);
        }
    }

	private void PlayerFailedToAuthenticate(string error)
	{
		AddMessage(string.Format("playerFailedToAuthenticate: {0}", error));
		// Update does nothing in this state; queued jobs stay in mJobQueue but are not dequeued
		// while IsLoggedIn is false.
		mState = eState.AuthenticationFailed;
		mPlayerAuthenticated = false;
		mFriendsList.Clear();

		if (onPlayerLoggedOut != null)
		{
			onPlayerLoggedOut();
		}
	}

	private void PlayerLoggedOut()
	{
		AddMessage("playerLoggedOut");
	    mState = eState.AuthenticationFailed;
		mPlayerAuthenticated = false;
		mFriendsList.Clear();

		if (onPlayerLoggedOut != null)
		{
			onPlayerLoggedOut();
		}
	}

	private void PlayerDataLoaded(List<GameCenterPlayer> players)
	{		
		// The current JobGetFriends fills mFriendsList before the batching below reads it.
		JobGetFriends job = mCurrentJob as JobGetFriends;
		job.ProcessResults(players);

		if (onAllFriendsRetrieved != null)
		{
			onAllFriendsRetrieved(players);
		}
		
        string cacheString = string.Empty;
        // Friend IDs are split into comma-separated batches of five, one image job per batch.
        // Example: 12 friends give two full batches (indices 0 to 4 and 5 to 9) and a remainder of
        // 2, built from the end of the list as index 11, then 10.
        int batchCount = 5;
        int totalInterateCount = mFriendsList.count / batchCount;
        int restCount = mFriendsList.count % batchCount;
        for(int i=0; i<totalInterateCount; i++)
        {
            for(int j=0; j<batchCount; ++j)
            {
                cacheString +=  mFriendsList.FriendList[i*batchCount + j].PlayerId;
                if(j < batchCount-1)
                    cacheString += ",";
            }
            CachesFriendImages(cacheString);
            cacheString = string.Empty;
        }

        cacheString = string.Empty;
        for(int k=0; k<restCount; ++k)
        {
            cacheString +=  mFriendsList.FriendList[mFriendsList.FriendList.Count-1-k].PlayerId;
            if(k < restCount-1)
                cacheString += ",";
        }

        // Skipped when the friend count is a multiple of five.
        if(!string.IsNullOrEmpty(cacheString))
            CachesFriendImages(cacheString);
	}

	private void LoadPlayerDataFailed(string error)
	{
		AddMessage("load Player Data Failed.");
		JobGetFriends job = mCurrentJob as JobGetFriends;
		// Passing null finishes the job and leaves the cached friends list as it was.
		job.ProcessResults(null);
	}

	private void CategoriesLoaded (List<GameCenterLeaderboard> leaderboards)
	{
		AddMessage("categoriesLoaded");
		JobGetAllLeaderboards job = mCurrentJob as JobGetAllLeaderboards;
		job.ProcessResults(leaderboards);
	
		// Listeners get the raw result list, which may be empty.
		if (onAllLeaderboardsRetrieved != null)
		{
			onAllLeaderboardsRetrieved(leaderboards);
		}
	}

	private void LoadCategoryTitlesFailed (string error)
	{
		AddMessage("loadCategoryTitlesFailed");
		JobGetAllLeaderboards job = mCurrentJob as JobGetAllLeaderboards;
		job.ProcessResults(null);

		if (onAllLeaderboardsRetrieved != null)
		{
			onAllLeaderboardsRetrieved(null);
		}
	}

    /// <summary>
    /// Expects a JSON array of objects; if several objects carry rank or score, the last one wins.
    /// Example: [{"rank":"12","score":"3400"}] sets mCurrentRank to "12" and calls back with 12 and
    /// 3400.
    /// </summary>
    private void PlayerWorldRankReceived(string jsonString)
    {
        string score = string.Empty;
        string rank = string.Empty;
        if(jsonString != string.Empty)
        {
            ArrayList arrayList = MiniJsonExtensions.arrayListFromJson(jsonString);
            if (arrayList.Count > 0)
            {
                foreach (Hashtable dictionaryInArray in arrayList)
                {
                    if (null != dictionaryInArray["score"])
                    {
                        score = dictionaryInArray["score"] as string;
                    }
                    if (null != dictionaryInArray["rank"])
                    {
                        rank = dictionaryInArray["rank"] as string;
                    }
                }
            }

            // mCurrentRank changes only when rank and score are both present and neither is "-1".
            if (rank!=string.Empty && rank != "-1" &&
                score!=string.Empty && score != "-1")
            {
                mCurrentRank = rank;
            }
        }

        JobGetWorldRank job = mCurrentJob as JobGetWorldRank;
		// The job gets mCurrentRank, which may come from an earlier response, together with this
		// response's score.
		if ( job != null )
			job.ProcessResults(mCurrentRank, score);

        int r,s;
        // A rank that does not parse is reported as -1, and a score that does not parse as 0; as
        // string yields null for non-string JSON values, which also fails to parse.
        if (!int.TryParse(rank, out r))
        {
            r = -1;
        }

        if (!int.TryParse(score, out s))
        {
            s = 0;
        }
			
		if(onWorldRankReceived != null)
		{
       	     onWorldRankReceived(r, s);
		}
    }

	private void ScoresLoaded (List<GameCenterScore> scores) 
	{
		AddMessage("ScoresLoaded.");

		// A response with no current job, or with a job of another type current, is ignored.
		if (mCurrentJob == null)
		{
			AddMessage("ScoresLoaded no current job");
			return;
		}

		JobGetScores job = mCurrentJob as JobGetScores;
		if (job == null)
		{
			AddMessage("ScoresLoaded wrong job type.");
			return;
		}

		job.ProcessResults(scores);

		// Results are reported only after CacheScoresFromStarting has been cleared.
		if(!mCacheScoresFromStarting && onScoreRetrieved != null)
		{
			onScoreRetrieved(mScoreBoards);
		}
	}

	private void RetrieveScoresFailed (string error) 
	{
		AddMessage("retrieveScoresFailed.");
		if (mCurrentJob == null)
		{
			return;
		}

		JobGetScores job = mCurrentJob as JobGetScores;
		if (job != null)
		{
			job.SetState(Job.eState.Finished);
		}

		// Failure is reported even during startup caching, with a null dictionary.
		if (onScoreRetrieved != null)
		{
			onScoreRetrieved(null);
		}
	}

	private void RetrieveScoresForPlayerIdFailed(string error)
	{
		AddMessage("retrieveScoresForPlayerIdFailed: ");
		
		JobGetScores job = mCurrentJob as JobGetScores;
		job.SetState(Job.eState.Finished);
	}

	private void ScoresForPlayerIdLoaded(List<GameCenterScore> scores) 
	{
		// Only logs; no job is finished here.
		AddMessage("scoresForPlayerIdLoaded");
	}

	private void ReportScoreFinished(string category)
	{
		AddMessage("reportScoreFinished for category: " + category);
		// Only a current JobReportScore is finished; the category is used only in the message.
		JobReportScore job = mCurrentJob as JobReportScore;
		if (job != null)
		{
			job.ProcessResults(true);
		}
	}

	private void ReportScoreFailed(string error)
	{
		AddMessage("reportScoreFailed: ");
		JobReportScore job = mCurrentJob as JobReportScore;
		if (job != null)
		{
			job.ProcessResults(false);
		}
	}

	private void ResetAchievementsFinished()
	{
		AddMessage("resetAchievmenetsFinished");
	}

	private void ResetAchievementsFailed(string error)
	{
		AddMessage("resetAchievementsFailed: ");
	}

	private void OnImageReceived(string error)
	{
		// A current image job is finished whatever the error string holds.
		JobGetFriendImgaes job = mCurrentJob as JobGetFriendImgaes;
		if(job != null)
		{
			job.ProcessResults();
		}

		if(string.IsNullOrEmpty(error))
		{
			mIsImagesRetrieved = false;
		}
		else
		{
			mIsImagesRetrieved = true;
		}
	}
}
