/*
 * Builds a popup that lists each hero whose rule in the current battle's constraints fails, in
 * either a requirement or a recommendation mode. CreatePanel clones mDataRoot for each failing
 * hero and mHeroInfo for each failing stat of that hero. It stacks the hero rows downward from
 * mStartPivotPoint, 130 units apart, then moves the button pivot below the last row, grows the
 * background and raises the whole popup according to the failure count. Each row button passes the
 * hero's ObjectId. ProcessDefaultData treats its string as a player id, opens the store for that
 * player and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RequirementPopUp : PopUpThreeButton
{
    public UISprite mBackground;
    public GameObject mStartPivotPoint;
    public GameObject mButtonPivotPoint;
    public GameObject mDataRoot;
    public GameObject mRequirementTitle;
    public GameObject mAuxTitle1;
    public GameObject mAuxTitle2;

    public GameObject mHeroInfo;

    /// <summary>
    /// Holds the TargetData of the first failing hero rule. It stays empty when none fail and is
    /// set only once per instance, so a second CreatePanel keeps the earlier value.
    /// </summary>
    private string mFirstHeroName = string.Empty;

    public string FirstHeroName
    {
        get { return mFirstHeroName; }
    }

    public RequirementPopUp()
    {
    }

    /// <summary>
    /// The background scale is increased from its current value, so calling this twice on one popup
    /// grows the background twice and duplicates the rows.
    /// </summary>
    public void CreatePanel(bool isRecommendationPopUp = false)
    {
        SetTitle(LocaleManager.GetString("rule_title"));
		
		// This mode applies only to the hero-level check; the per-stat check below tests both
		// conditions whatever the mode.
		Condition condition = Condition.Required;
        
        // Recommendation mode shows mTitle and hides mAuxTitle2; requirement mode shows
        // mRequirementTitle and hides mTitle and mAuxTitle1.
        if (isRecommendationPopUp)
        {
	        condition = Condition.Recommended;

			SetUserText(LocaleManager.GetString("mission_warning_title"));
			mRequirementTitle.gameObject.SetActive(false);
			mTitle.gameObject.SetActive(true);
			mAuxTitle2.SetActive(false);
        }
        else
        {
	        SetUserText(LocaleManager.GetString("time_to_upgrade"));
	        mRequirementTitle.gameObject.SetActive(true);
			mTitle.gameObject.SetActive(false);
			mAuxTitle1.SetActive(false);
		}
		
		if(!isRecommendationPopUp)
		{
			// The third button stays only in recommendation mode; if no child named "Button3"
			// exists, nothing is hidden.
			GameObject button3 = HdGameObjectUtils.FindChildRecursively(gameObject, "Button3");
	        if (button3 != null)
	        {
	            button3.SetActive(false);
	        }
		}

        BattleData data = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
        Vector3 startingPos = new Vector3(0, 0, 0);

        int failCount = 0;
        
        // Only constraints that carry a Hero rule failing IsValid produce a row; all others are
        // skipped without affecting layout.
        for (int i = 0; i < data.ConstraintData.Count; ++i)
        {
            var heroRule = data.ConstraintData[i].GetRule(RuleProperty.Hero);

            if (heroRule != null && !heroRule.IsValid(condition, true, false))
            {
                if (string.IsNullOrEmpty(mFirstHeroName))
                {
                    mFirstHeroName = heroRule.TargetData;
                }
                
                HeroData hero = Singleton<HdHeroDataManager>.Instance.GetDataById(heroRule.TargetData);

                // The clone copies the template's active state, so it is activated explicitly.
                var data_go = GameObject.Instantiate(mDataRoot) as GameObject;
                data_go.SetActive(true);

                // Each row carries both failure markers; the one not matching the current mode is
                // hidden.
                if (isRecommendationPopUp)
                {
                    var perm_failed_1_0 = HdGameObjectUtils.FindChildRecursively(data_go, "RequirementFailed");
                    if (perm_failed_1_0 != null)
                    {
                        perm_failed_1_0.SetActive(false);
                    }
                }
                else
                {
                    var perm_failed_2_0 = HdGameObjectUtils.FindChildRecursively(data_go, "RecommendationFailed");
                    if (perm_failed_2_0 != null)
                    {
                        perm_failed_2_0.SetActive(false);
                    }
                }

                UIImageButton buttonController = data_go.GetComponentInChildren<UIImageButton>() as UIImageButton;
                if (buttonController != null)
                {
                    // The hero's ObjectId becomes the user data passed back when the row is
                    // released.
                    buttonController.SetOnReleased(ProcessButtons, hero.ObjectId);
                }

                // FindChildRecursively is not null-checked here, so the row template must contain
                // HeroHeadIcon and NameLabel children.
                UISprite mIcon = HdGameObjectUtils.FindChildRecursively(data_go, "HeroHeadIcon").GetComponent<UISprite>() as UISprite;
                if (mIcon != null)
                {
                    mIcon.spriteName = hero.ImagePath;
                }

                UISysFontLabel nameLabel = HdGameObjectUtils.FindChildRecursively(data_go, "NameLabel").GetComponent<UISysFontLabel>() as UISysFontLabel;
                if (nameLabel != null)
                {
                    nameLabel.Text = LocaleManager.GetString(hero.DisplayName);
                }
                
                // Stat lines appear in this fixed order, Health, Stamina, Attack, and skip any
                // stat that passes.
                RuleProperty[] properties = { RuleProperty.Health, RuleProperty.Stamina, RuleProperty.Attack };
                var list = new List<GameObject>();

                var refPointGO = HdGameObjectUtils.FindChildRecursively(data_go, "ReferencePoint");
                Vector3 startPos = refPointGO.transform.localPosition;

                float spacing = 36f;

                for (int j = 0; j < properties.Length; j++)
                {
                    Rule rule = heroRule.GetRule(properties[j]);
                    // A line is shown when the stat fails either the Recommended or the Required
                    // check. heroRule.GetRule must return a rule for each of the three properties.
                    if (!(rule.IsValid(Condition.Recommended, false, false) && rule.IsValid(Condition.Required, false, false)))
                    {
                        var text_go = GameObject.Instantiate(mHeroInfo) as GameObject;
                        text_go.SetActive(true);

                        UISysFontLabel mInfo = HdGameObjectUtils.FindChildRecursively(text_go, "Info").GetComponent<UISysFontLabel>();
                        UISysFontLabel mStat = HdGameObjectUtils.FindChildRecursively(text_go, "Stat").GetComponent<UISysFontLabel>();
                        UISprite mIconStat = HdGameObjectUtils.FindChildRecursively(text_go, "Icon").GetComponent<UISprite>();
                        
                        if (properties[j] == RuleProperty.Health)
                        {
                            mInfo.Text = LocaleManager.GetString("characterhealth") + ":";
                            // The stat value is shown as the rule's raw TargetData string, not
                            // reformatted.
                            mStat.Text = rule.TargetData;
                            mIconStat.spriteName = "health";
                        }
                        else if (properties[j] == RuleProperty.Stamina)
                        {
                            mInfo.Text = LocaleManager.GetString("itemstamina") + ":";
                            mStat.Text = rule.TargetData;
                            mIconStat.spriteName = "Stamina";
                        }
                        else if (properties[j] == RuleProperty.Attack)
                        {
                            mInfo.Text = LocaleManager.GetString("characterattack") + ":";
                            mStat.Text = rule.TargetData;
                            mIconStat.spriteName = "attack";
                        }

                        // After the sprite name changes, the icon is resized to that sprite's own
                        // pixel size.
                        mIconStat.MakePixelPerfect();

                        list.Add(text_go);
                    }
                }

                // Fix up positioning
                startPos.y += (spacing / 2) * (list.Count-1);

                // The lines are centered on ReferencePoint. For 3 lines with spacing 36,
                // startPos.y gains 18*2 = 36, so the lines sit at +36, 0 and -36. One line gets
                // offset 0, and zero lines leave the loop unrun.
                for (int j = 0; j < list.Count; j++)
                {
                    // Local scale and position are reassigned after reparenting, so the line's
                    // previous world transform has no effect.
                    list[j].transform.parent = data_go.transform;
                    list[j].transform.localScale = Vector3.one;
                    list[j].transform.localPosition = startPos;
                    startPos.y -= spacing;
                }
                // Done fixing up positioning

                data_go.transform.parent = mStartPivotPoint.transform;
                // Rows land at y 0, -130, -260 and so on under the start pivot.
                data_go.transform.localPosition = startingPos;
                data_go.transform.localScale = Vector3.one;
                // After the loop, startingPos.y equals -130 times the number of failing heroes.
                startingPos = startingPos - new Vector3(0, 130f, 0);

                failCount++;
            }
        }

        // The background grows by 140 per hero in recommendation mode, though rows are spaced 130
        // in both modes.
        float reductionPerHero = 130f;

        if (isRecommendationPopUp)
        {
            reductionPerHero = 140f;
        }

        float buttonReductionFactor = -20f;

        if (isRecommendationPopUp)
        {
            buttonReductionFactor = -30f;
        }

        // The buttons sit just under the last row. With 2 failures in requirement mode, y = -260 -
        // 20 = -280.
        mButtonPivotPoint.transform.localPosition = startingPos + new Vector3(0, buttonReductionFactor, 0);

        Vector3 newScale = mBackground.transform.localScale;
        // With no failures the background keeps its prefab height.
        newScale.y += failCount * reductionPerHero;

		mBackground.transform.localScale = newScale;

        // One, two or three failures raise the popup to y 50, 120 or 195. Zero or more than three
        // leave the position set when it was created (0, 0, -20 from InitializeRequirementPopUp).
        if (failCount == 1)
        {
            gameObject.transform.localPosition = new Vector3(0.0f, 50.0f, -20.0f);
        }
        else if (failCount == 2)
        {
            gameObject.transform.localPosition = new Vector3(0.0f, 120.0f, -20.0f);
        }
        else if (failCount == 3)
        {
            gameObject.transform.localPosition = new Vector3(0.0f, 195.0f, -20.0f);
        }
    }


    /// <summary>
    /// If no player matches userData, the selection and store are skipped. The top popup is closed
    /// in every case.
    /// </summary>
    public override void ProcessDefaultData(string userData)
    {
        PlayerInfoData newData = Main.Instance.playerProfile.PlayerManager.GetPlayerById(userData);

        if (newData != null)
        {
            Main.Instance.playerProfile.PlayerManager.PlayerSelectedInMenu = newData;
            
            FrontEndWorldMap worldMap = Main.Instance.CurrentGameMode as FrontEndWorldMap;

            if (worldMap != null)
            {
                worldMap.GotoStorePanel();
            }
        }
        
        Main.Instance.PopUpUIManager.DestroyTOS();
    }
} // end RequirementPopUp
