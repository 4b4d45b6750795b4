using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/*
 * Holds the game's plugin wrappers. OnDataLoaded reads Plugins.xml, whose root has one child element a
 * plugin, named like the plugin (Iap, Kontagent, GoAnalytics, Appirater, Nanigans, Facebook, AdX,
 * PlayHaven, VideoAds, TrialPay, PushNotifications), and hands each its node; a plugin with no node
 * stays disabled. Then every plugin is initialised and the initialised delegates run. Update ticks
 * them each frame.
 */
public class PluginManager : Singleton<PluginManager>
{
	private List<PluginBase> mPlugins = new List<PluginBase>();
	private Action mOnInitialised;
	private bool mInitialized;

	public PluginManager()
	{
		Iap = Add(new PluginIap());
		Kontagent = Add(new PluginKontagent());
		GoAnalytics = Add(new PluginGoAnalytics());
		Appirater = Add(new PluginAppirater());
		Nanigans = Add(new PluginNanigans());
		Facebook = Add(new PluginFacebook());
		AdX = Add(new PluginAdX());
		PlayHaven = Add(new PluginPlayHaven());
		VideoAds = Add(new PluginVideoAds());
		TrialPay = Add(new PluginTrialPay());
		PushNotifications = Add(new PluginPushNotifications());
	}

	public PluginIap Iap { get; private set; }
	public PluginKontagent Kontagent { get; private set; }
	public PluginGoAnalytics GoAnalytics { get; private set; }
	public PluginAppirater Appirater { get; private set; }
	public PluginNanigans Nanigans { get; private set; }
	public PluginFacebook Facebook { get; private set; }
	public PluginAdX AdX { get; private set; }
	public PluginPlayHaven PlayHaven { get; private set; }
	public PluginVideoAds VideoAds { get; private set; }
	public PluginTrialPay TrialPay { get; private set; }
	public PluginPushNotifications PushNotifications { get; private set; }

	public bool IsInitialized
	{
		get { return mInitialized; }
	}

	private T Add<T>(T plugin) where T : PluginBase
	{
		mPlugins.Add(plugin);
		return plugin;
	}

	public void AddInitialisedDelegate(Action callback)
	{
		mOnInitialised += callback;
		if (mInitialized)
		{
			callback();
		}
	}

	public void RemoveInitialisedDelegate(Action callback)
	{
		mOnInitialised -= callback;
	}

	public void OnDataLoaded(UnityEngine.Object asset, string path, string assetId)
	{
		TextAsset text = asset as TextAsset;
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(text.text);
		XmlNode root = doc.DocumentElement;

		foreach (PluginBase plugin in mPlugins)
		{
			string name = plugin.GetType().Name.Substring("Plugin".Length);
			XmlNode node = HdXmlUtils.GetChild(root, name);
			if (node != null)
			{
				plugin.Parse(node);
			}
		}
		foreach (PluginBase plugin in mPlugins)
		{
			plugin.Initialize();
			plugin.DebugPrint();
		}

		mInitialized = true;
		if (mOnInitialised != null)
		{
			mOnInitialised();
		}
	}

	public void Update(float deltaTime)
	{
		if (!mInitialized)
		{
			return;
		}
		foreach (PluginBase plugin in mPlugins)
		{
			if (plugin.Enabled)
			{
				plugin.Update(deltaTime);
			}
		}
	}

	public void ApplicationEnteredBackground()
	{
		HdDebug.Log("Plugins: entered background.");
	}

	public void ApplicationEnteredForeground()
	{
		HdDebug.Log("Plugins: entered foreground.");
	}
}
