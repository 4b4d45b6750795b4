/*
 * Builds the in-game leaderboard popup as two pages on one grid. Page 1 lists leaderboards, cloned
 * from a row template; page 2 lists the scores of the selected board, each row showing rank, name
 * and score, with an avatar that loads asynchronously. mPageIndex records which page is shown, and
 * Back acts only on page 2, rebuilding page 1 from cached leaderboards or requesting them again.
 * Clicking a leaderboard name stores its id in SelectedLeaderboardName and asks the manager for
 * friend scores. CreatePlayerButtons later reads the scores under that same key, and avatar
 * materials created per row are destroyed whenever rows are cleared or the component is destroyed.
 */
using System.Collections.Generic;

using UnityEngine;

public class GCLeaderboardUI : MonoBehaviour
{
    /// <summary>
    /// Inspector references: mGridPoint holds the UIGrid that parents every row, and the other
    /// objects are templates that get cloned.
    /// </summary>
    public GameObject mGridPoint;
	public GameObject mEventItem;
    public List<UIImageButton> mAllButtons;
    public GameObject mTitle;
    public GameObject mLeaderboardEntry;
    public GameObject mNameObject;
    public GameObject mRankObject;
    public GameObject mScoreObject;
    
    /// <summary>
    /// Increases by one for each score row built, so each row's labels draw above those of the rows
    /// before it.
    /// </summary>
    private int mDepth = 1;
    /// <summary>
    /// Set to 1 while the leaderboard list is shown and to 2 while scores are shown.
    /// </summary>
    private int mPageIndex;
    private string mSelectedLeaderboardName = string.Empty;
    private bool mShowLeaderboards = true;
    private GameObject mNamePosition;
    private GameObject mRankPosition;
    private GameObject mScorePosition;
    private List<Material> mAvatarMaterials = new List<Material>();

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < mAllButtons.Count; ++i)
        {
            // Each button passes its GameObject name as data, so ProcesssButtons dispatches on
            // names such as "Back" and "Close".
            mAllButtons[i].SetOnReleased(ProcesssButtons, mAllButtons[i].gameObject.name);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void DestroyAllObjects()
    {
		// Clears the grid's children and then frees the avatar materials, which do not belong to
		// those children.
		UIGrid uiGrid = mGridPoint.GetComponentInChildren<UIGrid>();
		uiGrid.ResetGrid();
		uiGrid.DestoryChildren();
		DestroyAvatarMaterials();
     }

    void OnDestroy()
    {
        DestroyAvatarMaterials();
    }

    private void DestroyAvatarMaterials()
    {
        for (int i = 0; i < mAvatarMaterials.Count; ++i)
        {
            if (mAvatarMaterials[i] != null)
            {
                // Materials made with Instantiate in applyImage are separate assets and are not
                // destroyed along with the objects that use them, so they are destroyed here.
                Destroy(mAvatarMaterials[i]);
            }
        }
        mAvatarMaterials.Clear();
    }

	public void InitializeLeaderboadrs(List<GameCenterLeaderboard> allLeaderboards)
    {
        // Marks the list page as showing, which makes Back a no-op until a score page is opened.
        mPageIndex = 1;
		UISysFontLabel labelTitle = mTitle.GetComponentInChildren<UISysFontLabel>();
		if (labelTitle != null)
		{
			labelTitle.Text = LocaleManager.GetString("leaderboard");
		}

		for (int i = 0; i < allLeaderboards.Count; ++i)
        {
			GameObject uiLeaderboardEntry = (GameObject)(GameObject.Instantiate(mLeaderboardEntry));
			uiLeaderboardEntry.SetActive(true);

			GameObject uiRankObject = HdGameObjectUtils.FindChildRecursively(uiLeaderboardEntry, "Rank");
			if (uiRankObject != null)
			{
				UILabel uiRank = uiRankObject.GetComponentInChildren<UILabel>();
				if (uiRank != null)
				{
					// Shows the 1-based list position, so the third leaderboard reads "3".
					uiRank.text = (i + 1).ToString();
				}
			}

			GameObject uiTitleObject = HdGameObjectUtils.FindChildRecursively(uiLeaderboardEntry, "Name");
			if (uiTitleObject != null)
			{
				UILabel uiTitle = uiTitleObject.GetComponentInChildren<UILabel>();
				if (uiTitle != null)
				{
					uiTitle.text = allLeaderboards[i].title;
					GameObject uiButtonObject = HdGameObjectUtils.FindChildRecursively(uiLeaderboardEntry, "NameButton");
					if (uiButtonObject != null)
					{
						UIButton buttonScript = uiButtonObject.GetComponent<UIButton>();
						if (buttonScript != null)
						{
							// The leaderboard id, turned into a string by concatenation, becomes
							// the data that ProcessLeaderboard receives.
							buttonScript.SetDelegate(ProcessLeaderboard, "" + allLeaderboards[i].leaderboardId);
						}

						BoxCollider collider = uiButtonObject.GetComponent<BoxCollider>();
						Vector3 size = collider.size;
				
						// The hit box width is the printed text width times the font's character
						// size. The centre is then set to half that width so the box starts at the
						// label's left edge; a width of 120 gives a centre x of 60 and covers 0 to
						// 120.
						float newWidth = uiTitle.font.CalculatePrintedSize(uiTitle.text,false, UIFont.SymbolStyle.None).x * uiTitle.font.bmFont.charSize;
						size.x = newWidth;

						collider.size = size;

						Vector3 center = collider.center;
						center.x = (size.x / 2.0f);
						collider.center = center;
					}
				}
				
				// Parented to the grid with the template's scale and z of -1; UIGrid.Reposition
				// below sets the final layout.
				uiLeaderboardEntry.transform.parent = mGridPoint.transform;
				uiLeaderboardEntry.transform.localScale = mEventItem.transform.localScale;
				uiLeaderboardEntry.transform.localPosition = new Vector3(0, 0, -1);
			}
        }
        UIGrid uiGrid = mGridPoint.GetComponentInChildren<UIGrid>();
		uiGrid.Reposition();
    }

    public void CreatePlayerButtons(Dictionary<string, HdScoreboard> entries)
    {
        // The template is activated only while its position markers are looked up, and deactivated
        // again so that only clones are visible.
        mEventItem.SetActive(true);
        mNamePosition = HdGameObjectUtils.FindChildRecursively(mEventItem, "NamePosition");
        mRankPosition = HdGameObjectUtils.FindChildRecursively(mEventItem, "RankPosition");
        mScorePosition = HdGameObjectUtils.FindChildRecursively(mEventItem, "ScorePosition");
        mEventItem.SetActive(false);


        mPageIndex = 2;
        UISysFontLabel labelTitle = mTitle.GetComponentInChildren<UISysFontLabel>();
        if (labelTitle != null)
        {
			labelTitle.Text = mSelectedLeaderboardName;
        }

		// mSelectedLeaderboardName must be a key in entries; the dictionary indexer throws
		// KeyNotFoundException otherwise.
		for (int score_index = 0; score_index < entries[mSelectedLeaderboardName].AllScore.Count; ++score_index)
		{
            GameObject uiBackground = (GameObject)(GameObject.Instantiate(mEventItem));
			uiBackground.SetActive(true);

            bool isFriend = false;
			// Friend rows are tinted yellow, both the background and each of the three labels.
			if (entries[mSelectedLeaderboardName].AllScore[score_index].IsFriend)
            {
                isFriend = true;
				GameObject uiImageObject = HdGameObjectUtils.FindChildRecursively(uiBackground, "Background");
				if (uiImageObject != null)
				{
					UISprite uiImage = uiImageObject.GetComponent<UISprite>();
					if (uiImage != null)
					{
						uiImage.color = new Color(1.0f, 1.0f, 0.0f, 1.0f);
					}
				}
            }

			GameObject uiRankObject = (GameObject)(GameObject.Instantiate(mRankObject));
			uiRankObject.SetActive(true);

			if (uiRankObject != null)
		    {
				UISysFontLabel uiRank = uiRankObject.GetComponentInChildren<UISysFontLabel>();
				if (uiRank != null)
				{
					uiRank.Text = entries[mSelectedLeaderboardName].AllScore[score_index].Rank.ToString();
					uiRank.ForceUpdate = false;
                    // Every label in this row shares the row's depth value.
                    uiRank.depth = mDepth;
                    if (isFriend)
                    {
                        uiRank.color = new Color(1.0f, 1.0f, 0.0f, 1.0f);
                    }
				}
				
				uiRankObject.transform.parent = uiBackground.transform;
				uiRankObject.transform.localPosition = mRankPosition.transform.localPosition; 
			}

			GameObject uiThumbnail = (GameObject)(GameObject.Instantiate(mNameObject));
			uiThumbnail.SetActive(true);
			if (uiThumbnail != null)
            {
				UISysFontLabel uiThumbnailText = uiThumbnail.GetComponentInChildren<UISysFontLabel>();
				if (uiThumbnailText != null)
				{
                    uiThumbnailText.Text = entries[mSelectedLeaderboardName].AllScore[score_index].User;
                    uiThumbnailText.ForceUpdate = false;
                    uiThumbnailText.depth = mDepth;
                    if (isFriend)
                    {
                        uiThumbnailText.color = new Color(1.0f, 1.0f, 0.0f, 1.0f);
                    }

                    GameObject uiButtonObject = HdGameObjectUtils.FindChildRecursively(uiBackground, "NameButton");
					if (uiButtonObject != null)
					{
						UIButton uiButtonScripts = uiButtonObject.GetComponent<UIButton>();
						if (uiButtonScripts != null)
						{
							// The player id is passed as data to ProcessName.
							uiButtonScripts.SetDelegate(ProcessName, "" + entries[mSelectedLeaderboardName].AllScore[score_index].PlayerId);
						}

						BoxCollider collider = uiButtonObject.GetComponent<BoxCollider>();
						Vector3 size = collider.size;

						// Unlike the leaderboard rows, the width here comes from the rendered
						// system-font texture in pixels, not from bitmap font metrics.
						float newWidth = uiThumbnailText.SystemTexture.TextWidthPixels;
						
						size.x = newWidth;
						collider.size = size;

						Vector3 center = collider.center;
						center.x = (size.x / 2.0f);
						collider.center = center;
					}
				}

				uiThumbnail.transform.parent = uiBackground.transform;
				uiThumbnail.transform.localPosition = mNamePosition.transform.localPosition;
			}
		
            GameObject uiScoreObject = (GameObject)(GameObject.Instantiate(mScoreObject));
			uiScoreObject.SetActive(true);
			if (uiScoreObject != null)
			{
				UISysFontLabel uiScore = uiScoreObject.GetComponentInChildren<UISysFontLabel>();
				if (uiScore != null)
				{
					uiScore.Text = entries[mSelectedLeaderboardName].AllScore[score_index].Score.ToString();
					uiScore.ForceUpdate = false;
                    uiScore.depth = mDepth;

                    if (isFriend)
                    {
                        uiScore.color = new Color(1.0f, 1.0f, 0.0f, 1.0f);
                    }
				}

				uiScoreObject.transform.parent = uiBackground.transform;
				uiScoreObject.transform.localPosition = mScorePosition.transform.localPosition;
			}
			
			
			GameObject gameObject = HdGameObjectUtils.FindChildRecursively(uiBackground, "Image");
			if (gameObject != null)
			{
				UITexture image = gameObject.GetComponent<UITexture>();
				if (image != null)
				{
                    // The avatar loads asynchronously; applyImage runs with the texture later, so
                    // the row shows the template image until then.
                    Singleton<HdGameCenter>.Instance.LoadAvatarImage(entries[mSelectedLeaderboardName].AllScore[score_index].PlayerId, image, applyImage);
				}
			}
			
			uiBackground.transform.parent = mGridPoint.transform;
			uiBackground.transform.localScale = mEventItem.transform.localScale;
			uiBackground.transform.localPosition = new Vector3(0, 0, -1);
            mDepth++;
		}
		
		UIGrid uiGrid = mGridPoint.GetComponentInChildren<UIGrid>();
		uiGrid.Reposition();
    }

    public bool ShowLeaderboardList
    {
        get
        {
            return mShowLeaderboards;
        }
        set
        {
            mShowLeaderboards = value;
        }
    }

    public string SelectedLeaderboardName
    {
        get
        {
            return mSelectedLeaderboardName;
        }
        set
        {
            mSelectedLeaderboardName = value;
        }
    }

    private void applyImage(Texture2D texture, UITexture image, HdFriend friend)
    {
        if (texture != null && image != null)
        {
            // Each avatar gets its own material instance so that setting mainTexture does not
            // change a shared material. The instance is recorded for destruction, and a null
            // texture or image leaves the row untouched.
            image.material = UnityEngine.GameObject.Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
            image.material.mainTexture = texture;
            mAvatarMaterials.Add(image.material);
        }
    }

    private void ProcesssButtons(UIImageButton button, string data)
    {
		Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

        switch (data)
        {
            case "Back":
                {
                    // On the list page, Back does nothing.
                    if (mPageIndex == 2)
                    {
                        DestroyAllObjects();
						// Uses the leaderboards HdGameCenter already holds; when it has none, it
						// asks HdGameCenter to load them instead.
						if (Singleton<HdGameCenter>.Instance.AllLeaderboards.Count > 0)
						{
							InitializeLeaderboadrs(Singleton<HdGameCenter>.Instance.AllLeaderboards);
						}
						else
						{
							Singleton<HdGameCenter>.Instance.LoadAllLeaderboadrs();
						}
                    }
                }
                break;
            case "Close":
                {
					// Clearing the manager's UIScript makes the next incoming result create a
					// fresh popup.
					Singleton<HdGameCenter>.Instance.UIManager.DestroyStack();
					Singleton<HdGameCenter>.Instance.UIManager.UIScript = null;
                }
                break;
        }
    }


    private void ProcessLeaderboard(UIButton button, string buttonID, string data)
    {
        mSelectedLeaderboardName = data;

		// Requests friends-only scores for the chosen board.
		Singleton<HdGameCenter>.Instance.UIManager.LoadAllScores(true, mSelectedLeaderboardName);
    }

    private void ProcessName(UIButton button, string buttonID, string data)
    { 
    }
}
