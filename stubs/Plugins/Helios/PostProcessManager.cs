// Stand-in for the Helios post-process manager and its configuration: on the camera, while enabled, it
// creates the game's effect for each settings component of its configuration (XPostEffectSettings ->
// XPostEffect), shows or hides it as the settings are enabled, and runs its Tick, passes and compose patch
// each frame, as the renderer would; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PostProcessConfiguration : MonoBehaviour
{
}

public class PostProcessManager : MonoBehaviour
{
	public PostProcessConfiguration defaultConfiguration;

	private class Slot
	{
		public PostEffectSettings settings;
		public PostEffect effect;
	}

	private static readonly Dictionary<Type, Type> sEffectTypes = new Dictionary<Type, Type>();
	private readonly List<Slot> mSlots = new List<Slot>();
	private PostProcessConfiguration mBuiltFor;
	private RenderTextureWrapper mSource;
	private RenderTextureWrapper mDepth;
	private Material mComposeMaterial;

	public static void GetScreenSize(out int width, out int height)
	{
		width = Screen.width;
		height = Screen.height;
	}

	private static Type EffectTypeFor(Type settingsType)
	{
		Type effectType;
		if (!sEffectTypes.TryGetValue(settingsType, out effectType))
		{
			string name = settingsType.FullName.Substring(0, settingsType.FullName.Length - "Settings".Length);
			foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = assembly.GetType(name);
				if (t != null && typeof(PostEffect).IsAssignableFrom(t))
				{
					effectType = t;
					break;
				}
			}
			sEffectTypes[settingsType] = effectType;
		}
		return effectType;
	}

	private void Build(PostProcessConfiguration configuration)
	{
		mBuiltFor = configuration;
		if (configuration == null)
		{
			return;
		}
		int width, height;
		GetScreenSize(out width, out height);
		mSource = RenderTextureManager.RegisterRenderTextureDemand(new PostEffectTextureRequirement(width, height, -1));
		mDepth = RenderTextureManager.RegisterRenderTextureDemand(new PostEffectTextureRequirement(width, height, -2));
		mComposeMaterial = new Material(Shader.Find("Helios/Post Effect/Compose"));
		foreach (PostEffectSettings settings in configuration.GetComponents<PostEffectSettings>())
		{
			Type effectType = EffectTypeFor(settings.GetType());
			if (effectType == null)
			{
				continue;
			}
			PostEffect effect = (PostEffect)Activator.CreateInstance(effectType, true);
			effect.Init(settings, GetComponent<Camera>());
			effect.Hide();
			mSlots.Add(new Slot { settings = settings, effect = effect });
		}
	}

	private void Teardown()
	{
		foreach (Slot slot in mSlots)
		{
			slot.effect.Hide();
			slot.effect.Destroy();
		}
		mSlots.Clear();
		mBuiltFor = null;
	}

	void LateUpdate()
	{
		if (defaultConfiguration != mBuiltFor)
		{
			Teardown();
			Build(defaultConfiguration);
		}
		bool reset = false;
		foreach (Slot slot in mSlots)
		{
			bool on = slot.settings != null && slot.settings.enabled;
			if (on != slot.effect.IsShown)
			{
				if (on)
				{
					slot.effect.Show();
				}
				else
				{
					slot.effect.Hide();
				}
			}
			if (!on)
			{
				continue;
			}
			if (slot.effect.Tick(slot.settings) == PostEffect.PipelineResetStatus.RequiredAfterPass)
			{
				reset = true;
			}
			int passes = slot.effect.GetPassCount();
			for (int pass = 0; pass < passes; ++pass)
			{
				slot.effect.DoPass(slot.settings, mSource, mDepth, pass);
			}
			slot.effect.PatchCompose(slot.settings, mComposeMaterial);
		}
		if (reset)
		{
			Teardown();
		}
	}

	void OnDisable()
	{
		Teardown();
	}
}
