/*
 * Renders bloom as a chain of passes: the source's bright parts go into a half-size texture, then
 * separable Gaussian blurs alternate between two textures, and the final vertical result is bound
 * into the compose material. Init fixes the pass count from blur quality and registers three
 * render textures sized from the screen and bloom size. It also creates the two materials used by
 * the passes. DoPass runs one step per index up to GetPassCount. Tick keeps the global alpha-mask
 * keywords in sync and reports when quality or size changed since Init. Show and Hide toggle the
 * bloom keywords.
 */
using UnityEngine;

public class BloomPostEffect : PostEffect
{
	protected BloomPostEffect() { }
		
	/// <summary>
	/// Tracks which alpha-mask keyword pair is set globally, so Tick only touches Shader keywords
	/// when the masked state changes; Unknown matches neither branch in Tick, so the first Tick
	/// after Init always writes them.
	/// </summary>
	private enum BloomMask
	{
		Unknown,
		Disabled,
		Enabled
	};
	
	const string SEPARABLE_BLUR_SHADER="Helios/Post Effect/Separable Gaussian Blur";
	const string BRIGHTNESS_SHADER="Helios/Post Effect/Brightness";
	
	BloomPostEffectSettings.BlurQuality _blurQuality;
	BloomPostEffectSettings.BloomSize _bloomSize;
	Material _bloomBlurMaterial;
	Material _brightnessMaterial;
	RenderTextureWrapper _brightnessTexture;
	RenderTextureWrapper _verticalBloomTexture;
	RenderTextureWrapper _horizontalBloomTexture;
	/// <summary>
	/// Stays -1 until Init fills it from the blur quality; GetPassCount returns it unchanged.
	/// </summary>
	int _passCount=-1;
	BloomMask _bloomMask;
	
	protected RenderTextureWrapper brightnessTexture { get { return(_brightnessTexture); } }
	protected RenderTextureWrapper verticalBloomTexture { get { return(_verticalBloomTexture); } }
	protected RenderTextureWrapper horizontalBloomTexture { get { return(_horizontalBloomTexture); } }
	
	/// <summary>
	/// Pass 0 extracts brightness and each later pass blurs in one direction, horizontal then
	/// vertical, so every count here is odd and ends on a vertical pass: 7 gives three blur pairs,
	/// 5 gives two, 3 gives one. Any quality other than High or Medium falls through to Low.
	/// </summary>
	static private int BlurQualityToPassCount( BloomPostEffectSettings.BlurQuality blurQuality )
	{
		switch( blurQuality )
		{
		case BloomPostEffectSettings.BlurQuality.High:
			return(7);
		case BloomPostEffectSettings.BlurQuality.Medium:
			return(5);
		default:
		case BloomPostEffectSettings.BlurQuality.Low:
			return(3);
		}
	}
	
	public override int GetPassCount()
	{
		return(_passCount);
	}
	
	public override void Init( PostEffectSettings settings, Camera postProcessManagerCamera )
	{
		BloomPostEffectSettings bloomSettings=(BloomPostEffectSettings)settings;
		
		_blurQuality=bloomSettings.blurQuality;
		_bloomSize=bloomSettings.bloomSize;
		_passCount=BlurQualityToPassCount( _blurQuality );
		
		int width, height;
		
		PostProcessManager.GetScreenSize( out width, out height );
		// The brightness texture is half the screen on each axis, e.g. 1920x1080 gives 960x540; a
		// Small bloom halves again for both blur textures (480x270), and other sizes keep them at
		// the brightness size.
		width/=2;
		height/=2;
		_brightnessTexture=RenderTextureManager.RegisterRenderTextureDemand( new PostEffectTextureRequirement( width, height, 0 ) );
		if( _bloomSize==BloomPostEffectSettings.BloomSize.Small )
		{
			width/=2;
			height/=2;
		}
		_horizontalBloomTexture=RenderTextureManager.RegisterRenderTextureDemand( new PostEffectTextureRequirement( width, height, 1 ) );
		_verticalBloomTexture=RenderTextureManager.RegisterRenderTextureDemand( new PostEffectTextureRequirement( width, height, 2, true ) );

		// HideAndDontSave keeps these materials out of the scene and from being saved, so they
		// live until Destroy frees them.
		_bloomBlurMaterial=new Material( Shader.Find( SEPARABLE_BLUR_SHADER ) );
		_bloomBlurMaterial.name=this.GetType()+" Bloom Blur Material";
		_bloomBlurMaterial.hideFlags=HideFlags.HideAndDontSave;
		_brightnessMaterial=new Material( Shader.Find( BRIGHTNESS_SHADER ) );
		_brightnessMaterial.name=this.GetType()+" Brightness Material";
		_brightnessMaterial.hideFlags=HideFlags.HideAndDontSave;
		
		// Always force a reconfigure for now
		_bloomMask=BloomMask.Unknown;
	}
	
	public override void Destroy()
	{
	    // Only the two materials are freed here; nulling the fields lets a repeated call skip
	    // them.
	    if( null!=_bloomBlurMaterial )
    	{
        	DestroyImmediate( _bloomBlurMaterial );
        	_bloomBlurMaterial=null;
		}
	    if( null!=_brightnessMaterial )
    	{
        	DestroyImmediate( _brightnessMaterial );
        	_brightnessMaterial=null;
		}
	}
	
	public override void Show()
	{
		base.Show();
		Shader.EnableKeyword ("BLOOM_ENABLED");
		Shader.DisableKeyword ("BLOOM_DISABLED");
	}
	
