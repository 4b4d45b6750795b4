// Stand-in for NGUI (customised 2.x): a button. The maker's addition SetDelegate registers a
// handler that a click calls with the button, its name as the button id, and the data given.
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public delegate void OnButtonPressed(UIButton button, string buttonID, string data);

	OnButtonPressed mOnPressed;
	string mData;

	public void SetDelegate(OnButtonPressed callback, string data)
	{
		mOnPressed = callback;
		mData = data;
	}

	void OnClick()
	{
		if (enabled && mOnPressed != null)
		{
			mOnPressed(this, name, mData);
		}
	}
}
