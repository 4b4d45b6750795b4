/*
 * Per-language font sizes for a UISysFontLabel: mLanguages[i] uses mFontSizes[i]. A language with
 * no entry keeps the label's own font size.
 */
using UnityEngine;

public class UISysFontLabelLocalizationOptions : MonoBehaviour
{
	public string[] mLanguages;
	public float[] mFontSizes;

	public float GetFontSize(string language)
	{
		if (mLanguages != null && mFontSizes != null && language != null)
		{
			for (int i = 0; i < mLanguages.Length && i < mFontSizes.Length; ++i)
			{
				if (string.Equals(mLanguages[i], language, System.StringComparison.OrdinalIgnoreCase))
				{
					return mFontSizes[i];
				}
			}
		}
		UISysFontLabel label = GetComponent<UISysFontLabel>();
		return label != null ? label.FontSize : 0.0f;
	}
}
