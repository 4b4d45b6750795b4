// Stand-in for NGUI (customised 2.x): a text input box. Setting its text shows it on its label and
// tells the eventReceiver through OnInputChanged(UIInput), as the maker's version does.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			string val = value ?? "";
			if (mText == val)
			{
				return;
			}
			mText = val;
			if (label == null)
			{
				label = GetComponentInChildren<UILabel>();
			}
			if (label != null)
			{
				label.text = mText;
			}
			if (eventReceiver != null)
			{
				eventReceiver.SendMessage("OnInputChanged", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
