/*
 * A font picker: pressing the down button fills a grid with one button per font, each tagged with
 * its list index, and releasing one of those copies that font's name into the text box, empties
 * the grid and raises the changed flag. Assigning FontList selects its first entry. Callers read
 * FontChanged and clear it themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class DropDownMenu : MonoBehaviour {

	public UISysFontLabel mTextInBox;
	public UIImageButton mDownButton;

	public GameObject mItemPrefab;
	public GameObject mGrid;
	public GameObject mItemData;

	private List<FontDetail> mDataList;
	private bool mFontChanged;

	// Use this for initialization
	void Start () {
		// The button's object name is passed as its user data, so ProcessButton only sees "Down"
		// if that object is named so.
		mDownButton.SetOnReleased(ProcessButton, mDownButton.gameObject.name);
	}
	
	// Update is called once per frame
	void Update () {
	}

	public string FontName {
		get {return mTextInBox.Text;}
	}

	public bool FontChanged {
		get {return mFontChanged;}
		set {mFontChanged = value;}
	}

	public List<FontDetail> FontList {
		get {return mDataList;}
		set
		{
			mDataList = value;
			if(mDataList.Count > 0)
			{
				mTextInBox.Text = mDataList[0].FontName;
				// An empty list clears the text but leaves the flag as it was.
				mFontChanged = true;
			}
			else
			{
				mTextInBox.Text = string.Empty;
			}
			mTextInBox.ForceUpdate = false;
		}
	}

	void ProcessButton(UIImageButton button, string userData)
	{
		switch(userData)
		{
		case "Down":
			PopulateList();
			break;

		default:
			// Any other tag is an index string set in PopulateList, for example "2" selects
			// mDataList[2].
			int index = int.Parse(userData);
			mTextInBox.Text = mDataList[index].FontName;
			mTextInBox.ForceUpdate = false;
			DestroyAllChildren();
            mFontChanged = true;
			break;
		}
	}

	void PopulateList()
	{
		DestroyAllChildren();
		UIGrid grid = mGrid.GetComponentInChildren<UIGrid>();
		for(int i = 0; i < mDataList.Count; i++)
		{
			GameObject itemObj = GameObject.Instantiate(mItemPrefab) as GameObject;
			itemObj.SetActive(true);
			GameObject dataPivot = HdGameObjectUtils.FindChildRecursively(itemObj, "DataPivot");
			GameObject dataObj = GameObject.Instantiate(mItemData) as GameObject;
			dataObj.SetActive(true);
			UISysFontLabel label = dataObj.GetComponentInChildren<UISysFontLabel>();
			label.color = Color.black;
			label.Text = mDataList[i].DisplayName;

			// The label goes under the item's DataPivot child, keeping the template's scale, with
			// z at -1.
			dataObj.transform.parent = dataPivot.transform;
			dataObj.transform.localScale = mItemData.transform.localScale;
			dataObj.transform.localPosition = new Vector3(0, 0, -1);
			
			UIImageButton itemButton = itemObj.GetComponentInChildren<UIImageButton>();
			itemButton.SetOnReleased(ProcessButton, i.ToString());
			itemButton.isDragable = true;
			
			itemObj.transform.parent = mGrid.transform;
			itemObj.transform.localScale = mItemPrefab.transform.localScale;
			itemObj.transform.localPosition = new Vector3(0, 0, -1);
			
			grid.Reposition();
			grid.ResetGrid();
		}
	}

	public void DestroyAllChildren()
	{
		List<GameObject> _kill_list = new List<GameObject>();
		foreach (Transform _child in mGrid.transform) 
		{
			_kill_list.Add(_child.gameObject);
			foreach (Transform _grandchild in _child.gameObject.transform) 
			{
				_kill_list.Add(_grandchild.gameObject);
			}
		}
		
		// Objects are first collected, then removed, so the hierarchy doesn't change while it is
		// being enumerated. Unparenting takes each object out of the grid at once, because Destroy
		// only takes effect at the end of the frame.
		for(int i = _kill_list.Count -1; i >= 0; i--)
		{
			_kill_list[i].transform.parent = null;
			Destroy(_kill_list[i]);
		}
		_kill_list.Clear();
	}
}
