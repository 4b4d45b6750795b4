/*
 * Triggers a white screen flash through HdNGui's FadeInOut, with three presets of starting alpha
 * and duration. The argument-less Flash uses the Quick preset.
 */
using UnityEngine;

public class HudFlash
{
	public enum Type
	{
		Quick,
		Regular,
		Long
	};
	
	public float _quickFlashLifeTime = 0.05f;
	public float _quickFlashInitialAlpha = 0.3f;
	
	public float _regularFlashLifeTime = 0.15f;
	public float _regularFlashInitialAlpha = 0.5f;
	
	public float _longFlashLifeTime = 1f;
	public float _longFlashInitialAlpha = 1f;
		
	public void Flash()
	{
		SetupFlash(_quickFlashInitialAlpha, _quickFlashLifeTime);
	}
	
	public void Flash(Type type)
	{
		switch(type)
		{
		case Type.Quick:
			SetupFlash(_quickFlashInitialAlpha, _quickFlashLifeTime);
			break;
			
		case Type.Regular:
			SetupFlash(_regularFlashInitialAlpha, _regularFlashLifeTime);
			break;
			
		case Type.Long:
			SetupFlash(_longFlashInitialAlpha, _longFlashLifeTime);
			break;
		}
	}
	
	void SetupFlash(float initialAlpha, float lifeTime)
	{
		Color c;
		
		c = Color.white;
		c.a = initialAlpha;
		
		// Fades from white at the preset alpha to clear over lifeTime, e.g. Regular starts at 0.5
		// and clears in 0.15 s.
		HdNGui.Instance.FadeInOut.Fade(c, Color.clear, lifeTime, null);
	}
	
	void Update()
	{
		
	}
}
