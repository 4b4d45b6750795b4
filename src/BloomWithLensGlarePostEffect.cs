/*
 * Extends the bloom chain so that its final vertical blur can also blend in a dirty-lens glare
 * texture, using a separate blur material. Tick decides from the settings whether glare applies (a
 * texture is set and intensity is above zero) before running the base Tick. DoPass intercepts only
 * the last vertical pass when glare applies and leaves every other pass to the base class. Destroy
 * frees the extra material, then the base ones.
 */
using UnityEngine;

public class BloomWithLensGlarePostEffect : BloomPostEffect
{
	protected BloomWithLensGlarePostEffect() { }
	
	const string SEPARABLE_BLUR_DIRTY_GLARE_SHADER="Helios/Post Effect/Separable Gaussian Blur (Dirty Lens Glare)";

	/// <summary>
	/// Written by each Tick and read by DoPass, so the glare choice follows the settings seen at
	/// the latest Tick.
	/// </summary>
	bool _haveDirtyLensGlare=false;
	Material _bloomBlurDirtyGlareMaterial;

	public override void Init( PostEffectSettings settings, Camera postProcessManagerCamera )
	{
		base.Init( settings, postProcessManagerCamera );
		
		_bloomBlurDirtyGlareMaterial=new Material( Shader.Find( SEPARABLE_BLUR_DIRTY_GLARE_SHADER ) );
		_bloomBlurDirtyGlareMaterial.name=this.GetType()+" Bloom Blur (Dirty Lens Glare) Material";
		_bloomBlurDirtyGlareMaterial.hideFlags=HideFlags.HideAndDontSave;
	}
	
	public override void Destroy()
	{
	    if( null!=_bloomBlurDirtyGlareMaterial )
    	{
        	DestroyImmediate( _bloomBlurDirtyGlareMaterial );
        	_bloomBlurDirtyGlareMaterial=null;
		}
		
		base.Destroy();
	}

	protected void VerticalBloomBlurWithDirtyLensGlare( BloomWithLensGlarePostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper destination )
	{
		float y=(float)settings.blurSpread/(float)source.Height();
		// WORKAROUND: 4.1.0f3 seems to lose the offsets state for _bloomBlurDirtyGlareMaterial even though it's a non RT material so it always available.
		{
			_bloomBlurDirtyGlareMaterial.SetVector( "offsets", new Vector4( 0.0f, y, 0.0f, 0.0f ) );
		}
		_bloomBlurDirtyGlareMaterial.SetFloat( "_DirtyLensGlareIntensity", settings.dirtyIntensity );
		_bloomBlurDirtyGlareMaterial.SetTexture( "_DirtyLensGlareTexture", settings.dirtyTexture );
		RenderTextureManager.Blit( source, destination, _bloomBlurDirtyGlareMaterial, 0 );
	}

	public override void DoPass( PostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, int passIdx )
	{
		BloomWithLensGlarePostEffectSettings bloomSettings=(BloomWithLensGlarePostEffectSettings)settings;
		// The last index is count minus one: pass 6 for High, 4 for Medium, 2 for Low, always a
		// vertical pass.
		bool lastPass=(passIdx==(GetPassCount()-1));

		switch( passIdx )
		{
		case 2:
		case 4:
		case 6:
			// Just another vertical blur pass but at the end we do the additional patch in of the lens glare
			if( lastPass && _haveDirtyLensGlare )
			{
				// Writes the same vertical texture the plain pass would, so the base result
				// texture and compose binding stay valid.
				VerticalBloomBlurWithDirtyLensGlare( bloomSettings, horizontalBloomTexture, verticalBloomTexture );
				return;
			}
			break;

		default:
			break;
		}
		
		base.DoPass( settings, source, sourceDepth, passIdx );
	}

	public override PostEffect.PipelineResetStatus Tick( PostEffectSettings settings )
	{
		BloomWithLensGlarePostEffectSettings bloomSettings=(BloomWithLensGlarePostEffectSettings)settings;

		_haveDirtyLensGlare=( null!=bloomSettings.dirtyTexture && bloomSettings.dirtyIntensity>0.0f );
		return(base.Tick( settings ));
	}
};
