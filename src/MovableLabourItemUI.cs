/*
 * Shows one labour entry on the world map. On Start and on each enable, it makes a fresh copy of
 * the Image material, assigns it to the background texture and loads the image of the labour the
 * controller is showing. Update resizes the connecting line every frame to fill the gap between
 * the dotted line and the arrow.
 */
using UnityEngine;

public class MovableLabourItemUI : MonoBehaviour {

	public UITexture mLabourBackgroundTexture;
    public GameObject mBattleButtonAnchorPoint;
    public GameObject mDottedLine;
    public GameObject mArrorPointer;
    public UISprite mConnectedLine;
    public UISysFontLabel mScrollText;
    public GameObject mAchievementRoot;
    public GameObject mSFHPivot;
    /// <summary>
    /// While this is null, Start and OnEnable leave the background texture as it is.
    /// </summary>
    private HdWorldMapController mController;
    private Vector3 mInitialPosition;
    private Material mLabourMaterial;
    public HdWorldMapController WorldMapController
    {
        get { return mController; }
        set { mController = value; }
    }

    public Vector3 InitialPosition
    {
        get { return mInitialPosition; }
        set { mInitialPosition = value; }
    }

	// Use this for initialization
	void Start ()
    {
        if (mController != null)
        {
            // The index is clamped to the labour list range, so index 7 with 5 labours uses 4.
            int index = Mathf.Clamp(mController.ShowingLabourIndex, 0, Main.Instance.playerProfile.LabourManager.AllLabours.Count - 1);
            // Instantiate makes a new material each time, so the previous copy is destroyed first.
            if (mLabourMaterial != null) Destroy(mLabourMaterial);
            mLabourMaterial = Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
            mLabourBackgroundTexture.material = mLabourMaterial;
            Texture2D tex = Resources.Load(Main.Instance.playerProfile.LabourManager.AllLabours[index].LabourPackageData.ImagePath, typeof(Texture2D)) as Texture2D; ;
            mLabourBackgroundTexture.material.mainTexture = tex;
        }
	}

    void OnEnable()
    {
        if (mController != null)
        {
            int index = Mathf.Clamp(mController.ShowingLabourIndex, 0, Main.Instance.playerProfile.LabourManager.AllLabours.Count - 1);
            if (mLabourMaterial != null) Destroy(mLabourMaterial);
            mLabourMaterial = Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
            mLabourBackgroundTexture.material = mLabourMaterial;
            Texture2D tex = Resources.Load(Main.Instance.playerProfile.LabourManager.AllLabours[index].LabourPackageData.ImagePath, typeof(Texture2D)) as Texture2D; ;
            mLabourBackgroundTexture.material.mainTexture = tex;
        }

        // Records the local position on each enable, overwriting any value set through
        // InitialPosition.
        mInitialPosition = gameObject.transform.localPosition;
    }
	
	void Update ()
    {
        Vector3 tempVector = mDottedLine.transform.localPosition;
        float dottedScaleX = mDottedLine.transform.localScale.x;
        Vector3 tempArrorVec = mArrorPointer.transform.localPosition;
        // The line length is the gap from the dotted line's end (its position plus its x scale) to
        // the arrow. With the dotted line at x 10, scale 20 and the arrow at x 50, the length is
        // 20.
        float newScaleX = tempArrorVec.x - (tempVector.x + dottedScaleX);

        Vector3 tempVect = mConnectedLine.gameObject.transform.localScale;
        tempVect.x = newScaleX;

        mConnectedLine.gameObject.transform.localScale = tempVect;
	}

    /// <summary>
    /// Sets the status of dotted line and other components to show mission completion result
    /// </summary>
    /// <param name="status">Indicates the visibility status</param>
    public void SetStatusOfDottedLine(bool status)
    {
        // Shows or hides the dotted line, arrow, connecting line and scroll text together.
        mDottedLine.SetActive(status);
        mArrorPointer.SetActive(status);
        mConnectedLine.gameObject.SetActive(status);
        mScrollText.gameObject.SetActive(status);
    }

    public void SetStatusOfChampionQuestRoot(bool status)
    {
        if (mAchievementRoot != null)
        {
            mAchievementRoot.SetActive(status);
        }
    }
}
