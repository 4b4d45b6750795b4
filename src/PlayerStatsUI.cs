/*
 * Shows one player stat as a base value, an optional signed change and a maximum in brackets. When
 * mIsPercentage is set, all three are multiplied by 100 and given a "%" suffix.
 */
using UnityEngine;

public class PlayerStatsUI : MonoBehaviour 
{
	public UISysFontLabel mBaseText;
	public UISysFontLabel mIncreamentText;
	public UISysFontLabel mMaxText;
	public bool mIsPercentage;
	public UISprite mHighlightedSprite;
	public UISprite mNormalSprite;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	/// <summary>
	/// A zero change clears the change label. Otherwise the label is colored green for a gain or
	/// red for a loss and placed just right of the base text. The magnitude is rounded up: with
	/// percentages, -0.123 becomes 12.3, then 13, shown as "- 13%".
	/// </summary>
	public void SetData(float baseValue, float increament, float max)
	{
		Color green = Color.green;
		Color red = new Color(1,0.125f,0.125f,1);
		
		if(increament != 0.0f)
		{
			string symbol;	
			Color col;
			
			if(increament > 0)
			{
				col = green;
				symbol = "+";
			}
			else
			{
				col = red;
				symbol = "-";
			}
			
			if(mIsPercentage == true)
			{
				increament = increament * 100;
			}
			increament = Mathf.Ceil(Mathf.Abs(increament));
			
			SetBaseValue(baseValue);
			
			Vector3 pos = mBaseText.transform.localPosition;
			// The change text is shifted right by the base label's x scale plus 3 units.
			pos.x = pos.x + mBaseText.transform.localScale.x + 3;
			mIncreamentText.transform.localPosition = pos;
			mIncreamentText.color = col;
			mIncreamentText.Text = string.Format("{0} {1}{2}" , symbol , increament , mIsPercentage == true?"%":string.Empty);
			mIncreamentText.ForceUpdate = false;
			
			SetMaxValue(max);
		}
		else
		{
			SetBaseValue(baseValue);
			SetStatusOfIncreamentInfo(false);
			SetMaxValue(max);
		}
	}
	
	/// <summary>
	/// Only false has an effect; true leaves the label unchanged.
	/// </summary>
	public void SetStatusOfMaxInfo(bool status)
	{
		if(status == false)
		{
			mMaxText.Text = string.Empty;
			mMaxText.ForceUpdate = false;
		}
	}
	
	public void SetStatusOfIncreamentInfo(bool status)
	{
		if(status == false)
		{
			mIncreamentText.Text = string.Empty;
			mIncreamentText.ForceUpdate = false;
		}
	}
	
	public void SetBaseValue(float value)
	{
		if(mIsPercentage == true)
		{
			value = value * 100;
		}
		// Adding 0.5 before the int cast rounds halves up for positive values: 0.456 as a
		// percentage gives 45.6, then 46.1, then 46.
		int val = (int)(value+0.5f);
		mBaseText.Text = string.Format("{0}{1}" , val,mIsPercentage == true?"%":string.Empty);
		mBaseText.ForceUpdate = false;
	}
	
	public void SetMaxValue(float value)
	{
		if(mIsPercentage == true)
		{
			value = value * 100;
		}
		int val = (int)(value+0.5f);
		// Same rounding as SetBaseValue, wrapped in brackets, for example "(80%)".
		mMaxText.Text = string.Format("({0}{1})" , val,mIsPercentage == true?"%":string.Empty);
		mMaxText.ForceUpdate = false;
	}
	
	public void SetHighlightState(bool active)
	{
		if(mHighlightedSprite != null)
		{
			mHighlightedSprite.gameObject.SetActive(active);
		}
	}	
}
