// Stand-in for the Helios post-process framework's effect base: the game's own effects (bloom, chromatic
// aberration, colour correction) derive from it and PostProcessManager drives them. Nothing is drawn.
using System;
using UnityEngine;

public class PostEffect : ScriptableObject
{
	public enum PipelineResetStatus
	{
		None,
		RequiredAfterPass,
	}

	private bool mShown;

	public bool IsShown { get { return mShown; } }

	public virtual void Init(PostEffectSettings settings, Camera postProcessManagerCamera)
	{
	}

	public virtual void Destroy()
	{
	}

	public virtual void Show()
	{
		mShown = true;
	}

	public virtual void Hide()
	{
		mShown = false;
	}

	public virtual int GetPassCount()
	{
		return 0;
	}

	public virtual void DoPass(PostEffectSettings settings, RenderTextureWrapper source, RenderTextureWrapper sourceDepth, int passIdx)
	{
	}

	public virtual PipelineResetStatus Tick(PostEffectSettings settings)
	{
		return PipelineResetStatus.None;
	}

	public virtual void PatchCompose(PostEffectSettings settings, Material composeMaterial)
	{
	}

	public virtual RenderTextureWrapper GetResultRenderTexture()
	{
		return null;
	}
}
