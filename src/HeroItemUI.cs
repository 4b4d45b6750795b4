/*
 * Shows one hero in a list: its image, its localized name with ExtraInfo appended, and optional
 * overlay sprites for rule status, lock, glow, tick and unknown hero. Callers assign HeroData and
 * ExtraInfo. Start calls SetHeroInfo once, so data assigned after Start needs another SetHeroInfo
 * call. SetStatusOfLockIcon looks the hero up in the player's profile and picks an unlocked,
 * hidden or locked look.
 */
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;

//////////////////////////////////////////////////////////////////////////////////////////////////////////
/// <summary>
/// This class is to hold the hero layout display. Hero image and hero name.
/// This class handles the display of hero data.
/// </summary>
public class HeroItemUI : MonoBehaviour
{
	//GO references --------------------------------
	public UISprite mPlayerImage;	
	public UISysFontLabel mPlayerName;
	public UISprite mRuleStatus;
	public UISprite mLockIcon;
	
	public UISprite mGlowSprite;
	public UISprite mTickMark;
	public UISprite mUnknownHeroIcon;
	
	private HeroData mHeroData;
	private string mExtraText = string.Empty;
	
	// Use this for initialization
	private void Start() 
	{
		SetHeroInfo();
	}

	// Update is called once per frame
	private void Update() 
	{
	}
	
	public void SetHeroInfo()
	{
		if(mHeroData != null)
		{
			mPlayerImage.spriteName = mHeroData.ImagePath;
			if(mPlayerName != null)
			{
				// DisplayName is used as a localization key; ExtraInfo defaults to empty, which
				// leaves just the name.
				mPlayerName.Text = LocaleManager.GetString(mHeroData.DisplayName) + ExtraInfo;
				mPlayerName.ForceUpdate = false;
			}
		}
	}
	
	public void SetRuleStatus(Rule parentRule)
	{
		if(parentRule != null && mRuleStatus != null)
		{
			// Required is tested before recommended, so a hero failing both shows "Alart" rather
			// than "warning"; passing both hides the icon.
			if(parentRule.IsValid(Condition.Required, true, false)==true && parentRule.IsValid(Condition.Recommended, true, false)==true)
			{
				mRuleStatus.gameObject.SetActive(false);
			}
			else if(parentRule.IsValid(Condition.Required, true, false)==false)
			{
				mRuleStatus.gameObject.SetActive(true);
				mRuleStatus.spriteName = "Alart";
			}
			else if(parentRule.IsValid(Condition.Recommended, true, false)==false)
			{
				mRuleStatus.gameObject.SetActive(true);
				mRuleStatus.spriteName = "warning";
			}
		}
	}
	
	public void DisableAllRules()
	{
		if(mRuleStatus != null)
		{	
			mRuleStatus.gameObject.SetActive(false);
		}
	}
	
	public void SetStatusOfLockIcon()
	{
		if(mLockIcon != null)
		{
			// mHeroData must already be assigned; the hero is matched to the profile's players by
			// ObjectId.
			PlayerInfoData playerInfo = Main.Instance.playerProfile.PlayerManager.GetPlayerById(mHeroData.ObjectId);
			if(playerInfo != null && playerInfo.IsUnlocked == true)
			{
				mLockIcon.gameObject.SetActive(false);
				if(mUnknownHeroIcon != null)
				{
					mUnknownHeroIcon.gameObject.SetActive(false);
				}
				// A white tint shows the image with its own colours.
				mPlayerImage.color = Color.white;
			}
			else if(mHeroData.ObjectId == "hero_rhesus") //if its rhesus - show question mark and dont even show original icon or hero name.
			{
				if(mUnknownHeroIcon != null)
				{
					mUnknownHeroIcon.gameObject.SetActive(true);
				}
				
				mPlayerName.gameObject.SetActive(false);
				mLockIcon.gameObject.SetActive(false);
				mPlayerImage.gameObject.SetActive(false);
				Color placeHolderColor = new Color(0.8f, 0.8f, 0.8f, 0.6f);
				mPlayerImage.color = placeHolderColor;
			}
			else
			{
				// An earlier call on the same item may have hidden the image and name in the
				// branch above, so they are shown again here.
				mPlayerImage.gameObject.SetActive(true);
				mPlayerName.gameObject.SetActive(true);
				
				if(mUnknownHeroIcon != null)
				{
					mUnknownHeroIcon.gameObject.SetActive(false);
				}
				
				mLockIcon.gameObject.SetActive(true);
				// A light grey tint at 60% alpha dims the image of a locked hero.
				Color placeHolderColor = new Color(0.8f, 0.8f, 0.8f, 0.6f);
				mPlayerImage.color = placeHolderColor;
			}
		}
	}
	
	public void SetGlowSprite(bool status)
	{
		mGlowSprite.gameObject.SetActive(status);
	}
	
	public void SetTickMarkSprite(bool status)
	{
		mTickMark.gameObject.SetActive(status);
	}
	
	//-------------------------------------------
	public HeroData HeroData
	{
		get{ return mHeroData;}
		set{ mHeroData = value;}
	}
	
	public string ExtraInfo
	{
		get { return mExtraText;}
		set { mExtraText = value;}
	}
}
