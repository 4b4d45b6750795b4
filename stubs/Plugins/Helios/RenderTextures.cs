// Stand-in for the Helios render-texture pool (RenderTextureManager, RenderTextureWrapper,
// PostEffectTextureRequirement): a demand gives a wrapper of the asked size; no texture memory is used and
// a blit draws nothing.
using System;
using UnityEngine;

public class PostEffectTextureRequirement
{
	public readonly int width;
	public readonly int height;
	public readonly int id;
	public readonly bool keepContent;

	public PostEffectTextureRequirement(int width, int height, int id)
		: this(width, height, id, false)
	{
	}

	public PostEffectTextureRequirement(int width, int height, int id, bool keepContent)
	{
		this.width = width;
		this.height = height;
		this.id = id;
		this.keepContent = keepContent;
	}
}

public class RenderTextureWrapper
{
	private readonly PostEffectTextureRequirement mRequirement;

	public RenderTextureWrapper(PostEffectTextureRequirement requirement)
	{
		mRequirement = requirement;
	}

	public int Width()
	{
		return mRequirement.width;
	}

	public int Height()
	{
		return mRequirement.height;
	}

	// Binds the texture's scale and offset; there is no texture to bind.
	public void ApplyToMaterial(Material material, string textureName, string scaleOffsetName)
	{
		material.SetVector(scaleOffsetName, new Vector4(1.0f, 1.0f, 0.0f, 0.0f));
	}
}

public static class RenderTextureManager
{
	public static RenderTextureWrapper RegisterRenderTextureDemand(PostEffectTextureRequirement requirement)
	{
		return new RenderTextureWrapper(requirement);
	}

	public static void Blit(RenderTextureWrapper source, RenderTextureWrapper destination, Material material, int pass)
	{
	}
}
