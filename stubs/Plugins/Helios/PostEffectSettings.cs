// Stand-in for the Helios post-process settings components: each one sits on the scene's
// PostProcessConfiguration object and is read by the effect of the same name (XPostEffectSettings for
// XPostEffect); enabled switches the effect on and off.
using System;
using UnityEngine;

public class PostEffectSettings : MonoBehaviour
{
}

public class BloomPostEffectSettings : PostEffectSettings
{
	public enum BlurQuality
	{
		Low,
		Medium,
		High,
	}

	public enum BloomSize
	{
		Small,
		Large,
	}

	public BlurQuality blurQuality = BlurQuality.Medium;
	public BloomSize bloomSize = BloomSize.Small;
	public float blurSpread = 1.0f;
	public Vector4 saturation = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
	public float blackThreshold = 0.5f;
	public float intensity = 1.0f;
	public bool masked;
}

public class BloomWithLensGlarePostEffectSettings : BloomPostEffectSettings
{
	public Texture dirtyTexture;
	public float dirtyIntensity;
}

public class ChromaticAberrationPostEffectSettings : PostEffectSettings
{
	public float aberration;
}

public class ColorCorrectionPostEffectSettings : PostEffectSettings
{
	public Texture colorCorrectionRamp;
}

public class DepthOfFieldPostEffectSettings : PostEffectSettings
{
}

public class VignettingPostEffectSettings : PostEffectSettings
{
}
