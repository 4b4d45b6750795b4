/*
 * Fills a row of selection points with draggable hero buttons when the panel starts, then hides
 * the empty points and spaces the rest evenly around the x origin. Start places buttons in three
 * passes. The first pass uses heroes from the player manager, either the selected stack or all
 * players. The second adds stacked players not yet shown, and the last gives every hero from the
 * hero data list that is still missing a locked button. All passes share mListOfHeroesAdded to
 * skip heroes already handled and mCountOfUsedPanels to stop once every point is used, while
 * AddToSelectionPoint records the surface width that CenterUsedPanels uses for spacing.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSelectionPanelUI : MonoBehaviour
{
    /// <summary>
    /// Each point is expected to hold a DragDropSurfaceUI child; a new button goes into the first
    /// point that has no UIImageButton yet, so the order of this list decides the order in which
    /// points are filled.
    /// </summary>
    public List<GameObject> mPlayerSelectionPoints;
    public GameObject mHeroButtonPrefab;

    /// <summary>
    /// Number of hero buttons created so far; each pass stops when it reaches the number of
    /// selection points, and CenterUsedPanels uses it to work out the total row width.
    /// </summary>
    private int mCountOfUsedPanels;
    /// <summary>
    /// BoxCollider width of the surface filled most recently; it stays 0 if no surface had a
    /// BoxCollider, and the row spacing then comes only from the 50-unit gap.
    /// </summary>
    private float mDragAndDropSurfaceWidth;
    /// <summary>
    /// Object ids of heroes already handled, including selected unlocked heroes that get no button,
    /// so the later passes skip them.
    /// </summary>
    private List<string> mListOfHeroesAdded;
    private bool mEnableDragDrop;

    /// <summary>
    /// Only read at the end of Start, so it must be set before Start runs; when false, every placed
    /// button's DragDropObjectUI is disabled.
    /// </summary>
    public bool DragDrop
    {
        get
        {
            return mEnableDragDrop;
        }
        set
        {
            mEnableDragDrop = value;
        }
    }

    private void Start()
    {
        // Compared with hero.IsUnlocked for the rhesus name label, so that label is shown only
        // while that hero is unlocked.
        bool var_IsUnlockedState = true;

        int pointsAvailable = mPlayerSelectionPoints.Count;
        mCountOfUsedPanels = 0;

        PlayerInfoData[] heroes;

        // With stacked players only the selected players are walked here; otherwise all players
        // are, and AddStackedPlayers adds the stacked ones afterwards.
        if (Main.Instance.playerProfile.PlayerManager.ArePlayersStacked == true)
        {
            heroes = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
        }
        else
        {
            heroes = Main.Instance.playerProfile.PlayerManager.AllPlayers;
        }

        mListOfHeroesAdded = new List<string>();

        int unlockedCount = 0;
        foreach (PlayerInfoData hero in heroes)
        {
            // Stops before creating a button for which no selection point is left, e.g. five
            // points and six heroes logs the warning at the sixth.
            if (mCountOfUsedPanels >= pointsAvailable)
            {
                HdDebug.Warning("More than " + pointsAvailable + " players available");
                break;
            }

            // A hero that is both selected and unlocked gets no button and is only recorded in the
            // else branch; a selected but locked hero still gets a locked button.
            if (hero.IsSelected == false || hero.IsUnlocked == false)
            {
                GameObject heroButtonObj = Instantiate(mHeroButtonPrefab) as GameObject;
                if (hero.IsUnlocked)
                {
                    // Only the first unlocked button gets the "_0" suffix, e.g. three unlocked
                    // heroes give one "unlocked_hero_button_0" and two "unlocked_hero_button".
                    if (unlockedCount == 0)
                    {
                        heroButtonObj.name = "unlocked_hero_button_0";
                    }
                    else
                    {
                        heroButtonObj.name = "unlocked_hero_button";
                    }
                    unlockedCount++;
                }
                else
                {
                    heroButtonObj.name = "locked_button";
                }

                // Of the child labels, the name label gets the localized hero name and the XP
                // label is always hidden; any other label is left as the prefab has it.
                UISysFontLabel[] labels = heroButtonObj.GetComponentsInChildren<UISysFontLabel>();
                foreach (var label in labels)
                {
                    if (label.gameObject.name == "NameLabel")
                    {
                        label.Text = LocaleManager.GetString(hero.HeroData.DisplayName);
                        if (hero.ObjectId == "hero_rhesus")
                        {
                            // rhesus will be hidden.
                            label.gameObject.SetActive(hero.IsUnlocked == var_IsUnlockedState);
                        }
                        else
                        {
                            label.gameObject.SetActive(true);
                        }
                    }
                    else if (label.gameObject.name == "XPLabel")
                    {
                        label.gameObject.SetActive(false);
                    }
                }

                UIImageButton button = heroButtonObj.GetComponent<UIImageButton>();
                // A locked hero gets a disabled button and a disabled DragDropObjectUI, so it
                // cannot be picked even though isDragable is set.
                button.isEnabled = hero.IsUnlocked;
                button.isDragable = true;

                DragDropObjectUI dragDropObjectUI = heroButtonObj.GetComponent<DragDropObjectUI>();
                dragDropObjectUI.enabled = hero.IsUnlocked;
                dragDropObjectUI.PlayerInfo = hero;
                dragDropObjectUI.PlayerId = hero.HeroData.ObjectId;
                dragDropObjectUI.SetHeroIcon(hero.HeroData.ObjectId, hero.IsUnlocked);

                Transform lockIcon = heroButtonObj.transform.FindChild("Lock");
                Transform unknownHeroIcon = heroButtonObj.transform.FindChild("UnknownChar");
                // For rhesus the unknown-character icon replaces the lock, and the head icon is
                // shown only once that hero is unlocked.
                if (hero.ObjectId  == "hero_rhesus")
                {
                    // special hp bar will be shown for rhesus. would not require lock icon.
                    unknownHeroIcon.gameObject.SetActive(!hero.IsUnlocked);
                    lockIcon.gameObject.SetActive(false);
                    if (hero.IsUnlocked == true)
                    {
                        dragDropObjectUI.ShowHeroHeadIcon();
                    }
                    else
                    {
                        dragDropObjectUI.HideHeroHeadIcon();
                    }
                }
                else
                {
                    lockIcon.gameObject.SetActive(!hero.IsUnlocked);
                    unknownHeroIcon.gameObject.SetActive(false);
                }

                // The button is attached before the count is raised, so the count check at the top
                // of the loop matches the points actually filled.
                ShowValidityOfRule(heroButtonObj, hero.HeroData.ObjectId);
                AddToSelectionPoint(heroButtonObj);
                mCountOfUsedPanels++;

                mListOfHeroesAdded.Add(hero.HeroData.ObjectId);
                SetScale(heroButtonObj);
            }
            else if (hero.IsSelected == true)
            {
                mListOfHeroesAdded.Add(hero.HeroData.ObjectId);
            }
        }

        // These passes must follow the loop above because both skip ids already in
        // mListOfHeroesAdded.
        AddStackedPlayers();
        AddLockedHeroesNotInDefaultProfile();

        // Unused points are deactivated first because CenterUsedPanels lays out only points that
        // are still active.
        DisableUnusedPanels();
        CenterUsedPanels();

        if (mEnableDragDrop == false)
        {
            SetStatusForAllButtons(false);
        }
    }

    /// <summary>
    /// Attaches the button to the DragDropSurfaceUI of the first point that holds no UIImageButton;
    /// if every point already has one, the button stays unattached.
    /// </summary>
    private void AddToSelectionPoint(GameObject heroButtonObj)
    {
        foreach (var selectionPoint in mPlayerSelectionPoints)
        {
            UIImageButton attachedButton = selectionPoint.GetComponentInChildren<UIImageButton>();
            // if there is already a button in this surface, we don't add it here.
            if (attachedButton == null)
            {
                DragDropSurfaceUI dragSurface = selectionPoint.GetComponentInChildren<DragDropSurfaceUI>();
                dragSurface.AttachToSurface(heroButtonObj, false);

                // Only a BoxCollider updates the width; a surface with another collider type
                // leaves the previous value.
                if (dragSurface.collider != null)
                {
                    BoxCollider collider = dragSurface.GetComponent<BoxCollider>();
                    mDragAndDropSurfaceWidth = collider.size.x;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Enables or disables the DragDropObjectUI of the first button found under each point; points
    /// without a button are skipped.
    /// </summary>
    void SetStatusForAllButtons(bool status)
    {
        foreach (var selectionPoint in mPlayerSelectionPoints)
        {
            DragDropObjectUI dragDropObj = selectionPoint.GetComponentInChildren<DragDropObjectUI>();
            if (dragDropObj != null)
            {
                dragDropObj.enabled = status;
            }
        }
    }

    /// <summary>
    /// Deactivates every point that received no hero button, which also removes it from the
    /// centering done afterwards.
    /// </summary>
    void DisableUnusedPanels()
    {
        foreach (var selectionPoint in mPlayerSelectionPoints)
        {
            DragDropObjectUI dragDropObj = selectionPoint.GetComponentInChildren<DragDropObjectUI>();
            // if there is no button in this surface, we are not adding it here.
            if (dragDropObj == null)
            {
                selectionPoint.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Adds a disabled button for each unlocked stacked player whose id is neither recorded yet nor
    /// among the selected players; locked stacked players are skipped.
    /// </summary>
    void AddStackedPlayers()
    {
        int pointsAvailable = mPlayerSelectionPoints.Count;

        // Sometimes there might be a bug where the stacked players are also in selected players array.
        // There for, here we are making sure that this does not happen and add only unique heroes.

        PlayerInfoData[] stackedPlayers = Main.Instance.playerProfile.PlayerManager.StackedPlayers;
        PlayerInfoData[] selectedPlayers = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;

        // Ids of selected players, used below to keep them out of this pass.
        List<string> selectedHeroesList = new List<string>();
        foreach (PlayerInfoData playerInfo in selectedPlayers)
        {
            selectedHeroesList.Add(playerInfo.ObjectId);
        }

        foreach (PlayerInfoData hero in stackedPlayers)
        {
            if (mCountOfUsedPanels >= pointsAvailable)
            {
                HdDebug.Warning("More than " + pointsAvailable + " players available");
                break;
            }

            if (mListOfHeroesAdded.Contains(hero.ObjectId) == false &&
                selectedHeroesList.Contains(hero.ObjectId) == false &&
                hero.IsUnlocked == true)
            {
                GameObject heroButtonObj = Instantiate(mHeroButtonPrefab) as GameObject;
                heroButtonObj.name = "selected_hero_button";

                UISysFontLabel[] labels = heroButtonObj.GetComponentsInChildren<UISysFontLabel>();
                foreach (var label in labels)
                {
                    if (label.gameObject.name == "NameLabel")
                    {
                        label.Text = LocaleManager.GetString(hero.DisplayName);
                        label.gameObject.SetActive(true);
                    }
                    else if (label.gameObject.name == "XPLabel")
                    {
                        label.gameObject.SetActive(false);
                    }
                }

                UIImageButton button = heroButtonObj.GetComponent<UIImageButton>();
                // These buttons are always disabled; they show the hero head with neither the lock
                // nor the unknown-character icon.
                button.isEnabled = false;
                button.isDragable = true;

                DragDropObjectUI dragDropObjectUI = heroButtonObj.GetComponent<DragDropObjectUI>();
                dragDropObjectUI.enabled = false;
                dragDropObjectUI.PlayerInfo = hero;
                dragDropObjectUI.PlayerId = hero.ObjectId;
                dragDropObjectUI.SetHeroIcon(hero.ObjectId, false);

                Transform lockIcon = heroButtonObj.transform.FindChild("Lock");
                lockIcon.gameObject.SetActive(false);
                Transform unknownHeroIcon = heroButtonObj.transform.FindChild("UnknownChar");
                unknownHeroIcon.gameObject.SetActive(false);
                dragDropObjectUI.ShowHeroHeadIcon();

                ShowValidityOfRule(heroButtonObj, hero.ObjectId);
                AddToSelectionPoint(heroButtonObj);
                mCountOfUsedPanels++;
                mListOfHeroesAdded.Add(hero.ObjectId);
                SetScale(heroButtonObj);
            }
        }
    }

    /// <summary>
    /// Last pass: every hero in the hero data list not yet recorded gets a disabled
    /// "locked_button"; these ids are not added to mListOfHeroesAdded, and only PlayerId is set,
    /// not PlayerInfo.
    /// </summary>
    void AddLockedHeroesNotInDefaultProfile()
    {
        int pointsAvailable = mPlayerSelectionPoints.Count;
        List<HeroData> allHeroesList = Singleton<HdHeroDataManager>.Instance.DataList;
        foreach (var heroData in allHeroesList)
        {
            if (mCountOfUsedPanels >= pointsAvailable)
            {
                HdDebug.Warning("More than " + pointsAvailable + " players available");
                break;
            }

            if (mListOfHeroesAdded.Contains(heroData.ObjectId) == false)
            {
                GameObject heroButtonObj = Instantiate(mHeroButtonPrefab) as GameObject;
                heroButtonObj.name = "locked_button";

                UISysFontLabel[] labels = heroButtonObj.GetComponentsInChildren<UISysFontLabel>();
                foreach (var label in labels)
                {
                    if (label.gameObject.name == "NameLabel")
                    {
                        label.Text = LocaleManager.GetString(heroData.DisplayName);
                        if (heroData.ObjectId == "hero_rhesus")
                        {
                            // Rhesus will always be hidden.
                            label.gameObject.SetActive(false);
                        }
                        else
                        {
                            label.gameObject.SetActive(true);
                        }
                    }
                    else if (label.gameObject.name == "XPLabel")
                    {
                        label.gameObject.SetActive(false);
                    }
                }

                UIImageButton button = heroButtonObj.GetComponent<UIImageButton>();
                button.isEnabled = false;
                button.isDragable = true;

                DragDropObjectUI dragDropObjectUI = heroButtonObj.GetComponent<DragDropObjectUI>();
                dragDropObjectUI.enabled = false;
                dragDropObjectUI.PlayerId = heroData.ObjectId;
                dragDropObjectUI.SetHeroIcon(heroData.ObjectId, false);

                Transform lockIcon = heroButtonObj.transform.FindChild("Lock");
                Transform unknownHeroIcon = heroButtonObj.transform.FindChild("UnknownChar");
                // Rhesus shows only the unknown-character icon with no lock and no head; every
                // other hero shows both the lock and its head icon.
                if (heroData.ObjectId =="hero_rhesus")
                {
                    // special behaviour for rhesus
                    unknownHeroIcon.gameObject.SetActive(true);
                    lockIcon.gameObject.SetActive(false);
                    dragDropObjectUI.HideHeroHeadIcon();
                }
                else
                {
                    unknownHeroIcon.gameObject.SetActive(false);
                    lockIcon.gameObject.SetActive(true);
                    dragDropObjectUI.ShowHeroHeadIcon();
                }

                ShowValidityOfRule(heroButtonObj, heroData.ObjectId);
                AddToSelectionPoint(heroButtonObj);
                mCountOfUsedPanels++;
                SetScale(heroButtonObj);
            }
        }
    }

    /// <summary>
    /// Lays the active points out in one row centred on x = 0 while keeping each point's y and z.
    /// </summary>
    void CenterUsedPanels()
    {
        // With one button, the first list entry is moved to x = 0; when points start empty, that
        // entry is where AddToSelectionPoint put the first button.
        if (mCountOfUsedPanels == 1)
        {
            foreach (var selectionPoint in mPlayerSelectionPoints)
            {
                Vector3 firstPointPos = selectionPoint.transform.localPosition;
                selectionPoint.transform.localPosition = new Vector3(0, firstPointPos.y, firstPointPos.z);
                break;
            }
        }
        else
        {
            float distanceBetweenTwoSelectionPoints = 50f;
            float zeroPos = 0.0f;
            // Example: a surface width of 100 and three buttons give 3 * (100 + 50) = 450.
            float fullPanelWidth = mCountOfUsedPanels * (mDragAndDropSurfaceWidth + distanceBetweenTwoSelectionPoints);
            // Continuing the example: startPos = -(225 - 50 - 25) = -150, so the points land at
            // -150, 0 and 150; two buttons give -75 and 75.
            float startPos = zeroPos - ((fullPanelWidth / 2.0f) - (mDragAndDropSurfaceWidth / 2.0f) - (distanceBetweenTwoSelectionPoints / 2.0f));

            int usedPoints = 0;
            foreach (var selectionPoint in mPlayerSelectionPoints)
            {
                // Points turned off by DisableUnusedPanels are skipped and do not take a slot in
                // the row.
                if (selectionPoint.activeInHierarchy == true)
                {
                    float posX = startPos + (usedPoints * (mDragAndDropSurfaceWidth + distanceBetweenTwoSelectionPoints));
                    Vector3 firstPointPos = selectionPoint.transform.localPosition;
                    selectionPoint.transform.localPosition = new Vector3(posX, firstPointPos.y, firstPointPos.z);
                    usedPoints++;
                }
            }
        }
    }

    /// <summary>
    /// Searches the battle's constraint rules for the hero rule targeting this hero, stopping at
    /// the first match, then switches off both the recommended and failed indicators on the button.
    /// </summary>
    void ShowValidityOfRule(GameObject heroButton, string playerId)
    {
        BattleData battleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;

        Rule ruleForHero = null;
        for (int index = 0; index < battleData.ConstraintData.Count; ++index)
        {
            ruleForHero = battleData.ConstraintData[index].GetRule(RuleProperty.Hero);

            if (ruleForHero.TargetData == playerId)
            {
                break;
            }
        }

        StatusOfRule status = heroButton.GetComponent<StatusOfRule>();

        status.RuleRecommended.SetActive(false);
        status.RuleFailed.SetActive(false);
    }

    /// <summary>
    /// Plays the button's drag-drop animation when it has a DragDropObjectUI; buttons without one
    /// are left unchanged.
    /// </summary>
    void SetScale(GameObject heroButton)
    {
        DragDropObjectUI dragDropObjectUI = heroButton.GetComponent<DragDropObjectUI>();
        if (dragDropObjectUI != null)
        {
            dragDropObjectUI.PlayDragDropAnimation(true);
        }
    }

    /// <summary>
    /// Hides the rule status of a button that has a StatusOfRule and does nothing otherwise.
    /// </summary>
    void HideValidityOfRule(GameObject heroButton)
    {
        StatusOfRule status = heroButton.GetComponent<StatusOfRule>() ;
        if (status != null)
        {
            status.HideRuleStatus();
        }
    }

    /// <summary>
    /// Hides the rule status on each placed hero button that has a DragDropObjectUI; null points
    /// and points without a button are skipped.
    /// </summary>
    public void RefreshPlayerData()
    {
        foreach (var selectionPoint in mPlayerSelectionPoints)
        {
            if (selectionPoint != null)
            {
                UIImageButton button = selectionPoint.GetComponentInChildren<UIImageButton>();
                if (button != null)
                {
                    DragDropObjectUI dragDropObjectUI = button.gameObject.GetComponent<DragDropObjectUI>();
                    if (dragDropObjectUI != null)
                    {
                        HideValidityOfRule(button.gameObject);
                    }
                }
            }
        }
    }
}
