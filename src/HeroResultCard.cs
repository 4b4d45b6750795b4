/*
 * Holds the labels, icon and XP and HP sliders of one hero's result card for other code to fill;
 * it has no logic of its own.
 */
using UnityEngine;

public class HeroResultCard : MonoBehaviour
{
	public UISysFontLabel mNameText;
	public UISysFontLabel mLevelText;
	public UISprite mHeroIcon;
	public UISlider mXpBar;
	public UISlider mHpBar;
}
