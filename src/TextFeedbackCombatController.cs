/*
 * Builds and drives a fixed set of on-screen combat feedback texts, with one UI object for each
 * message id. The constructor creates every text object under the centre UI anchor and stores it
 * in mTextObjects, keyed by its id. It then hides all of them at once. Most public event methods
 * follow the same path: return if _enable is false, call HideAll, then call ShowTextObject for one
 * id. As a result, calls through this class leave at most one of these texts visible. Pause,
 * Resume, Enable and Restart only change the _enable flag and the hidden or resumed state of the
 * text components, and Destroy tears all the objects down.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextFeedbackCombatController {
	/// <summary>
	/// One registered feedback text: the id it was created for, the instantiated prefab instance,
	/// and the TextFeedbackSysFont found on that instance. ShowTextObject and HideAll use the font
	/// together with the GameObject.
	/// </summary>
	public class TextFeedbackObjects {
		public string mText;
		public GameObject mTextGameObject;
		public TextFeedbackSysFont mSysFont;
		
		/// <summary>
		/// Category recorded per entry, chosen by which prefab the entry was built from:
		/// TopFeedback gives Feedback, ActionText gives Action, ComboBigText gives Combo and
		/// ComboHintText gives ComboHint.
		/// </summary>
		public enum TextType {
			Feedback,
			Combo,
			ComboHint,
			Action,
			Result,
			Count
		}
		
		public TextType mType;
	}

	/// <summary>
	/// Keyed by the id strings below and filled only by CreateTextObjects, which runs in the
	/// constructor. Destroy empties it but leaves it non-null, so after Destroy every lookup misses
	/// and show or hide calls do nothing.
	/// </summary>
	private Dictionary<string, TextFeedbackObjects> mTextObjects;
	/// <summary>
	/// Gate checked by most show methods. Pause and Enable(false) clear it and Resume, Restart and
	/// Enable(true) set it. PlayerVictory, PlayerLost, Special and the HidePlayer methods ignore
	/// it, so they still act while paused or disabled.
	/// </summary>
	private bool _enable = true;
	/// <summary>
	/// Each id below serves three roles: it is the dictionary key, the name given to the
	/// instantiated GameObject, and the string passed to SetText. All 26 values are distinct, which
	/// the one-entry-per-id registration in CreateTextObjects depends on.
	/// </summary>
	private string _outOfStaminaTextId = "feedbackExhasuted";
	private string _regularBlockSuccessfulTextId = "feedbackBlockSucessful";
	private string _regularBlockFailTextId = "feedbackBlockFail";
	private string _lastBlockFailTextId = "feedbackBlockLastFail";
	private string _dodgeSuccessfulTextId = "feedbackDodgeSucessful";
	private string _dodgeFailTextId = "feedbackDodgeFail";
	private string _dodgeLastFailTextId = "feedbackDodgeBreakFail";
	private string _parrySuccessfulTextId = "feedbackParrySucessful";
	private string _parryFailTextId = "feedbackParryFail";
	private string _parryLastFailTextId = "feedbackParryLastFail";
	private string _scratchTextId = "feedbackScratch";
	private string _goodHitTextId = "feedbackGoodHit";	
	private string _attackMissedTextId = "feedbackAttackMissed";
	private string _attackBlockedTextId = "feedbackAttackBlocked";
	private string _lastEnemyAttackTextId = "feedbackEnemyLastAttack";
	private string _comboAttackStartTextId = "feedbackcomboattackstart";
	private string _comboAttackLostTextId = "feedbackcomboattacklost";
	private string _comboAttackSwipeTextId = "feedbackcomboattackswipe";
	private string _specialTextId = "feedbackSpecialAttack";
	private string _victoryTextId = "feedbackPlayerVictory";
	private string _lostTextId = "feedbackPlayerLost";
	private string _fullHealthId = "feedbackFullHealth";
	private string _healthPotionId = "feedbackPotionUsed";
	private string _attackPowerPotionId = "feedbackAttackPowerPotionUsed";
	private string _staminaPotionId = "feedbackStaminaPotionUsed";
	private string mEnemyVulnerableTextId = "feedbackBlockLastSucessful";
	//------------Text and outline color
	private static readonly Color kFeedbackColourPositive = new Color(0.0f, 1.0f, 0.0f, 1.0f);
    	private static readonly Color kFeedbackColourPositiveOutline = new Color(0.0f, 0.25f, 0.0f, 1.0f);
   		private static readonly Color kFeedbackColourMessage = new Color(1.0f, 1.0f, 0.0f, 1.0f);
    	private static readonly Color kFeedbackColourMessageOutline = new Color(0.25f, 0.25f, 0.0f, 1.0f);
    	private static readonly Color kFeedbackColourNegative = new Color(1.0f, 0.0f, 0.0f, 1.0f);
   		private static readonly Color kFeedbackColourNegativeOutline = new Color(0.25f, 0f, 0f, 1.0f);
   		
   		/// <summary>
   		/// Creates all 26 text objects, always in the same repeated block. The block loads a
   		/// prefab, instantiates it under the centre anchor, names it after the id, and registers an
   		/// entry with its type and colour scheme. Each prefab must carry a TextFeedbackSysFont on
   		/// itself or a child; otherwise mSysFont stays null and the SetText call throws
   		/// NullReferenceException. The dictionary is recreated here, so calling this again would
   		/// drop references to the objects already made.
   		/// </summary>
   		private void CreateTextObjects() {
		mTextObjects = new Dictionary<string, TextFeedbackObjects>();
		
		string id = _outOfStaminaTextId;
		
		// The object is instantiated and parented before the ContainsKey check. If an id were ever
		// repeated, the second instance would still be created under the anchor but left out of
		// mTextObjects, so HideAll and Destroy would not reach it.
		GameObject obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		// Naming the GameObject after its id makes each instance identifiable by id under the
		// shared centre anchor.
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			// This lookup has to run before SetText two lines below, because that call goes
			// through mSysFont.
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			// The id string itself is passed as the text, together with the negative red scheme,
			// since running out of stamina is shown as a bad outcome.
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
		//REGULAR BLOCK WORDS
		 
		//regular block successful
		id = _regularBlockSuccessfulTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			// A successful block uses the green positive scheme, while the failed-block and
			// last-fail entries that follow use red.
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
        }
		
		//regular block fail
		id = _regularBlockFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
  
		//REGULAR BLOCK FATAL WORDS
		 
		//regular block last
		id = _lastBlockFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
       	
		//DODGE WORDS
		
		//dodge successful
		id = _dodgeSuccessfulTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
        //dodge fail
		id = _dodgeFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
  
  		//dodge break
		id = _dodgeLastFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
       	
		//PARRY WORDS
		
		//parry successful
		id = _parrySuccessfulTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
        //parry fail
		id = _parryFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
  
  		//parry break
		id = _parryLastFailTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
       
		//MIDCOMBAT WORDS
		 
		//scratch
		id = _scratchTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			// The scratch message uses the yellow message scheme, unlike the green hit and the red
			// miss and blocked entries after it.
			textObj.mSysFont.SetText(id, kFeedbackColourMessage, kFeedbackColourMessageOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
		//normal attack
		id = _goodHitTextId;

		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
		//attackMIssed
		id = _attackMissedTextId;

		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
        	
		//attackBlocked
		id = _attackBlockedTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
 		//last enemy turn
		id = _lastEnemyAttackTextId;
		// Uses the ActionText prefab and the Action type instead of TopFeedback and Feedback.
		// mEnemyVulnerableTextId at the end of this method is the only other entry built this way.
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ActionText")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Action;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
       	}    	
		
		//START COMBO ATTACK
		id = _comboAttackStartTextId;

		// Both combo start and combo lost use the ComboBigText prefab with the Combo type; they
		// differ only in colour, yellow for start and red for lost.
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboBigText")) as GameObject;

		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;


		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Combo;
			textObj.mSysFont.SetText(id, kFeedbackColourMessage, kFeedbackColourMessageOutline);

			mTextObjects.Add(id, textObj);
        }
        
		id = _comboAttackLostTextId;
		 
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboBigText")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Combo;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
       }

 		//SWIPE ATTACK		
		id = _comboAttackSwipeTextId;
		// The swipe hint, victory and loss texts all share the ComboHintText prefab and the
		// ComboHint type.
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboHintText")) as GameObject;
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.ComboHint;
			textObj.mSysFont.SetText(id, kFeedbackColourMessage, kFeedbackColourMessageOutline);
		
			mTextObjects.Add(id, textObj);
       }				
		//SPECIAL WORDS
		id = _specialTextId;
		
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
		
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
       }
		
		//END OF FIGHT WORDS
		id = _victoryTextId;
		
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboHintText")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
		
		
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.ComboHint;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
       }
	
		id = _lostTextId;
		
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ComboHintText")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
		
		
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.ComboHint;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
        }
        
        
 		//FULL HEALTH WORDS
		id = _fullHealthId;
	
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourNegative, kFeedbackColourNegativeOutline);
		
			mTextObjects.Add(id, textObj);
       }			   

		id = _healthPotionId;
	
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
       }			        
       
       id = _attackPowerPotionId;
	
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
       }			       
       
       id = _staminaPotionId;
	
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/TopFeedback")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Feedback;
			textObj.mSysFont.SetText(id, kFeedbackColourPositive, kFeedbackColourPositiveOutline);
		
			mTextObjects.Add(id, textObj);
       }			       
       
       // Last entry created. It is an ActionText with the yellow scheme, shown by
       // EnemyEnterVulnerable.
       id = mEnemyVulnerableTextId;
		obj = Object.Instantiate(Resources.Load("Core/Prefabs/TextPrefabs/ActionText")) as GameObject;
	
		Utils.SetParent(obj.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);
		obj.name = id;
	
		if (!mTextObjects.ContainsKey(id)) {
			TextFeedbackObjects textObj = new TextFeedbackObjects();
		
			textObj.mText = id;
			textObj.mTextGameObject = obj;
			textObj.mSysFont = textObj.mTextGameObject.GetComponentInChildren<TextFeedbackSysFont>();
			textObj.mType = TextFeedbackObjects.TextType.Action;
			textObj.mSysFont.SetText(id, kFeedbackColourMessage, kFeedbackColourMessageOutline);

			mTextObjects.Add(id, textObj);
       	}    	

	}
	
	/// <summary>
	/// Tears down every registered object. Each one is detached from the centre anchor and then
	/// passed to Object.Destroy, which Unity carries out at the end of the frame. Detaching first
	/// means the anchor no longer lists it as a child during the rest of this frame. Clearing the
	/// dictionary afterwards makes later show, hide and resume calls find nothing. If
	/// CreateTextObjects never ran, the null check returns early.
	/// </summary>
	public void Destroy()
	{
		if (mTextObjects == null) {
			return;
		}
		
		foreach(TextFeedbackObjects textObjects in mTextObjects.Values)
		{
			textObjects.mTextGameObject.transform.parent = null;
			Object.Destroy(textObjects.mTextGameObject);
		}
		mTextObjects.Clear();
	}

	/// <summary>
	/// Hides every entry in two steps: HideNow on its font, then deactivating its GameObject.
	/// Nearly every show method calls this first, which is what keeps at most one text visible. It
	/// does not touch _enable.
	/// </summary>
	public void HideAll() {		
		if (mTextObjects == null) {
			return;
		}
		
		foreach(TextFeedbackObjects textObjects in mTextObjects.Values)
		{
			textObjects.mSysFont.HideNow();
			textObjects.mTextGameObject.SetActive(false);
		}

	}
	
	/// <summary>
	/// Construction builds the objects and hides them in that order. HideAll is what starts all 26
	/// texts out inactive, because Instantiate leaves them active like their prefabs.
	/// </summary>
	public TextFeedbackCombatController()
	{
		CreateTextObjects();
		
		HideAll();
	}
	
	/// <summary>
	/// Looks up the entry for keyId and, if one is found, activates its GameObject and then calls
	/// Show on its font, the reverse of the hide order. An unknown id does nothing. The null check
	/// on textObj cannot trigger for entries added by CreateTextObjects, since each one is a new
	/// object.
	/// </summary>
	private void ShowTextObject(string keyId) {
		
		if (mTextObjects == null) {
			return;
		}
		
		if (mTextObjects.ContainsKey(keyId)) {
			TextFeedbackObjects textObj = null;
			mTextObjects.TryGetValue(keyId, out textObj);
			
			if (textObj != null) {
				textObj.mTextGameObject.SetActive(true);
				textObj.mSysFont.Show();
			}
		}
	}
	
	/// <summary>
	/// Hides a single entry with the same two steps HideAll applies to every entry, leaving the
	/// others untouched. A missing id does nothing.
	/// </summary>
	private void HideTextObject(string keyId) {

		if (mTextObjects == null) {
			return;
		}
		
		if (mTextObjects.ContainsKey(keyId)) {
			TextFeedbackObjects textObj = null;
			mTextObjects.TryGetValue(keyId, out textObj);
			
			if (textObj != null) {
				textObj.mSysFont.HideNow();
				textObj.mTextGameObject.SetActive(false);
			}
		}
	}
		
	/// <summary>
	/// Only a true argument changes anything. A false argument returns without hiding the
	/// out-of-stamina text, so that text stays up until another call hides it.
	/// </summary>
	public void OutOfStamina(bool isStaminaOut) {
		if (!_enable)
			return;

		if (isStaminaOut) {
			HideAll();
			ShowTextObject(_outOfStaminaTextId);
		}
	}

	/// <summary>
	/// Example of the shared pattern. If _enable is true, HideAll deactivates all 26 objects, then
	/// ShowTextObject activates the one named feedbackBlockSucessful, which is green, and calls
	/// Show on it.
	/// </summary>
	public void RegularBlockSuccessful() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_regularBlockSuccessfulTextId);
	}

	public void RegularBlockFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_regularBlockFailTextId);
	}

	/// <summary>
	/// Shows the ActionText entry created with the id feedbackBlockLastSucessful, which is stored
	/// in mEnemyVulnerableTextId.
	/// </summary>
	public void EnemyEnterVulnerable() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(mEnemyVulnerableTextId);
	}

	public void LastBlockFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_lastBlockFailTextId);
	}

	public void DodgeSuccessful() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_dodgeSuccessfulTextId);
	}

	public void DodgeFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_dodgeFailTextId);
	}


	public void DodgeLastFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_dodgeLastFailTextId);
	}
	public void ParrySuccessful() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_parrySuccessfulTextId);
	}

	public void ParryFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_parryFailTextId);
	}

	public void ParryLastFail() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_parryLastFailTextId);
	}

	public void Scratch() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_scratchTextId);
	}	
		
	/// <summary>
	/// Shows the green good-hit text. The hitCount value does not change which text is chosen.
	/// </summary>
	public void Attack(float hitCount) {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_goodHitTextId);
	}

	/// <summary>
	/// Repeats the _enable check and then delegates to Attack. An int passed here converts
	/// implicitly to Attack's float parameter, so this shows the same good-hit text.
	/// </summary>
	public void LastAttack(int hitCount, bool isEnemyAlive) {
		if (!_enable)
			return;
		Attack(hitCount);
	}

	public void AttackMissed() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_attackMissedTextId);
	}

	public void AttackBlocked() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_attackBlockedTextId);
	}

	/// <summary>
	/// Shows the red ActionText entry for the last enemy attack.
	/// </summary>
	public void LastEnemyAttack() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_lastEnemyAttackTextId);
	}		
	
	/// <summary>
	/// The three combo methods below each show a different prefab family: ComboAttackLost shows
	/// ComboBigText in red, ComboAttackSwipe shows ComboHintText in yellow, and ComboAttackStart
	/// shows ComboBigText in yellow.
	/// </summary>
	public void ComboAttackLost() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_comboAttackLostTextId);
	}

	public void ComboAttackSwipe()
	{
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_comboAttackSwipeTextId);	
	}

	public void ComboAttackStart()
	{
		if (!_enable)
			return;

		HideAll();
			ShowTextObject(_comboAttackStartTextId);	
	}
		
	
	/// <summary>
	/// Only hides all texts. It does not check _enable and does not show the special-attack entry
	/// created in CreateTextObjects.
	/// </summary>
	public void Special(int specialLevel) {
		HideAll();
	}	
	
	/// <summary>
	/// Victory and loss skip the _enable check, so they still replace whatever text is visible
	/// while the controller is paused or disabled.
	/// </summary>
	public void PlayerVictory() {
		HideAll();
		ShowTextObject(_victoryTextId);
	}

	public void PlayerLost() {
		HideAll();
		ShowTextObject(_lostTextId);
		
	}	
	
	/// <summary>
	/// Both HidePlayer methods call HideAll, so each clears every text, not just the victory or
	/// loss entry.
	/// </summary>
	public void HidePlayerLost()
	{
		HideAll();
	}
	
	public void HidePlayerVictory()
	{
		HideAll();
	}	
	
	public void Potion(ItemPotion.PotionType type) {
	}
	
	/// <summary>
	/// Shows the red full-health text under the same _enable gate as the other event methods.
	/// </summary>
	public void FullHealthWarning() {
		if (!_enable)
			return;

		HideAll();
		ShowTextObject(_fullHealthId);

	}	
	
	/// <summary>
	/// Clears _enable first, so show calls made while paused return early; the victory, loss and
	/// special methods are the exceptions because they skip the gate. The null check only repeats
	/// the one inside HideAll.
	/// </summary>
	public void Pause() {
		_enable = false;
		
		if (mTextObjects == null) {
			return;
		}		

		HideAll();
	}

	/// <summary>
	/// Sets _enable and calls Resume on every font, but reactivates no GameObject. Text hidden by
	/// Pause therefore stays hidden until the next show call. If the dictionary was never created,
	/// only the flag changes.
	/// </summary>
	public void Resume() {
		_enable = true;
		
		//just start it again
		if (mTextObjects == null) {
			return;
		}		
		
		foreach(TextFeedbackObjects textObjects in mTextObjects.Values)
		{
			textObjects.mSysFont.Resume();
		}
	}	
	
	/// <summary>
	/// Passing false clears the flag and hides everything at once. Passing true only sets the flag
	/// and shows nothing.
	/// </summary>
	public void Enable(bool enable) {
		_enable = enable;
		
		//stop text if disabled
		if (!enable) {
			HideAll();
		}		
	}
	
	/// <summary>
	/// Hides every text first and then resumes, so the controller ends enabled with all texts
	/// inactive and every font resumed.
	/// </summary>
	public void Restart () {
		HideAll();
		Resume();
	}

}
