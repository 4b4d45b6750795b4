/*
 * Builds the hero buttons for the players chosen for the current mission and lays them out across
 * a row of drop surfaces. Start creates one button per selected player, up to the number of
 * surfaces, sets its labels and drag component, and attaches it to the first empty surface. It
 * then hides surfaces left empty, spaces the used ones symmetrically around x = 0 and turns off
 * dragging unless DragDrop was set beforehand. RefreshPlayerData, run from Start and on each
 * enable, marks each button against the battle's hero rules and shows the instruction label when
 * any rule has failed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SelectedPlayersPanelUI : MonoBehaviour
{
	private const string HERO_BUTTON = "selected_hero_button";
	private const string NAME = "NameLabel";
	private const string XP = "XPLabel";
	private const string LOCK = "Lock";

	public List<GameObject> mPlayerSelectionPoints;
	public GameObject mHeroButtonPrefab;
	public UISysFontLabel mInstruction;
	
    /// <summary>
    /// Number of buttons placed by Start; CenterUsedPanels spaces the used surfaces from it.
    /// </summary>
    private int mCountOfUsedPanels;
	
	/// <summary>
	/// Width of the drop surface's BoxCollider, taken from the surface a button was last attached
	/// to; stays zero if none has a collider, and the spacing then uses the gap alone.
	/// </summary>
	private float mDragAndDropSurfaceWidth;
	
	private bool mEnableDragDrop;
	
	// Use this for initialization
	void Start ()
	{
	    int numOfHeroPanels = mPlayerSelectionPoints.Count;
        mCountOfUsedPanels = 0;

	    
        PlayerInfoData[] selectedPlayers = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
	    foreach (PlayerInfoData playerData in selectedPlayers)
        {
            // Players beyond the number of surfaces are dropped with a warning rather than placed.
            if (mCountOfUsedPanels >= numOfHeroPanels)
            {
                HdDebug.Warning("More than " + numOfHeroPanels + " players selected");
                break;
            }

	        GameObject heroButtonObj =  Instantiate(mHeroButtonPrefab) as GameObject;
            heroButtonObj.name = HERO_BUTTON;

            UISysFontLabel[] uiLabel = heroButtonObj.GetComponentsInChildren<UISysFontLabel>();
            foreach(UISysFontLabel label in uiLabel)
            {
                if(label.gameObject.name == NAME)
                {
                    label.Text = LocaleManager.GetString(playerData.HeroData.DisplayName);
                }
                else if(label.gameObject.name == XP)
                {
                    label.gameObject.SetActive(false);
                }
            }
	
             // Every prefab instance needs a "Lock" child and a DragDropObjectUI component, as
             // both are used without a null check.
             Transform tTransform = heroButtonObj.transform.FindChild(LOCK); 
             tTransform.gameObject.SetActive(false); 

    
           
            DragDropObjectUI dragableObject = heroButtonObj.GetComponent<DragDropObjectUI>();
            
            // Locked players get a button whose drag component is disabled.
            dragableObject.enabled = playerData.IsUnlocked;
            
            dragableObject.PlayerInfo = playerData;
            dragableObject.PlayerId = playerData.HeroData.ObjectId;
            dragableObject.name = HERO_BUTTON;
            dragableObject.SetHeroIcon(playerData.HeroData.ObjectId, true);

            MissionData curMissionData = Main.Instance.playerProfile.LabourManager.CurrentLabour.GetSelectedMission().CurrentMissionData;

            // Story and generic missions show the team without allowing it to be rearranged by
            // dragging.
            if((curMissionData.MissionType == eMissionType.StoryMission) || (curMissionData.MissionType == eMissionType.GenericMission))
            {
                dragableObject.IsDraggable = false;  
            }
            else
            {
                dragableObject.IsDraggable = true;
            }           

            AddToSelectionPoint(heroButtonObj);
            
            ++mCountOfUsedPanels;
        }
		
		DisableUnusedPanels();
        CenterUsedPanels();
		
        // DragDrop must be set before Start runs; left false, every button's drag component is
        // turned off after layout.
        if(!mEnableDragDrop)
        {
            SetStatusForAllButtons(false);
        }
                
        RefreshPlayerData();
   }

    /// <summary>
    /// On the first enable this runs before Start, when no buttons exist yet, so nothing is marked
    /// until Start calls it again.
    /// </summary>
    void OnEnable()
    {
        RefreshPlayerData();
    }
    
    /// <summary>
    /// For each surface holding a button, finds the selected player with the same ObjectId, plays
    /// its drag-drop animation and shows its rule status; buttons whose player is no longer
    /// selected are skipped.
    /// </summary>
    public void RefreshPlayerData()
    {
        PlayerInfoData[] selectedPlayers = Main.Instance.playerProfile.PlayerManager.SelectedPlayers;
        
        foreach(GameObject tDragDropSurfacce in mPlayerSelectionPoints)
        {
            if(tDragDropSurfacce != null)
            {
                UIImageButton tButton = tDragDropSurfacce.GetComponentInChildren<UIImageButton>();
                if(tButton != null)
                {
                    DragDropObjectUI tObjDragDrop = tButton.gameObject.GetComponent<DragDropObjectUI>();
                    if(tObjDragDrop != null)
                    {
                        foreach (PlayerInfoData playerData in selectedPlayers)
                        {
                            if (playerData.ObjectId == tObjDragDrop.PlayerInfo.ObjectId)
                            {
                                tObjDragDrop.PlayDragDropAnimation(true);
                                ShowValidityOfRule(tButton.gameObject, playerData.ObjectId);
                                break;
                            }
                        }
                    }
                }
            }
        }
        
        ShowTeamSelectionInstruction();
    }

    /// <summary>
    /// Attaches to the first surface with no button in it, so buttons fill surfaces in list order.
    /// </summary>
    private void AddToSelectionPoint(GameObject heroButtonObj)
    {
        foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
        {
            if (tDragDropSurfacce.GetComponentInChildren<UIImageButton>() == null)
            {
                DragDropSurfaceUI tSurface = tDragDropSurfacce.GetComponentInChildren<DragDropSurfaceUI>();
                tSurface.AttachToSurface(heroButtonObj, false);
                    
                if(tSurface.collider != null)
                {
                    BoxCollider bc = tSurface.GetComponent<BoxCollider>();
                    mDragAndDropSurfaceWidth = bc.size.x; 
                }
                
                break;
            }
        }
    }
    
    private void SetStatusForAllButtons(bool status)
    {
         foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
        {
            DragDropObjectUI tDragDropObject = tDragDropSurfacce.GetComponentInChildren<DragDropObjectUI>();
            if(tDragDropObject != null)
            {
                tDragDropObject.enabled = status;
            }
        }
    }

    private void DisableUnusedPanels()
    {
        foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
        {
            if (tDragDropSurfacce.GetComponentInChildren<DragDropObjectUI>() == null)
            {
                tDragDropSurfacce.SetActive(false);
            }
        }
    }

    /// <summary>
    /// One button is moved to x = 0 on the first surface, which is where the first button was
    /// attached. Otherwise active surfaces are spaced one width plus a 100 gap apart, starting at
    /// minus half the total span: with width 200 and three buttons the span is 900, the start is
    /// -(450 - 100 - 50) = -300, and the surfaces land at -300, 0 and 300.
    /// </summary>
    private void CenterUsedPanels()
    {
        if(mCountOfUsedPanels == 1)
        {
            foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
            {         
                Vector3 originalPos = tDragDropSurfacce.transform.localPosition;
                tDragDropSurfacce.transform.localPosition = new Vector3(0, originalPos.y,originalPos.z);
                break;
            }
        }
        else
        {
            float interButtonGap = 100.0f;
            float startXPos = 0f;
            
            float y = mCountOfUsedPanels * (mDragAndDropSurfaceWidth + interButtonGap);
            
            float boundValue = startXPos - (y/2 - mDragAndDropSurfaceWidth/2 - interButtonGap/2);
            
            int index = 0;
            
            foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
            {
                if(tDragDropSurfacce.activeInHierarchy)
                {
                    float xPos = boundValue + index * (mDragAndDropSurfaceWidth + interButtonGap);
                    Vector3 originalPos = tDragDropSurfacce.transform.localPosition;
                    tDragDropSurfacce.transform.localPosition = new Vector3(xPos, originalPos.y,originalPos.z);
                  
                    index++;
                } 
            }
        }
    }
    
    /// <summary>
    /// Uses the first constraint whose Hero rule targets this player; with no such rule, both the
    /// recommended and failed indicators are hidden.
    /// </summary>
    private void ShowValidityOfRule(GameObject heroButton, string playerId)
    {
        BattleData battleData = Main.Instance.playerProfile.LabourManager.CurrentBattleData;
        
        Rule r = null;
        
        for(int i=0; i<battleData.ConstraintData.Count;i++)
        {
            r = battleData.ConstraintData[i].GetRule(RuleProperty.Hero);
            if(r != null && r.TargetData == playerId)
            {
                break;
            }
            else
            {
                r = null;
            }
        }
        
        StatusOfRule status = heroButton.GetComponent<StatusOfRule>();
        
        if(r != null)
        {
            status.ShowRuleStatus(r,RuleProperty.Hero, true, false, false);
        }
        else
        {
            status.RuleRecommended.SetActive(false);
            status.RuleFailed.SetActive(false);
        }
    }
    
    /// <summary>
    /// The instruction label is shown when at least one button shows its failed-rule indicator, and
    /// hidden otherwise.
    /// </summary>
    private void ShowTeamSelectionInstruction()
    {
        bool hasFailedbuttons = false;
        
        foreach (GameObject tDragDropSurfacce in mPlayerSelectionPoints)
        {
            if(tDragDropSurfacce != null)
            {
                UIImageButton tButton = tDragDropSurfacce.GetComponentInChildren<UIImageButton>();
                if(tButton != null)
                {
                    StatusOfRule tSor = tButton.GetComponent<StatusOfRule>();
                    if(tSor != null)
                    {
                        if(tSor.RuleFailed.gameObject.activeInHierarchy || tSor.RuleFailed.gameObject.activeInHierarchy)
                        {
                            hasFailedbuttons = true;
                        }
                    }
                }
            }
        }
        
        if(hasFailedbuttons)
        {
            mInstruction.gameObject.SetActive(true);
        }
        else
        {
            mInstruction.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Read in Start, so it only has an effect when set before Start runs.
    /// </summary>
    public  bool  DragDrop
    {
        get { return mEnableDragDrop; }
        set { mEnableDragDrop = value; }
    }
}
