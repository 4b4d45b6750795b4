/*
 * Turns chromatic aberration on or off through a pair of global shader keywords in Show and Hide,
 * and on each compose copies the aberration amount from the settings into the compose material's
 * _ChromaticAberration float.
 */
using UnityEngine;

public class ChromaticAberrationPostEffect : PostEffect
{
	private ChromaticAberrationPostEffect() { }
			
	public override void Show()
	{
		base.Show();
		Shader.EnableKeyword( "CHROMATIC_ABERRATION_ENABLED" );
		Shader.DisableKeyword( "CHROMATIC_ABERRATION_DISABLED" );
	}
	
	public override void Hide()
	{
		base.Hide();
		Shader.DisableKeyword( "CHROMATIC_ABERRATION_ENABLED" );
		Shader.EnableKeyword( "CHROMATIC_ABERRATION_DISABLED" );
	}
	
	public override void PatchCompose( PostEffectSettings settings, Material composeMaterial )
	{
		composeMaterial.SetFloat( "_ChromaticAberration", ((ChromaticAberrationPostEffectSettings)settings).aberration );
	}
};
