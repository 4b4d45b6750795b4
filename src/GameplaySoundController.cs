/*
 * Loads clip names for match stingers and interface sounds from an XML text asset, then plays them
 * when its event methods are called. OnDataLoaded must run before any event method, because until
 * then the name fields are null and the lists are empty. Interface sounds pass a stored name
 * straight to SoundManager. Stingers go through a coroutine started on Main, which can wait for a
 * delay and plays only inside the fight scene. Destroy empties the stored names and lists and
 * releases the bundle handle.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class GameplaySoundController
{
    /// <summary>
    /// Each single-clip field takes the inner text of the first child of its XML element. It stays
    /// unchanged when that element is missing or has no children.
    /// </summary>
    private string mStingerFailure;
    private string mStingerLevelUp;
    private string mStingerVictory;
    private string mStingerComboFailure;
    /// <summary>
    /// List fields are created in the constructor and never set to null afterwards, so the play
    /// methods check Count rather than null.
    /// </summary>
    private List<string> mStingerComboSuccess;
    private List<string> mStingerEnemyComboSuccess;
    private string mStingerFinishingMove;
    private string mStingerChallengeScreen;
    private string mPauseClip;
    private string mUnpauseClip;
    private string mScreenFlash;
    private string mTagInOutClip;
    private string mEnergyUsedClip;
    private string mVictoryDefeatPopup;
    private string mComboButtonPress;
    private string mFightButtonPress;
    private string mPurchaseSuccess;
    private string mEquippedItem;
    private string mLoading;
    private string mButtonClick;
    private string mTimerTick;
    private List<string> mUIUpgradeSound;

    /// <summary>
    /// A new handle is created on every OnDataLoaded call, and Destroy releases the handle it holds
    /// at that time.
    /// </summary>
    protected BundleHandle mBundleHandle;


    /// <summary>
    /// Only the lists need creating here. The null assignments repeat the default that reference
    /// fields already have.
    /// </summary>
    public GameplaySoundController()
    {
        mPauseClip = null;
        mUnpauseClip = null;
        mScreenFlash = null;
        mVictoryDefeatPopup = null;
        mComboButtonPress = null;
        mStingerComboSuccess = new List<string>();
        mStingerEnemyComboSuccess = new List<string>();
        mUIUpgradeSound = new List<string>();
    }

    /// <summary>
    /// The data must be a TextAsset. The gameEvents section is read here, and the same
    /// defaultaudioEvents root is then passed to LoadUISounds, so UIsounds must sit beside
    /// gameEvents and not inside it.
    /// </summary>
    public void OnDataLoaded(System.Object data, string assetPath, string assetId)
    {
        mBundleHandle = new BundleHandle("GameplaySoundController");

        TextAsset asset = data as TextAsset;
        HdXmlReader reader = new HdXmlReader(asset, assetPath);
        XmlDocument doc = reader.GetDoc();

        XmlNode root = HdXmlUtils.GetChild(doc, "defaultaudioEvents");
        XmlNode rootEvents = HdXmlUtils.GetChild(root, "gameEvents");
        XmlNode nodeEvent = null;
        // Only the first child of the element is read, so any further children are ignored.
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerFailure");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerFailure = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerLevelUp");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerLevelUp = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerVictory");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerVictory = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerComboFail");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerComboFailure = child.InnerText;
        }

        nodeEvent = null;
        // Every child becomes one entry, in document order. The order matters because
        // OnComboSuccess picks an entry by index. A second load appends to these lists without
        // clearing them first.
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerComboSuccess");
        if (nodeEvent != null)
        {
            for (XmlNode child = nodeEvent.FirstChild; child != null; child = child.NextSibling)
            {
                mStingerComboSuccess.Add(child.InnerText);
            }
        }

        nodeEvent = null;
        // Enemy combo stingers are picked at random, so their order here does not affect which one
        // plays.
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerEnemyComboSuccess");
        if (nodeEvent != null)
        {
            for (XmlNode child = nodeEvent.FirstChild; child != null; child = child.NextSibling)
            {
                mStingerEnemyComboSuccess.Add(child.InnerText);
            }
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerFinishingMove");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerFinishingMove = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "stingerChallengeScreen");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mStingerChallengeScreen = child.InnerText;
        }
        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "pause");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mPauseClip = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "unpause");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mUnpauseClip = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "screenFlash");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mScreenFlash = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "victoryDefeatPopUp");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mVictoryDefeatPopup = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(rootEvents, "tag_in_out");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mTagInOutClip = child.InnerText;
        }


        //UI SOUNDS
        nodeEvent = null;
        // UI sounds are looked up under the document root, not under gameEvents.
        LoadUISounds(root);
    }

    /// <summary>
    /// Uses the same first-child rule as the game events, applied to the UIsounds element.
    /// </summary>
    private void LoadUISounds(XmlNode rootNode)
    {
        XmlNode node = HdXmlUtils.GetChild(rootNode, "UIsounds");
        XmlNode nodeEvent = HdXmlUtils.GetChild(node, "comboPressDown");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mComboButtonPress = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "fight");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mFightButtonPress = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "purchase");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mPurchaseSuccess = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "equipped");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mEquippedItem = child.InnerText;
        }


        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "loading");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mLoading = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "confirmation");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mButtonClick = child.InnerText;
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "timerTick");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mTimerTick = child.InnerText;
        }


        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "UI_upgrade_sounds");
        if (nodeEvent != null)
        {
            for (XmlNode child = nodeEvent.FirstChild; child != null; child = child.NextSibling)
            {
                // Only children named clips are kept here, while the stinger lists above take
                // every child of their element.
                if (child.Name == "clips")
                    mUIUpgradeSound.Add(child.InnerText);
            }
        }

        nodeEvent = null;
        nodeEvent = HdXmlUtils.GetChild(node, "energy_consumed");
        if (nodeEvent != null && nodeEvent.FirstChild != null)
        {
            XmlNode child = nodeEvent.FirstChild;
            mEnergyUsedClip = child.InnerText;
        }

        nodeEvent = null;
    }

    /// <summary>
    /// The null check on the handle means a second call releases nothing more. The lists are
    /// emptied, so the random and indexed picks fall back to their Count checks and play nothing.
    /// </summary>
    public void Destroy()
    {
        mPauseClip = null;
        mUnpauseClip = null;
        mScreenFlash = null;
        mVictoryDefeatPopup = null;
        mComboButtonPress = null;
        mFightButtonPress = null;
        mPurchaseSuccess = null;
        mEquippedItem = null;
        mLoading = null;
        mButtonClick = null;
        mTimerTick = null;
        mTagInOutClip = null;
        mEnergyUsedClip = null;
        mStingerComboSuccess.Clear();
        mStingerEnemyComboSuccess.Clear();
        mUIUpgradeSound.Clear();

        if (mBundleHandle != null)
        {
            mBundleHandle.Release();
            mBundleHandle = null;
        }
    }
    /// <summary>
    /// This class is not a MonoBehaviour and cannot run coroutines itself, so stingers are started
    /// on Main's coroutine runner.
    /// </summary>
    public void OnPlayerVictory()
    {
        Main.Instance.StartCoroutine( StartPlayingStinger(mStingerVictory));
    }

    public void OnPlayerDefeat()
    {
        Main.Instance.StartCoroutine(StartPlayingStinger(mStingerFailure));
    }

    public void OnPlayerLevelUp()
    {
        Main.Instance.StartCoroutine(StartPlayingStinger(mStingerLevelUp));
    }

    public void OnComboFailure()
    {
        Main.Instance.StartCoroutine(StartPlayingStinger(mStingerComboFailure));
    }

    public void OnComboSuccess()
    {
        if (mStingerComboSuccess.Count > 0)
        {
            // The multiplier is truncated to an int, and any index past the end falls back to the
            // first clip. For example, 2.7 gives 2, which plays the third clip when three are
            // loaded but falls back to clip 0 when only two are loaded.
            int index = (int)CombatController.Instance.EnemyControllerWrapper.StateVulnerable.AttackCountMultiplier;
            index = (index >= mStingerComboSuccess.Count) ? 0 : index;
			// This stinger waits 0.5 seconds before playing.
			Main.Instance.StartCoroutine(StartPlayingStinger(mStingerComboSuccess[index], 0.5f));
        }
    }

    public void OnEnemyComboSuccess()
    {
        if (mStingerEnemyComboSuccess.Count > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so every index from 0 to
            // Count - 1 can come out.
            int id = Random.Range(0, mStingerEnemyComboSuccess.Count);
            Main.Instance.StartCoroutine(StartPlayingStinger(mStingerEnemyComboSuccess[id]));
        }
    }

    public void OnFinishgingMove()
    {
        Main.Instance.StartCoroutine(StartPlayingStinger(mStingerFinishingMove));
    }

    /// <summary>
    /// Interface sounds play at once and skip the fight-scene check that stingers go through.
    /// </summary>
    public void OnPause()
    {
        SoundManager.Instance.PlaySoundEffect(mPauseClip);
    }

    public void OnUnpause()
    {
        SoundManager.Instance.PlaySoundEffect(mUnpauseClip);
    }

    public void OnScreenFlash()
    {
        SoundManager.Instance.PlaySoundEffect(mScreenFlash);
    }

    public void OnTagInOut()
    {
        SoundManager.Instance.PlaySoundEffect(mTagInOutClip);
    }

    public void OnEnergyConsumed()
    {
        SoundManager.Instance.PlaySoundEffect(mEnergyUsedClip);
    }

    public void OnResultScreen()
    {
        SoundManager.Instance.PlaySoundEffect(mVictoryDefeatPopup);
    }

    public void OnComboButtonPress()
    {
        SoundManager.Instance.PlaySoundEffect(mComboButtonPress);
    }

    public void OnFightButtonPress()
    {
        SoundManager.Instance.PlaySoundEffect(mFightButtonPress);
    }
    public void OnChallengeScreen()
    {
        Main.Instance.StartCoroutine(StartPlayingStinger(mStingerChallengeScreen));
    }
    public void OnPurchaseSuccess()
    {
        SoundManager.Instance.PlaySoundEffect(mPurchaseSuccess);
    }

    public void OnEquipItem()
    {
        SoundManager.Instance.PlaySoundEffect(mEquippedItem);
    }

    public void OnLoadingScreen()
    {
        SoundManager.Instance.PlaySoundEffect(mLoading);
    }

    public void OnButtonClick()
    {
        SoundManager.Instance.PlaySoundEffect(mButtonClick);
    }

    public void OnTimerTick()
    {
        SoundManager.Instance.PlaySoundEffect(mTimerTick);
    }

    public void OnItemUpgrade()
    {
        if (mUIUpgradeSound.Count > 0)
        {
            int id = Random.Range(0, mUIUpgradeSound.Count);
            SoundManager.Instance.PlaySoundEffect(mUIUpgradeSound[id]);
        }
    }

    /// <summary>
    /// The game mode is checked after the optional wait. A stinger scheduled just before the fight
    /// scene ends is therefore logged and dropped instead of played.
    /// </summary>
    IEnumerator StartPlayingStinger(string clipName , float delay = 0.0f)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        if (Main.Instance.CurrentGameMode !=  null)
        {
            if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
            {
                SoundManager.Instance.PlayStingerSound(clipName);
            }
            else
            {
            	HdDebug.Log("Error : Could not play stinger, current game mode is not fight scene.");
            }
        }
        else
        {
        	HdDebug.Log("Error : Could not play stinger, current game mode is null.");
        }
    }
}
