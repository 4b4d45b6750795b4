/*
 * Drives a store panel that offers free gold for watching a video ad. Awake hooks every listed
 * button to ProcessButton and passes the button's game object name as user data, so the switch
 * there branches on object names. OnEnable runs each time the panel shows. It hides the scene
 * environment, points the top bar's back and bank buttons at ProcessBackButton, starts store music
 * and records the store as the profile's current context. When no video can play, a one-button
 * popup appears, and its OK handler closes it.
 */
using UnityEngine;

using System.Collections.Generic;

public class FreeGoldPanelUI : MonoBehaviour
{		
	public	List<UIImageButton>		mAllButtons;
	
	public UISysFontLabel mVideoReward;

	void	Awake()
	{		
		//Since there's a piece of code that wipes out all items inside the inventory, 
		//we need to re-add the delegates every time the item panel is initialized
		for( int i = 0; i < mAllButtons.Count; ++i )
		{
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}
	}
	
	private static Dictionary<string, int> mButtonIndexMap;
	
	void 	OnEnable()
	{
		Main.Instance.LoadedSceneData.SetStateOfEnvironment(false);
		
		InitUITopBar();
		Singleton<SoundManager>.Instance.PlayStoreBGM(0.25f, true);

		Main.Instance.playerProfile.ParentScreenName = "main";
		Main.Instance.playerProfile.ReasonForStorePop = "store";
		
		mVideoReward.Text = "x 1";
	}
	
	void	InitUITopBar()
	{
		Main.Instance.UITopBar.Visible = true;
		Main.Instance.UITopBar.SetBackButtonDelegate(ProcessBackButton);
		Main.Instance.UITopBar.SetStatusForBackButton(true);
		Main.Instance.UITopBar.SetBankButtonDelegate(ProcessBackButton);
	}	
	
	/// <summary>
	/// Both the back and bank buttons land here. It closes the top screen of whichever UI manager
	/// the current mode owns, and does nothing in any other mode.
	/// </summary>
	private	void	ProcessBackButton(UIImageButton button, string userData)
	{	
		GameMode gameMode = Main.Instance.CurrentGameMode;
		if( gameMode.Mode == GameMode.eMode.WorldMap )
		{
			FrontEndWorldMap worldMap = gameMode as FrontEndWorldMap;
			worldMap.WorldMapUIManager.DestroyTOS();
		}
		else if( gameMode.Mode == GameMode.eMode.FightScene )
		{
			Main.Instance.GamePlayUIManager.DestroyTOS();
		}
	}
	
	void	ProcessButton(UIImageButton button, string userData)
	{
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();
		
		switch(userData)
		{
			case "FreeGold":
				if (!Singleton<PluginManager>.Instance.VideoAds.ShowVideo())
					DisplayNoVideoPopup();
				break;
			
			case "MoreGold":
				break;
			
			default:
				break;
		}
	}
	
	void DisplayNoVideoPopup()
	{
		PopUpTwoButton popupMessage = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
		popupMessage.SetDelegates(OnPopupOk, null, null, null);
		popupMessage.SetTitle(string.Empty);
		popupMessage.SetUserText(LocaleManager.GetString("no_videos_text"));	
	}
	
	void	OnPopupOk(object userData)
	{
		Main.Instance.PopUpUIManager.DestroyTOS();
	}		
}
