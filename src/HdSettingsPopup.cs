/*
 * Builds an NGUI window that lists every entry of a Settings object, one prefab row per item,
 * chosen by its type and by whether its value is ranged. Each row binds its slider and optional
 * Default, Decrement, Increment and Toggle buttons to handlers that receive the item id. A handler
 * looks the item up again in mSettings, changes it and refreshes the row. show rebuilds the whole
 * window each time, and closing saves the settings and destroys the window. The handlers find a
 * row's widgets under the parent of the pressed control, so that parent must hold the row's Slider
 * and Value children.
 */
using System;
using UnityEngine;

/// <summary>
/// Popup that shows up when a debug setting is opened.
/// </summary>
public class HdSettingsPopup
{
	/// <summary>
	/// The live window instance; it is null when nothing is shown.
	/// </summary>
	private GameObject mSettingsPrefab;
	/// <summary>
	/// The Settings from the last show call; every handler resolves item ids against it.
	/// </summary>
	private Settings mSettings;
	private bool mIsShowing;

	public HdSettingsPopup ()
	{
		mSettingsPrefab = null;
	}

	~HdSettingsPopup ()
	{
	}
	
	/// <summary>
	/// Opens the debug settings window.
	/// </summary>
	public void show(Settings settings)
	{
		create(settings);

		// This becomes true even when create stopped early because the window or its item grid was
		// not found.
		this.mIsShowing = true;
	}

	/// <summary>
	/// Determines whether this window is opened.
	/// </summary>
	public bool IsShowing()
	{
		return this.mIsShowing;
	}

	/*
	 * PRIVATE
	 */

	/// <summary>
	/// Initializes and shows the window.
	/// </summary>
	private void create(Settings settings)
	{
		mSettings = settings;

		// Removing any earlier window first keeps repeated show calls from stacking copies. It
		// also clears mIsShowing, which show sets again afterwards.
		destroy();

		mSettingsPrefab = UnityEngine.Object.Instantiate(HdResources.Load("Debug/Settings/SettingsList", null)) as GameObject;
		Utils.SetParent(mSettingsPrefab.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center).transform);

		if(mSettingsPrefab == null)
		{
			return;
		}

		GameObject close = UnityUtils.findChild(mSettingsPrefab, "Close");
		UIImageButton closeBtn = close.GetComponent<UIImageButton>();
		// Closing saves first, then tears the window down.
		closeBtn.SetOnReleased(onClosePressed, null);

		UIGrid itemGrid = null;
		//Find the settings Grid.
		var settingsBg = UnityUtils.findChild(mSettingsPrefab, "SettingsBg");
		if(settingsBg != null)
		{
			var itemList = UnityUtils.findChild(settingsBg, "Items");
			if(itemList != null)
			{
				itemGrid = itemList.GetComponent<UIGrid>();
			}
		}

		if(itemGrid == null)
		{
			return;
		}

		//Create all the buttons.
		System.Collections.Generic.List<SettingsItem> settingsList = settings.GetList();
		foreach(SettingsItem item in settingsList)
		{
			GameObject settingCell = null; 
			UISlider slider = null;

			// Chooses the slider prefab for numeric items and, further down, decides whether a
			// slider is wired and initialised.
			bool isRanged = item.value.isRanged();

			switch(item.type)
			{
			case SettingsItem.Type.Float:
			case SettingsItem.Type.Int:
				if(isRanged)
				{
					settingCell = UnityEngine.Object.Instantiate(HdResources.Load("Debug/Settings/RangeSettingsPrefab", null)) as GameObject;
				}
				else
				{
					settingCell = UnityEngine.Object.Instantiate(HdResources.Load("Debug/Settings/ValueSettingsPrefab", null)) as GameObject;
				}
				break;
			case SettingsItem.Type.Bool:
				settingCell = UnityEngine.Object.Instantiate(HdResources.Load("Debug/Settings/BoolSettingsPrefab", null)) as GameObject;
				break;
			case SettingsItem.Type.String:
				settingCell = UnityEngine.Object.Instantiate(HdResources.Load("Debug/Settings/TextSettingsPrefab", null)) as GameObject;
				break;
			}
			
			Utils.SetParent(settingCell.transform, itemGrid.transform);
			
			GameObject cellGameObject = settingCell.gameObject;

			GameObject text = UnityUtils.findChild(cellGameObject, "Text");
			UILabel itemText = text.GetComponent<UILabel>();
			itemText.text = item.name;
			
			if(isRanged)
			{
				GameObject objSlider = UnityUtils.findChild(cellGameObject, "Slider");
				slider = objSlider.GetComponent<UISlider>();
				slider.onValueChange = onSettingChangedValue;
				// ButtonId carries the item id to onSettingChangedValue, so one handler serves
				// every slider.
				slider.ButtonId = item.id;
			}
			
			// Each prefab has only some of these buttons. Missing ones are skipped, and each one
			// found reports the item id on release.
			GameObject defaultBtn = UnityUtils.findChild(cellGameObject, "Default");
			if(defaultBtn != null)
			{
				UIImageButton objDefaultBtn = defaultBtn.GetComponent<UIImageButton>();
				objDefaultBtn.SetOnReleased(onDefaultPressed, item.id);
			}
			
			GameObject decrementBtn = UnityUtils.findChild(cellGameObject, "Decrement");
			if(decrementBtn != null)
			{
				UIImageButton objDecrementBtn = decrementBtn.GetComponent<UIImageButton>();
				objDecrementBtn.SetOnReleased(onDecrementPressed, item.id);
			}
			
			GameObject incrementBtn = UnityUtils.findChild(cellGameObject, "Increment");
			if(incrementBtn != null)
			{
				UIImageButton objIncrementBtn = incrementBtn.GetComponent<UIImageButton>();
				objIncrementBtn.SetOnReleased(onIncrementPressed, item.id);
			}
			
			GameObject toggleBtn = UnityUtils.findChild(cellGameObject, "Toggle");
			if(toggleBtn != null)
			{
				UIImageButton objToggleBtn = toggleBtn.GetComponent<UIImageButton>();
				objToggleBtn.SetOnReleased(onTogglePressed, item.id);
			}
			
			// Fills the row from the current value: a ranged item positions its slider, and any
			// other item writes its value label.
			updateItem(cellGameObject, item);	

			if(isRanged)
			{
				// Ranged rows get their value label only through this call, because updateItem
				// moves the slider but writes no label. The ratio just set also passes back
				// through setFromRatio.
				onSettingChangedValue(slider, item.id, slider.sliderValue);
			}
		}

