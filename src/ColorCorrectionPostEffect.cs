/*
 * Switches color correction with a pair of global shader keywords and binds the settings' ramp
 * texture as _ColorCorrectionTex on the compose material; Show sets the keywords before calling
 * base.Show, whereas Hide calls base.Hide first.
 */
using UnityEngine;

public class ColorCorrectionPostEffect : PostEffect
{	
	private ColorCorrectionPostEffect() { }
	
	Texture _colorCorrectionRamp;
			
	public override void Show()
	{
		Shader.EnableKeyword( "COLOR_CORRECTION_ENABLED" );
		Shader.DisableKeyword( "COLOR_CORRECTION_DISABLED" );
		base.Show();
	}
	
	public override void Hide()
	{
		base.Hide();
		Shader.DisableKeyword( "COLOR_CORRECTION_ENABLED" );
		Shader.EnableKeyword( "COLOR_CORRECTION_DISABLED" );
	}
	
	public override void PatchCompose( PostEffectSettings settings, Material composeMaterial )
	{
		composeMaterial.SetTexture( "_ColorCorrectionTex", ((ColorCorrectionPostEffectSettings)settings).colorCorrectionRamp );
	}

};