	public override void Hide()
	{
		base.Hide();
		Shader.DisableKeyword ("BLOOM_ENABLED");
		Shader.EnableKeyword ("BLOOM_DISABLED");
		// Setting Disabled together with the OFF keywords keeps _bloomMask matching the global
		// keyword state, so the next Tick rewrites keywords only if masking is on.
		_bloomMask=BloomMask.Disabled;
		Shader.DisableKeyword ("BLOOM_ALPHA_MASK_ON");
		Shader.EnableKeyword ("BLOOM_ALPHA_MASK_OFF");
	}
	
	protected void HorizontalBloomBlur( BloomPostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper destination )
	{
		// One blur-spread step in UV units along x, e.g. spread 2 over a 960-pixel-wide source
		// gives about 0.0021; the vertical blur does the same with the height.
		float x=(float)settings.blurSpread/(float)source.Width();
		// WORKAROUND: 4.1.0f3 seems to lose the offsets state for _bloomBlurMaterial even though it's a non RT material so it always available.
		{
			_bloomBlurMaterial.SetVector( "offsets", new Vector4( x, 0.0f, 0.0f, 0.0f ) );
		}
		RenderTextureManager.Blit( source, destination, _bloomBlurMaterial, 0 );
	}
	
	protected void VerticalBloomBlur( BloomPostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper destination )
	{
		float y=(float)settings.blurSpread/(float)source.Height();
		// WORKAROUND: 4.1.0f3 seems to lose the offsets state for _bloomBlurMaterial even though it's a non RT material so it always available.
		{
			_bloomBlurMaterial.SetVector( "offsets", new Vector4( 0.0f, y, 0.0f, 0.0f ) );
		}
		RenderTextureManager.Blit( source, destination, _bloomBlurMaterial, 0 );
	}
	
	protected void Brightness( BloomPostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper destination )
	{
		// WORKAROUND: 4.1.0f3 loses state for the material which made sense because we were patching material that is shader dependent so it want available if that were
		// the case so we won't use that for now.
		_brightnessMaterial.SetVector( "_BloomSaturation", settings.saturation );
		_brightnessMaterial.SetFloat( "_BloomBlackThreshold", settings.blackThreshold );
		_brightnessMaterial.SetFloat( "_BloomScale", settings.intensity );
		RenderTextureManager.Blit( source, destination, _brightnessMaterial, 0 );
	}
		
	/// <summary>
	/// With 7 passes: 0 brightness, 1 horizontal from the brightness texture, then 2/4/6 vertical
	/// from horizontal and 3/5 horizontal from vertical, so the textures ping-pong and the last
	/// pass always writes _verticalBloomTexture, the texture GetResultRenderTexture and
	/// PatchCompose expose. Other indices do nothing.
	/// </summary>
	public override void DoPass( PostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, int passIdx )
	{
		BloomPostEffectSettings bloomSettings=(BloomPostEffectSettings)settings;
		
		switch( passIdx )
		{
		case 0:
			Brightness( bloomSettings, source, _brightnessTexture );
			break;

		case 1:
			HorizontalBloomBlur( bloomSettings, _brightnessTexture, _horizontalBloomTexture );
			break;

		case 3:
		case 5:
			HorizontalBloomBlur( bloomSettings, _verticalBloomTexture, _horizontalBloomTexture );
			break;

		case 2:
		case 4:
		case 6:
			VerticalBloomBlur( bloomSettings, _horizontalBloomTexture, _verticalBloomTexture );
			break;

		default:
			break;
		}
	}
	
	public override PostEffect.PipelineResetStatus Tick( PostEffectSettings settings )
	{
		BloomPostEffectSettings bloomSettings=(BloomPostEffectSettings)settings;

		// Masking needs both the masked flag and the settings component enabled; anything else
		// selects the OFF keyword.
		if( bloomSettings.masked && ((Behaviour)bloomSettings).enabled )
		{
			if( _bloomMask!=BloomMask.Enabled )
			{
				_bloomMask=BloomMask.Enabled;
				Shader.EnableKeyword ("BLOOM_ALPHA_MASK_ON");
				Shader.DisableKeyword ("BLOOM_ALPHA_MASK_OFF");
			}
		}
		else
		{
			if( _bloomMask!=BloomMask.Disabled )
			{
				_bloomMask=BloomMask.Disabled;
				Shader.DisableKeyword ("BLOOM_ALPHA_MASK_ON");
				Shader.EnableKeyword ("BLOOM_ALPHA_MASK_OFF");
			}
		}
		
		// Quality and size fixed the pass count and texture sizes in Init, so a change in either
		// is reported as needing a reset. Spread, saturation, threshold and intensity are read
		// afresh in every pass and need none.
		return( (bloomSettings.blurQuality==_blurQuality && bloomSettings.bloomSize==_bloomSize) ? PipelineResetStatus.None : PipelineResetStatus.RequiredAfterPass );
	}
	
	public override void PatchCompose( PostEffectSettings settings, Material composeMaterial )
	{
		// WORKAROUND: 4.1.0f3 seems lose the shader state when these calls were made in the constructor even it shouldn't...
		_verticalBloomTexture.ApplyToMaterial( composeMaterial, "_BloomTexture", "_BloomTexture_ST" );
	}
	
	public override RenderTextureWrapper GetResultRenderTexture()
	{
		return(_verticalBloomTexture);
	}
};