		itemGrid.Reposition();
	}

	private void destroy()
	{
		if(mSettingsPrefab != null)
		{
			UnityEngine.Object.Destroy(mSettingsPrefab);
			mSettingsPrefab = null;
		}
		
		this.mIsShowing = false;
	}


	/// <summary>
	/// Saves the current settings.
	/// </summary>
	private void saveSettings()
	{
		mSettings.Save();
	}
	
	/*
	 * EVENTS
	 */
	
	/// <summary>
	/// Updates a setting and its value text when its slider changes.
	/// </summary>
	/// <param name="slider">Slider.</param>
	/// <param name="itemId">identifier.</param>
	/// <param name="ratio">Ratio.</param>
	private void onSettingChangedValue(UISlider slider, string itemId, float ratio)
	{
		// Update values.
		SettingsItem setting = mSettings.Get(itemId);
		// The slider's 0-to-1 ratio goes into the setting through setFromRatio; the label then
		// shows the converted value.
		setting.value.setFromRatio(ratio);

		// The slider's parent is taken as the row, and the Value label and Default button are
		// looked up under it.
		GameObject container = UnityUtils.getParent(slider.gameObject);

		// Update value text widget.
		updateCurrentValue(container, setting);
	}
	
	private void onClosePressed(UIImageButton button, string unused)
	{
		saveSettings();
		
		destroy();
	}

	private void onSavePressed(UIImageButton button, string unused)
	{
		saveSettings();
	}
	
	private void onTogglePressed(UIImageButton button, string itemId)
	{
		SettingsItem setting = mSettings.Get(itemId);
		if(setting == null)
		{
			return;
		}
		
		// Toggled in place, and then the row is refreshed from the new value.
		setting.value.toggle();
		
		GameObject container = UnityUtils.getParent(button.gameObject);
		updateItem(container, setting);
	}
	
	private void onIncrementPressed(UIImageButton button, string itemId)
	{
		SettingsItem setting = mSettings.Get(itemId);
		if(setting == null)
		{
			return;
		}

		// Step size and limits belong to SettingsItem; this handler only refreshes the row. For a
		// ranged item, the refresh moves the slider rather than writing the label.
		setting.increment();
		
		GameObject container = UnityUtils.getParent(button.gameObject);
		updateItem(container, setting);
	}
	
	private void onDecrementPressed(UIImageButton button, string itemId)
	{
		SettingsItem setting = mSettings.Get(itemId);
		if(setting == null)
		{
			return;
		}
		
		setting.decrement();
		
		GameObject container = UnityUtils.getParent(button.gameObject);
		updateItem(container, setting);
	}

	private void onDefaultPressed(UIImageButton button, string itemId)
	{
		SettingsItem setting = mSettings.Get(itemId);
		// Nothing happens for an unknown id or for a value that is already at its default.
		if(setting == null || setting.value.isDefault())
		{
			return;
		}
		
		setting.setToDefault();
		
		GameObject container = UnityUtils.getParent(button.gameObject);
		updateItem(container, setting);
	}

	/*
	 * AUXILIARY
	 */

	/// <summary>
	/// Updates an item button to show the proper value.
	/// </summary>
	private void updateItem(GameObject parent, SettingsItem item)
	{
		SettingsValue value = item.value;
		
		// Ranged values are shown by slider position from getRatio; all others are shown by the
		// value label and the Default tint.
		if(value.isRanged())
		{
			GameObject objSlider = UnityUtils.findChild(parent, "Slider");
			UISlider slider = objSlider.GetComponent<UISlider>();

			slider.sliderValue = value.getRatio();
		}
		else
		{
			updateCurrentValue(parent, item);
		}
	}
	
	/// <summary>
	/// Updates the current and total value for an item.
	/// </summary>
	private void updateCurrentValue(GameObject parent, SettingsItem item)
	{
		GameObject objValue = UnityUtils.findChild(parent, "Value");
		UILabel valueText = objValue.GetComponent<UILabel>();
		valueText.text = string.Format("{0}", item.value);
	
		GameObject objDefaultBackground = UnityUtils.findChild(parent, "Default/Background");
		if(objDefaultBackground != null)
		{
			UISprite spriteDefaultBackground = objDefaultBackground.GetComponent<UISprite>();
			// White marks a value at its default and red marks one that differs. Rows without a
			// Default/Background child skip the tint.
			if(item.value.isDefault())
			{
				spriteDefaultBackground.color = Color.white;
			}
			else
			{
				spriteDefaultBackground.color = Color.red;
			}
		}
	}
}
