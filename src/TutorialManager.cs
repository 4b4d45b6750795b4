/*
 * Runs an ordered chain of tutorial steps plus two on-demand ones, and keeps progress as XML
 * inside the player profile. LoadFromProfile restores the finished names and the step index, then
 * loads the config asynchronously, and OnDataLoaded fills the ordered step list. Start builds the
 * current Tutorial from that list, so if it runs before the parse, the list is empty and the
 * tutorial counts as completed. Each frame, Update either tries to start the current step or ticks
 * it, and calls EndTutorial once it finishes. Steps call the hint and hand-icon methods; a pause
 * hint freezes both stepping and combat until OK is pressed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class TutorialManager : Singleton<TutorialManager>
{
	public TutorialManager()
	{
		mBasicTutorialCompleted = false;
		mIsEnabled = false;
		mIsStarting = false;
		mCurrentTutorialIndex = 0;
		mCurrentTutorial = null;
		mFinishedTutorials = new List<string>();
		mTutorialList = new List<TutorialData>();
	}

	public void LoadFromProfile(XmlNode node)
	{
		// Resets first, so a null node leaves a fresh state of index 0 with nothing finished;
		// mIsAnyUpgradeDone keeps its previous value in that case.
		mFinishedTutorials.Clear();
		mCurrentTutorialIndex = 0;
		if (node != null)
		{
			mCurrentTutorialIndex = HdXmlUtils.GetInt(node, "current_tutorial_index", 0);
			mIsAnyUpgradeDone = HdXmlUtils.GetBool(node, "is_upgrade_done", false);
			if (node["finished"] != null)
			{
				XmlNode firstChild = node["finished"].FirstChild;
				for (; firstChild != null; firstChild = firstChild.NextSibling)
				{
					mFinishedTutorials.Add(firstChild.InnerXml);
				}
			}
		}

		// Asynchronous: mTutorialList stays as it was until OnDataLoaded runs.
		BundleManager.Instance.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/Tutorial.xml"), OnDataLoaded, BundleJob.AssetType.Config);
	}

	public XmlNode CreateNode(XmlDocument doc)
	{
		// Element names must match those read in LoadFromProfile, or saved progress is lost on the
		// next load.
		XmlNode tutorialsNode = doc.CreateElement("tutorials");

		XmlNode indexNode = doc.CreateElement("current_tutorial_index");
		indexNode.InnerXml = mCurrentTutorialIndex.ToString();
		tutorialsNode.AppendChild(indexNode);
		XmlNode upgradeDoneNode = doc.CreateElement("is_upgrade_done");
		upgradeDoneNode.InnerXml = mIsAnyUpgradeDone.ToString();
		tutorialsNode.AppendChild(upgradeDoneNode);
		XmlNode finishedNode = doc.CreateElement("finished");
		for (int i = 0; i < mFinishedTutorials.Count; i++)
		{
			XmlNode tutorialNode = doc.CreateElement("tutorial");
			tutorialNode.InnerXml = mFinishedTutorials[i];
			finishedNode.AppendChild(tutorialNode);
		}

		tutorialsNode.AppendChild(finishedNode);
		return tutorialsNode;
	}

	public TutorialData GetDataByName(string name)
	{
		foreach (TutorialData tutorialData in mTutorialList)
		{
			if (tutorialData.Name == name)
			{
				return tutorialData;
			}
		}

		return null;
	}

	public void EndTutorial()
	{
		// Runs for whichever Tutorial is current, including a conditional one started by
		// CheckForConditionalTutorial, and advances the index only for a linear step.
		mFinishedTutorials.Add(mCurrentTutorial.Data.Name);
		if (mCurrentTutorial.Data != mTagTutorial && mCurrentTutorial.Data != mHeroSelectionTutorial)
		{
			mCurrentTutorialIndex++;
		}
		// Analytics gets the index after the increment, so finishing step 0 reports 1.
		AnalyticsEvents.TutorialStepCompleted(mCurrentTutorial.Data.Name, mCurrentTutorialIndex);
		if (mCurrentTutorialIndex < mTutorialList.Count)
		{
			mCurrentTutorial = new Tutorial(mTutorialList[mCurrentTutorialIndex]);
		}
		else
		{
			mCurrentTutorial = null;
			mBasicTutorialCompleted = true;
		}

		// Cleared so the next Update goes through CheckCurrentTutoiralStatus and waits for the new
		// step's start condition.
		mIsEnabled = false;
		Main.Instance.playerProfile.Save();
	}

	public void Start()
	{
		mEnabledSettings = Main.Instance.Settings.GetBool("tutorial_enabled");
		if (mCurrentTutorialIndex < mTutorialList.Count && mEnabledSettings.Value)
		{
			if (mCurrentTutorialIndex == 0)
			{
				mIsStarting = true;
			}

			mCurrentTutorial = new Tutorial(mTutorialList[mCurrentTutorialIndex]);
			// Repeats while steps report IsFinishedByChance, so several already-satisfied steps
			// are skipped in one call; it stops when a step is not done or the list runs out.
			for (bool tryAgain = CheckCurrentTutoiralStatus(); tryAgain; tryAgain = CheckCurrentTutoiralStatus())
			{
			}
		}
		else
		{
			mBasicTutorialCompleted = true;
		}
	}

	public void Update(float deltaTime)
	{
		// A null setting means Start has not run yet.
		if (mEnabledSettings == null || !mEnabledSettings.Value || AllTutorialsFinished)
		{
			return;
		}

		// Set only when starting from step 0, so analytics tracks the start once per new player,
		// deferred until a fight scene is active.
		if (mIsStarting)
		{
			GameMode currentGameMode = Main.Instance.CurrentGameMode;
			if (currentGameMode != null && currentGameMode.Mode == GameMode.eMode.FightScene)
			{
				PluginUtils.TrackTutorialStart();
				mIsStarting = false;
			}
		}

		if (!mIsEnabled)
		{
			CheckCurrentTutoiralStatus();
		}
		else
		{
			// A pause hint freezes the step until OnHintOkPressed hides it.
			if (mPauseHintShown)
			{
				return;
			}

			if (!mCurrentTutorial.IsFinished)
			{
				mCurrentTutorial.Update(deltaTime);
			}

			// Checked again after Update so a step that finishes this frame ends in the same
			// frame.
			if (mCurrentTutorial.IsFinished)
			{
				EndTutorial();
			}
		}
	}

	public void CheckForConditionalTutorial(string name)
	{
		if (!AllTutorialsFinished && !mFinishedTutorials.Contains(name))
		{
			TutorialData data = null;
			// Only the two tutorials held apart by ParseObjects can start here; any other name
			// does nothing. Starting one replaces mCurrentTutorial without changing the index.
			if (mTagTutorial.Name == name)
			{
				data = mTagTutorial;
			}
			else if (mHeroSelectionTutorial.Name == name)
			{
				data = mHeroSelectionTutorial;
			}

			if (data == null)
			{
				return;
			}

			if (TutorialUtils.TryCheckingGenericConditions(data.StartConditions))
			{
				mCurrentTutorial = new Tutorial(data);
				mCurrentTutorial.Start();
				mIsEnabled = true;
			}
		}
	}

	public void ShowTextHint(string arg, bool hasOK)
	{
		// Arg is "key" or "key,x,y"; any other field count keeps the default (0,50). For example,
		// "KEY,10,-30" places the hint at (10,-30,-20).
		string[] fields = arg.Split(',');
		float x = 0f;
		float y = 50f;
		string hintKey = fields[0];
		if (fields.Length == 3)
		{
			x = float.Parse(fields[1], CultureInfo.InvariantCulture);
			y = float.Parse(fields[2], CultureInfo.InvariantCulture);
		}

		if (!hasOK)
		{
			Main.Instance.GamePlayUIManager.ShowTutorialHint(hintKey, new Vector3(x, y, -20f));
		}
		else
		{
			Main.Instance.GamePlayUIManager.ShowTutorialHintOk(hintKey, new Vector3(x, y, -20f), OnHintOkPressed);
		}
	}

	public void HideHandIcon()
	{
		if (mHandIcon != null)
		{
			Object.Destroy(mHandIcon);
			mHandIcon = null;
		}
	}

	public void ShowPauseHint(string text)
	{
		Main.Instance.GamePlayUIManager.ShowTutorialHintOk(text, new Vector3(0f, 50f, -20f), OnHintOkPressed);
		// While this flag is set, Update returns before ticking the step.
		mPauseHintShown = true;
		// Combat is paused only if it is running, and HidePauseHint resumes it under the same
		// check.
		if (CombatController.Instance.IsCombatInProgress())
		{
			CombatController.Instance.PausePlayerEnemyControllers();
		}
	}

	public void HidePauseHint()
	{
		Main.Instance.GamePlayUIManager.DestroyTOS();
		mPauseHintShown = false;
		if (CombatController.Instance.IsCombatInProgress())
		{
			CombatController.Instance.ResumePlayerEnemyControllers();
		}
	}

	public void ShowHandIcon(string arg, Transform rootTransform, string handType = "")
	{
		// Arg is "button,rotationZ,offsetX,offsetY"; rotation comes first. For example,
		// "Btn,45,10,20" turns the icon 45 degrees, 10 right and 20 up of the button.
		string[] fields = arg.Split(',');
		GameObject buttonByName = GameUtils.GetButtonByName(rootTransform, fields[0]);
		float z = float.Parse(fields[1], CultureInfo.InvariantCulture);
		float x = float.Parse(fields[2], CultureInfo.InvariantCulture);
		float y = float.Parse(fields[3], CultureInfo.InvariantCulture);
		if (mHandIcon != null)
		{
			Object.Destroy(mHandIcon);
		}

		if (handType == "PlayerIconDrag")
		{
			mHandIcon = Object.Instantiate(Resources.Load("Core/Prefabs/Misc/TutorialHandDragAnim")) as GameObject;
		}
		else
		{
			mHandIcon = Object.Instantiate(Resources.Load("Core/Prefabs/Misc/TutorialHandIcon")) as GameObject;
		}

		// A plain button gets the icon as a sibling, placed in local space. A button with
		// UIDragPanelContents instead gets it under the centre anchor, placed in world space.
		if (buttonByName.GetComponent<UIDragPanelContents>() == null)
		{
			UnityUtils.AddChildAndResetXform(buttonByName.transform.parent.gameObject, mHandIcon);
			mHandIcon.transform.localPosition = buttonByName.transform.localPosition + new Vector3(x, y, -50f);
			mHandIcon.transform.localRotation = Quaternion.Euler(0f, 0f, z);
		}
		else
		{
			UnityUtils.AddChildAndResetXform(Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).gameObject, mHandIcon);
			mHandIcon.transform.position = buttonByName.transform.position + new Vector3(x, y, -50f);
			mHandIcon.transform.rotation = Quaternion.Euler(0f, 0f, z);
		}
	}

	public bool IsFinished(string tutorialName)
	{
		return mFinishedTutorials.Contains(tutorialName);
	}

	public bool IsEnabled
	{
		get
		{
			return mIsEnabled;
		}
	}

	public bool IsCompleted
	{
		get
		{
			// True once any two names are finished, or when tutorials are switched off.
			return mFinishedTutorials.Count >= 2 || !mEnabledSettings.Value;
		}
	}

	public bool IsBasicTutorialCompleted
	{
		get
		{
			return mBasicTutorialCompleted;
		}
	}

	public bool IsAnyUpgradeDone
	{
		get
		{
			return mIsAnyUpgradeDone;
		}
		set
		{
			mIsAnyUpgradeDone = value;
		}
	}

	public Tutorial CurrentTutorial
	{
		get
		{
			return mCurrentTutorial;
		}
	}

	public bool SkipHeroSelction
	{
		get
		{
			return mSkipHeroSelction;
		}
		set
		{
			mSkipHeroSelction = value;
		}
	}

	public bool AllowAchievements
	{
		get
		{
			// True once the index reaches 2, that is, after two linear steps have ended.
			if (mCurrentTutorialIndex > 1)
			{
				return true;
			}

			return false;
		}
	}

	private bool AllTutorialsFinished
	{
		get
		{
			// mTotalTutorialCount includes the two conditional tutorials, so they must be finished
			// too.
			return mFinishedTutorials.Count >= mTotalTutorialCount || !mEnabledSettings.Value;
		}
	}

	private void OnHintOkPressed(UIImageButton button, string msg)
	{
		// Serves both the plain OK hint and the pause hint. For a pause hint, HidePauseHint removes
		// it, clears the flag and resumes combat.
		if (mPauseHintShown)
		{
			HidePauseHint();
		}
		else
		{
			Main.Instance.GamePlayUIManager.DestroyTOS();
		}

		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
	}

	private bool CheckCurrentTutoiralStatus()
	{
		if (mCurrentTutorial != null)
		{
			if (mCurrentTutorial.IsFinishedByChance())
			{
				EndTutorial();
				// Returning true only when a step ended lets Start's loop retry with the next
				// step; starting a step returns false.
				return true;
			}

			if (mCurrentTutorial.CanStart())
			{
				mCurrentTutorial.Start();
				mIsEnabled = true;
			}
		}

		return false;
	}

	private void OnDataLoaded(object assetData, string assetPath, string assetID)
	{
		TextAsset xmlData = assetData as TextAsset;
		HdXmlReader hdXmlReader = new HdXmlReader(xmlData, assetPath);
		XmlDocument doc = hdXmlReader.GetDoc();
		ParseObjects(doc["tutorials"]);
	}

	private void ParseObjects(XmlNode node)
	{
		mTotalTutorialCount = 0;
		mTutorialList.Clear();
		// mTotalTutorialCount counts every tutorial element, but the two named ones are kept out
		// of mTutorialList. List order follows the XML, and the saved index points into it, so
		// reordering the config shifts saved progress.
		for (XmlNode xmlNode = node.FirstChild; xmlNode != null; xmlNode = xmlNode.NextSibling)
		{
			if (xmlNode.Name == "tutorial")
			{
				mTotalTutorialCount++;
				TutorialData tutorialData = new TutorialData(xmlNode);
				if (tutorialData.Name == "Tag_Tutorial")
				{
					mTagTutorial = tutorialData;
				}
				else if (tutorialData.Name == "Hero_Selection_Drag_Tutorial")
				{
					mHeroSelectionTutorial = tutorialData;
				}
				else
				{
					mTutorialList.Add(tutorialData);
				}
			}
		}
	}

	private List<TutorialData> mTutorialList;
	private TutorialData mTagTutorial;
	private TutorialData mHeroSelectionTutorial;
	private List<string> mFinishedTutorials;
	/// <summary>
	/// Position in mTutorialList of the current linear step; it is persisted, and equals Count when
	/// all steps are done.
	/// </summary>
	private int mCurrentTutorialIndex;
	private Tutorial mCurrentTutorial;
	private bool mBasicTutorialCompleted;
	private bool mSkipHeroSelction;
	private bool mIsEnabled;
	private bool mIsStarting;
	private bool mIsAnyUpgradeDone;
	private int mTotalTutorialCount;
	private SettingsBool mEnabledSettings;
	private GameObject mHandIcon;
	private bool mPauseHintShown;
}
