using System.Collections.Generic;

/// <summary>
/// Purely to represent the different analytics categories available.
/// </summary>
public static class Analytics
{
    /// <summary>
    /// The list of different analytics categories we will be tracking.
    /// </summary>
    public enum Category
    {
        /// <summary>
        /// Anything to do with the App - Start, Crash, etc
        /// </summary>
        APP,

        /// <summary>
        /// Anything to do with In App Purchase
        /// </summary>
        IAP,

        /// <summary>
        /// Something to do with the round economy, like getting and losing HC and SC
        /// </summary>
        ECO,

        /// <summary>
        /// Anything to do with progression, such as Mission Start & End, Quit, Tutorial Complete, etc.
        /// </summary>
        PROG,

        /// <summary>
        /// Anything to do with Game Center or Challenge Services
        /// </summary>
        SOCIAL,

        /// <summary>
        /// Any advert we show
        /// </summary>
        AD,

        /// <summary>
        /// Push Messages from the User to us
        /// </summary>
        PUSH,

        /// <summary>
        /// Navigation around the FrontEnd (how long between page clicks, how long to enter the store, etc)
        /// </summary>
        NAV,

        /// <summary>
        /// Acquisition sources
        /// </summary>
        ACQ
    }

    /// <summary>
    /// List of events that we will record.
    /// </summary>
    public enum Evt
    {
        /// <summary>
        /// Unneeded event that can be used for testing purposes
        /// </summary>
        TEST,

        /// <summary>
        /// Power on of the app, and loading to splash screen
        /// </summary>
        APP_START,

        /// <summary>
        /// If the app crashes, we record the event here
        /// </summary>
        APP_CRASH,

        /// <summary>
        /// When the user clicks the 'Add Currency' button within the main App UI
        /// </summary>
        IAP_ADD_CURRENCY_CLICKED,

        /// <summary>
        /// When the user clicks on an appropriate in App Purchase button
        /// </summary>
        IAP_PURCHASE_CLICKED,

        /// <summary>
        /// When the user cancels the purchase (either straight away, or after entering the Apple PW etc)
        /// </summary>
        IAP_CANCEL_CLICKED,

        /// <summary>
        /// If the App Store rejects our purchase request
        /// </summary>
        IAP_FAIL,

        /// <summary>
        /// If a purchase succeeds, we record it here ... they can be tied back to the 'purchase clicked' above
        /// </summary>
        IAP_SUCCESS,

        /// <summary>
        /// Where have HCs come from (total amount in the 'Parameters')
        /// </summary>
        HC_SOURCE,

        /// <summary>
        /// What do people spend their HCs on (total amount in the 'Parameters')
        /// </summary>
        HC_SINK,

        /// <summary>
        /// Where have SCs come from (total amount in the 'Parameters')
        /// </summary>
        SC_SOURCE,

        /// <summary>
        /// What do people spend their SCs on (total amount in the 'Parameters')
        /// </summary>
        SC_SINK,

        /// <summary>
        /// Denotes the start of the user session
        /// </summary>
        SESSION_START,

        /// <summary>
        /// Denotes that this user session has ended
        /// </summary>
        SESSION_STOP,

        /// <summary>
        /// Record when they start a mission, record no-retries, etc!
        /// </summary>
        MISSION_STARTED,

        /// <summary>
        /// Record when the player fails a mission
        /// </summary>
        MISSION_FAILED,

        /// <summary>
        /// Record when the player quits a mission
        /// </summary>
        MISSION_QUIT,

        /// <summary>
        /// Record when the player completes a mission
        /// </summary>
        MISSION_COMPLETED,

        /// <summary>
        /// Record when the player completes a tutorial step (no stats, just how long it took for the step)
        /// </summary>
        TUTORIAL_STEP_COMPLETED,

        /// <summary>
        /// If the player completes the entire tutorial, record that as a separate event to a tutorial step complete
        /// </summary>
        TUTORIAL_COMPLETED,

        /// <summary>
        /// Simple navigation on the UI ... when we hit main screen
        /// </summary>
        ENTERED_MAIN_SCREEN,

        /// <summary>
        /// When the player enters the Rewards page within the UI
        /// </summary>
        ENTERED_REWARDS,

        /// <summary>
        /// When the player enters the Challenges page within the UI
        /// </summary>
        ENTERED_CHALLENGES,

        /// <summary>
        /// When the player enters the Social page within the UI
        /// </summary>
        ENTERED_SOCIAL,

        /// <summary>
        /// When the player enters the More Games page within the UI
        /// </summary>
        ENTERED_MORE_GAMES,

        /// <summary>
        /// When the player enters the Store page within the UI
        /// </summary>
        ENTERED_STORE,

        /// <summary>
        /// If the cut-scene is not 'completed' but skipped, we record that here
        /// </summary>
        SKIPPED_CUT_SCENE,

        /// <summary>
        /// PIT Started Event
        /// </summary>
        PIT_STARTED,

        /// <summary>
        /// PIT Finished Event
        /// </summary>
        PIT_FINISHED,

        /// <summary>
        /// GameCenter Login Event
        /// </summary>
        GAME_CENTER_LOGIN
    }

    static bool msInitialised = false;

    /// <summary>
    /// Marks analytics as initialised.
    /// </summary>
    public static void Initialise()
    {
        msInitialised = true;
    }

    public static void Log(Category st1, Evt st2, string st3, string name, int? val, int? level)
    {
       Log(st1, st2, st3, name, val, level, CreateDict());
    }

    public static void Log(Category st1, Evt st2, string st3, string name, int? val, int? level, Dictionary<string, object> data)
    {
        Singleton<HdAnalytics>.Instance.Log(st1.ToString(), st2.ToString(), st3, name, val, level, data);
    }

    public static Dictionary<string, object> CreateDict()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        return dict;
    }
}
