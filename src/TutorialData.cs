/*
 * Parses one tutorial definition from XML into start conditions, finish conditions and an ordered
 * list of steps. Each step holds six lists: events and conditions for its phases, read from
 * optional child sections. Child element names are matched against the eCondition or eEventType
 * members, and elements with unmatched names are dropped. Tutorial walks a step's lists in a fixed
 * order: start events, wait conditions, on-condition events, user conditions with on-user events
 * when there are any, then end conditions. It repeats a step RepeatCount times before moving to
 * the next step.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class TutorialData
{
    public delegate void TutorialEvent(string arg);

    /// <summary>
    /// Tutorial.ShowUIButtons compares these member names as strings against the XML button list,
    /// so renaming a member changes which entries reach it. The entry "All" there activates every
    /// registered button.
    /// </summary>
    public enum UIButtons
    {
        Pause,
        Block,
        Combo,
        PlayerButtons,
        StoryButton,
        MercenaryButton,
        FightingPitButton,
        Count
    }

    /// <summary>
    /// An element in a condition section keeps its place only if its name matches one of these
    /// members exactly.
    /// </summary>
    public enum eCondition
    {
        CombatInProgress,
        EnemyAttackAnimState,
        EnemyState,
        PlayerState,
        WaitTime,
        MultipleHeroesSelected,
        MultipleHeroesUnlocked,
        PlayerLowHealthOrStamina,
        EnemyHealthPercentage,
        CheckParryCount,
        CompletedBattle,
        ItemPurchased,
        ItemUpgradePurchased,
        IsShowingCutScene,
        IsPopupPresent,
        IsComboFull,
        IsSelectedPlayer,
        CombatState,
		GameMode,
		MissionType,
		MenuScreen,
		IsPlayerSwapped,
        IsAnyUpgradeDone,
        ButtonPressed,
        ButtonReleased,
        Scratch,
        Count
    }

    /// <summary>
    /// Event elements map onto these members by name. For example, &lt;ShowHint&gt;Tap
    /// here&lt;/ShowHint&gt; becomes an EventItem of type ShowHint with args "Tap here".
    /// </summary>
    public enum eEventType
    {
        EnableButtons,
        DisableButtons,
        ShowButtons,
        EnableScratch,
        ShowHint,
        ShowHintOkButton,
        HideHint,
        ShowAttackHint,
        HideAttackHint,
        ShowHandHint,
        HideHandHint,
        ShowHandHintDrag,
        PauseFight,
        ResumeFight,
        EnemyChangeStageCombo,
        SetEnemyStamina,
        SetEnemyState,
        SetPlayerState,
        FillCombo,
        GoToMenuState,
        ForceFinishStep,
        EnableStageVariation,
		CheckForParryTutorialSuccess,
		SkipHeroSelection,
		SetPlayerGodMode,
		SetEnemyGodMode,
		EnableStoreItemButtons,
		StartHeliosEffect,
		StopHeliosEffect,
        GiveRequiredCurrencyForItem,
        InitGameCenter,
        SetSelectedHero,
        TutorialFinished,
        StartIntroCutScene,
        Count
    };

    /// <summary>
    /// args holds the element's InnerXml as raw text, so any nested markup reaches the condition
    /// checker as a string.
    /// </summary>
    public struct Condition
    {
        public eCondition type;
        public string args;

        public Condition(eCondition type, string args)
        {
            this.type = type;
            this.args = args;
        }
    }

    public struct EventItem
    {
        public eEventType type;
        public string args;

        public EventItem(eEventType type, string args)
        {
            this.type = type;
            this.args = args;
        }
    }

    /// <summary>
    /// One step, built from one child of the steps element; its position in Steps is the index that
    /// Tutorial.GotoStep uses.
    /// </summary>
    public class TutorialStep
    {
        private string mName;

        private List<EventItem> mStartEvents;
        private List<Condition> mConditions;

        private List<EventItem> mOnConditionsEvents;
        private List<Condition> mUserConditions;

        private List<EventItem> mOnUserEvents;
        private List<Condition> mEndConditions;

        /// <summary>
        /// Read with 1 as the fallback. Tutorial.FinishStep replays the step while the play count
        /// is below this value. With 3, the count goes 1, 2, 3 and then the next step starts.
        /// </summary>
        private int mRepeatCount;
        /// <summary>
        /// Tutorial.Update does nothing while the running game mode differs from this value or its
        /// assets are still loading.
        /// </summary>
        private GameMode.eMode mGameMode;
        private bool mCanIgnoreGameMode;
        private bool mIgnoreTime;
        /// <summary>
        /// When this is false, Tutorial.OnUserAction treats Scratch actions in the WaitForUser
        /// phase as handled without checking them.
        /// </summary>
        private bool mIsScratchTutorial;

        public TutorialStep(System.Xml.XmlNode node)
        {
            mStartEvents = new List<EventItem>();
            mConditions = new List<Condition>();
            mOnConditionsEvents = new List<EventItem>();
            mUserConditions = new List<Condition>();
            mOnUserEvents = new List<EventItem>();
            // Every list is created before parsing, so an absent section leaves an empty list
            // rather than null; Tutorial reads UserConditions.Count directly.
            mEndConditions = new List<Condition>();

            mName = HdXmlUtils.GetString(node, "name");
            mCanIgnoreGameMode = HdXmlUtils.GetBool(node, "can_ignore_mode");
            mIgnoreTime = HdXmlUtils.GetBool(node, "ignore_time");
            mIsScratchTutorial = HdXmlUtils.GetBool(node, "scratch");
            string gameMode = HdXmlUtils.GetString(node, "game_mode");
            // Parsing continues whether or not the game mode name matches a member.
            if (!HdUtils.stringToEnum(gameMode, out mGameMode))
            {
            }

            // Each of the six sections is optional, and an absent one adds nothing.
            XmlNode startEvents = node["start_events"];
            if (startEvents != null)
            {
                for (XmlNode item = startEvents.FirstChild; item != null; item = item.NextSibling)
                {
                    eEventType type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mStartEvents.Add(new EventItem(type, item.InnerXml));
                }
            }

            XmlNode waitConditions = node["wait_conditions"];
            if (waitConditions != null)
            {
                for (XmlNode item = waitConditions.FirstChild; item != null; item = item.NextSibling)
                {
                    eCondition type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mConditions.Add(new Condition(type, item.InnerXml));
                }
            }

            XmlNode onConditionEvents = node["on_condition_events"];
            if (onConditionEvents != null)
            {
                for (XmlNode item = onConditionEvents.FirstChild; item != null; item = item.NextSibling)
                {
                    eEventType type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mOnConditionsEvents.Add(new EventItem(type, item.InnerXml));
                }
            }

            // If this section yields no entries, Tutorial skips WaitForUser and goes from the wait
            // conditions straight to End.
            XmlNode userConditions = node["user_conditions"];
            if (userConditions != null)
            {
                for (XmlNode item = userConditions.FirstChild; item != null; item = item.NextSibling)
                {
                    eCondition type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mUserConditions.Add(new Condition(type, item.InnerXml));
                }
            }

            XmlNode onUserEvent = node["on_user_events"];
            if (onUserEvent != null)
            {
                for (XmlNode item = onUserEvent.FirstChild; item != null; item = item.NextSibling)
                {
                    eEventType type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mOnUserEvents.Add(new EventItem(type, item.InnerXml));
                }
            }


            // Tutorial checks these on each Update while in End, and calls FinishStep once they
            // pass.
            XmlNode endConditions = node["end_conditions"];
            if (endConditions != null)
            {
                for (XmlNode item = endConditions.FirstChild; item != null; item = item.NextSibling)
                {
                    eCondition type;
                    if (!HdUtils.stringToEnum(item.Name, out type))
                    {
                        continue;
                    }

                    mEndConditions.Add(new Condition(type, item.InnerXml));
                }
            }

            // Read last, after every section has been parsed.
            mRepeatCount = HdXmlUtils.GetInt(node, "repeat_count", 1);
        }

        public string Name
        {
            get { return mName; }

        }

        public GameMode.eMode GameMode
        {
            get { return mGameMode;}
        }

        /// <summary>
        /// The getters return the step's own lists, so a caller that adds or removes entries
        /// changes the step itself.
        /// </summary>
        public List<EventItem> StartEvents
        {
            get { return mStartEvents; }
        }

        public List<Condition> Conditions
        {
            get { return mConditions; }
        }

        public List<EventItem> OnConditionsEvents
        {
            get { return mOnConditionsEvents; }
        }

        public List<Condition> UserConditions
        {
            get { return mUserConditions; }
        }

        public List<EventItem> OnUserEvents
        {
            get { return mOnUserEvents; }
        }

        public List<Condition> EndConditions
        {
            get { return mEndConditions; }
        }

        public int RepeatCount
        {
            get { return mRepeatCount; }

        }

        public bool CanIgnoreGameMode
        {
            get { return mCanIgnoreGameMode; }
        }

        public bool IgnoreTime
        {
            get { return mIgnoreTime; }
        }

        public bool IsScratchTutorial
        {
            get { return mIsScratchTutorial; }
        }
    }

    private string mName;
    private eMissionType mMissionType;
    private List<TutorialStep> mSteps;
    private List<Condition> mStartConditions;
    private List<Condition> mFinishConditions;

    public TutorialData(System.Xml.XmlNode node)
    {
        mName = HdXmlUtils.GetString(node, "name");
        // The mission type falls back to "StoryMission" when the key is absent, and the result of
        // the enum parse is not checked here.
        HdUtils.stringToEnum(HdXmlUtils.GetString(node, "mission_type", "StoryMission"), out mMissionType);

        // Conditions that must be meet to start tutorial
        mStartConditions = new List<Condition>();
        // Tutorial.CanStart checks these conditions before the tutorial begins.
        XmlNode startConditions = node["start_conditions"];
        if (startConditions != null)
        {
            for (XmlNode item = startConditions.FirstChild; item != null; item = item.NextSibling)
            {
                eCondition type;
                if (!HdUtils.stringToEnum(item.Name, out type))
                {
                    continue;
                }

                mStartConditions.Add(new Condition(type, item.InnerXml)); 
            }
        }

        // Tutorial.IsFinishedByChance consults these only when the list is non-empty, so an empty
        // section means the tutorial never ends this way.
        mFinishConditions = new List<Condition>();
        XmlNode endConditions = node["finish_conditions"];
        if (endConditions != null)
        {
            for (XmlNode item = endConditions.FirstChild; item != null; item = item.NextSibling)
            {
                eCondition type;
                if (!HdUtils.stringToEnum(item.Name, out type))
                {
                    continue;
                }

                mFinishConditions.Add(new Condition(type, item.InnerXml));
            }
        }

        // Actual steps
        mSteps = new List<TutorialStep>();
        // The steps element is required, because its FirstChild is read without a null check.
        // Tutorial sets IsFinished once the step index reaches Steps.Count.
        XmlNode steps = node["steps"];
        for (XmlNode item = steps.FirstChild; item != null; item = item.NextSibling)
        {
            mSteps.Add(new TutorialStep(item));
        }
    }

    public string Name
    {
        get { return mName; }
    }
  
    public List<TutorialStep> Steps
    {
        get { return mSteps; }
    }

    public List<Condition> StartConditions
    {
        get { return mStartConditions; }
    }

    public List<Condition> FinishConditions
    {
        get { return mFinishConditions; }
    }

	public eMissionType MissionType
	{
		get { return mMissionType; }
	}
}
