/*
 * Builds the visuals for one pack item by cloning three template objects (thumbnail, name label
 * and data label) and placing each clone at a named pivot child of this button. Each SetItemData
 * call instantiates new children, so it is meant to be called once per button. The material
 * created for the thumbnail belongs to this component and is destroyed with it.
 */
using UnityEngine;

public class PackButtonUI : MonoBehaviour
{
	/// <summary>
	/// Templates that get cloned. The name and data templates are optional; the texture clone is
	/// made only when the thumbnail loads.
	/// </summary>
	public GameObject mItemTexture;
	public GameObject mItemNameObject;
	public GameObject mItemDataObject;
	
	private UISysFontLabel mButtonStatus;
	private UISysFontLabel mItemName;
	private UISysFontLabel mItemDataText;
	
	private ItemData mItemData;
	/// <summary>
	/// Per-button material instance, so that setting its texture leaves the shared asset untouched.
	/// </summary>
	private Material mPackMaterial;

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		if (mPackMaterial != null)
		{
			Object.Destroy(mPackMaterial);
			mPackMaterial = null;
		}
	}

	public void SetItemData(ItemData data)
	{
		mItemData = data;

		// If the thumbnail is missing, no texture clone is made, but the labels are still built.
		Texture2D tex = Resources.Load(data.ThumbImagePath, typeof(Texture2D)) as Texture2D;
        if (tex != null)
        {
            GameObject lSkillCardItem = Object.Instantiate(mItemTexture) as GameObject;
            lSkillCardItem.SetActive(true);
            UITexture lTexPackImage = lSkillCardItem.GetComponent<UITexture>();
            if (lTexPackImage != null)
            {
                mPackMaterial = Object.Instantiate(Resources.Load("Material/Image", typeof(Material))) as Material;
                lTexPackImage.material = mPackMaterial;
                lTexPackImage.material.mainTexture = tex;
            }

            // A child named TexturePivot is required. The clone is moved to its world position
            // after being parented to this button.
            GameObject lAnchor = HdGameObjectUtils.FindChildRecursively(gameObject, "TexturePivot");
            lSkillCardItem.transform.parent = gameObject.transform;
            // Copies the template's scale onto the clone after reparenting.
            lSkillCardItem.transform.localScale = mItemTexture.transform.localScale;
            lSkillCardItem.transform.position = lAnchor.transform.position;
        }

		if(mItemNameObject != null)
		{
			GameObject lAnchor = HdGameObjectUtils.FindChildRecursively(gameObject, "NamePivot");

			GameObject lItemName = Object.Instantiate(mItemNameObject) as GameObject;
			lItemName.SetActive(true);
			mItemName = lItemName.GetComponent<UISysFontLabel>();
			// The item name is used as a locale key.
			mItemName.Text = LocaleManager.GetString(mItemData.Name);
			mItemName.ForceUpdate = false;
			
			lItemName.transform.parent = gameObject.transform;
			lItemName.transform.position = lAnchor.transform.position;
		}

		if(mItemDataObject != null)
		{
			GameObject lAnchor = HdGameObjectUtils.FindChildRecursively(gameObject, "ItemDataPivot");
			GameObject lItemData = Object.Instantiate(mItemDataObject) as GameObject;
			lItemData.SetActive(true);
			mItemDataText = lItemData.GetComponent<UISysFontLabel>();
			// The data label starts empty.
			mItemDataText.Text = string.Empty;
			mItemDataText.ForceUpdate = false;
			
			lItemData.transform.parent = gameObject.transform;
			lItemData.transform.position = lAnchor.transform.position;
		}
	}
}
