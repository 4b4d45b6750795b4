// Stand-in for NGUI (customised 2.x): a slider or progress bar with a value from 0 to 1. The
// foreground is scaled along x to the value. The maker's additions:
// onValueChange gets the slider, its ButtonId and the value; EnableInput says whether touches
// may drag it.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange(UISlider slider, string buttonId, float value);

	public Transform foreground;
	public OnValueChange onValueChange;
	public string ButtonId;
	public bool EnableInput = true;
	[SerializeField] float rawValue = 1f;
	Vector3 mFullSize = Vector3.zero;

	public float sliderValue
	{
		get { return rawValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (rawValue != val)
			{
				rawValue = val;
				UpdateForeground();
				if (onValueChange != null)
				{
					onValueChange(this, ButtonId, rawValue);
				}
			}
		}
	}

	void Start()
	{
		UpdateForeground();
	}

	void UpdateForeground()
	{
		if (foreground == null)
		{
			return;
		}
		if (mFullSize == Vector3.zero)
		{
			mFullSize = foreground.localScale;
		}
		Vector3 scale = mFullSize;
		scale.x = mFullSize.x * rawValue;
		foreground.localScale = scale;
	}
}
