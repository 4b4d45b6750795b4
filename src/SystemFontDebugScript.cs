/*
 * Shows a sample text rendered in a system font that the user picks from a drop-down. Start hooks
 * every button's release to ProcessButton, using the button's object name as the user data, and
 * then starts an asynchronous text load. That callback decodes the bytes into mData and starts a
 * second load for the font list. The second callback builds FontDetail entries, hands them to the
 * DropDownMenu and renders once. After that, Update polls the menu's FontChanged flag to redraw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

public class FontDetail
{
	public string FontName;
	public string DisplayName;
}

public class SystemFontDebugScript : MonoBehaviour
{
	public List<UIImageButton> mAllButtons = null;
	public GameObject mDropDownObject = null;
	public UISysFontLabel mText = null;
	public UISysFontLabel mTitle = null;
	public GameObject mGrid = null;

	private string mData = null;
	private DropDownMenu mDropDownScript = null;
	// Use this for initialization
	void Start()
	{
		for (var i = 0; i < mAllButtons.Count; ++i)
		{
			mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);
		}
		BundleManager bundleManager = BundleManager.Instance;
		bundleManager.LoadTextAsync("Fonts/SystemFont.txt", OnAssetLoaded, BundleJob.AssetType.Config);
	}

	// Update is called once per frame
	void Update()
	{
		// mDropDownScript stays null until OnFontLoaded runs, so this guard keeps polling idle
		// until both loads have finished.
		if ((mDropDownScript != null) && (mDropDownScript.FontChanged))
		{
			ShowText();
			// The flag is cleared only after redrawing, so each font change causes exactly one
			// redraw.
			mDropDownScript.FontChanged = false;
		}
	}

	public void ShowText()
	{
		// While the menu has no font name, nothing is drawn and the labels keep their previous
		// content.
		if (!String.IsNullOrEmpty(mDropDownScript.FontName))
		{
			mText.FontName = mDropDownScript.FontName;
			mText.Text = mData;
			mText.ForceUpdate = false;
			mTitle.Text = mDropDownScript.FontName;
			mTitle.ForceUpdate = false;
			UIGrid grid = mGrid.GetComponentInChildren<UIGrid>();
			// Resetting and repositioning the grid relays out the children after the label text
			// has changed size.
			grid.ResetGrid();
			grid.Reposition();
		}
	}

	private void OnAssetLoaded(System.Object data, string filePath, string assetID)
	{
		TextAsset textasset = data as TextAsset;
		// The asset's raw bytes are read as UTF-8, so the sample text can hold characters from any
		// script.
		mData = Encoding.UTF8.GetString(textasset.bytes);
		BundleManager bundleManager = BundleManager.Instance;
		bundleManager.LoadTextAsync(GameUtils.getConfigPath("ConfigLocalization/FontList.xml"), OnFontLoaded, BundleJob.AssetType.Config);
	}
	private void OnFontLoaded(System.Object data, string filePath, string assetID)
	{
		TextAsset textasset = data as TextAsset;
		HdXmlReader ConfigReader = new HdXmlReader(textasset, filePath);
		XmlDocument doc = ConfigReader.GetDoc();

		mDropDownScript = mDropDownObject.GetComponent<DropDownMenu>();
		List<FontDetail> FontList = new List<FontDetail>();

		// Each child of the fonts element becomes one FontDetail, in document order.
		for (XmlNode node = doc["fonts"].FirstChild; node != null; node = node.NextSibling)
		{
			FontDetail font = new FontDetail();
			font.FontName = HdXmlUtils.GetString(node, "name");
			font.DisplayName = HdXmlUtils.GetString(node, "display_name");
			FontList.Add(font);
		}

		mDropDownScript = mDropDownObject.GetComponent<DropDownMenu>();
		mDropDownScript.FontList = FontList;
		ShowText();
	}
	void ProcessButton(UIImageButton button, string userData)
	{
		switch (userData)
		{
			// Only a button named Close has an action; releases from any other button are ignored.
			case "Close":
				Main.Instance.GamePlayUIManager.DestroyTOS();
				break;
		}
	}
}
