/*
 * Reads a per-device quality table from XML, picks one device entry for the running hardware, and
 * answers queries about its generation, skinning and special effects. OnAssetLoaded fills
 * mDeviceDetail and picks a device name from the Android quality level, or keeps the default
 * outside device builds. It hands that name to ApplySettings, which makes the matching entry the
 * active mDeviceInfo. Effects resolve through mEffectStateDict: On or Off set by SetEffect
 * override the device's list, and Default defers to it. Sound, violence, purchase-confirmation and
 * notification toggles are properties that write to PlayerPrefs on every set; the sound toggles
 * also push their state to SoundManager.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// HdPlatform
/// Facade class to ask a device about
///     if particular effect is enabled, if we wish
///     use higher settings, etc.
public class HdPlatform : Singleton<HdPlatform>
{
    #region Enums
    public enum EffectState
    {
        On,
        Off,
        Default
    }

    public enum EffectType
    {
        Crowd,
        Violence,
        BGM,
        SFX,
        Bloom,
        FastBloom
    }

    #endregion

    /// <summary>
    /// Maps generation element names to eGeneration. The lookup is case-sensitive, so a group named
    /// Low would throw KeyNotFoundException in OnAssetLoaded.
    /// </summary>
    private static readonly Dictionary<string, eGeneration> msGenerationLookup = new Dictionary<string, eGeneration>
    {
        { "low", eGeneration.Low },
        { "medium", eGeneration.Medium },
        { "high", eGeneration.High }
    };

    /// <summary>
    /// Override per effect; the constructor seeds every EffectType with Default, so IsEffectOn and
    /// DebugPrint can index it for any effect.
    /// </summary>
    private Dictionary<EffectType, EffectState> mEffectStateDict;
    /// <summary>
    /// All parsed device entries in document order; ApplySettings takes the first whose id matches.
    /// </summary>
    private List<DeviceInfo> mDeviceDetail;
    /// <summary>
    /// The active entry. It stays null until ApplySettings finds a match, and the generation,
    /// device id and effect queries below all read it.
    /// </summary>
    private DeviceInfo mDeviceInfo;
    private bool mViolenceEnabled;
    /// <summary>
    /// BGM, SFX and the three notification flags start on; violence and buying confirmation start
    /// off until set.
    /// </summary>
    private bool mBGMEnabled = true;
    private bool mSFXEnabled = true;
    private bool mBuyingConfirmation;
    private bool mPushNotificationsEnabled = true;
    private bool mFriendsPushNotificationsEnabled = true;
    private bool mCommunityPushNotificationsEnabled = true;
    public HdPlatform()
    {
        this.mDeviceDetail = new List<DeviceInfo>();
        this.mEffectStateDict = new Dictionary<EffectType, EffectState>();

        foreach (EffectType type in Enum.GetValues(typeof(EffectType)))
        {
            this.mEffectStateDict.Add(type, EffectState.Default);
        }
    }

    /// <summary>
    /// Setting Default hands the decision back to the active device's effect list.
    /// </summary>
    public void SetEffect(EffectType type, EffectState state)
    {
        this.mEffectStateDict[type] = state;
    }

    public void OnAssetLoaded(object assetData,
                              string filePath,
                              string assetID)
    {
        TextAsset xmlData = assetData as TextAsset;
        HdXmlReader reader = new HdXmlReader(xmlData, filePath);
        XmlDocument xmlDoc = reader.GetDoc();
        XmlNode rootNode = xmlDoc["xml"];

        // Each child of the root is a generation group such as low, and each of that group's
        // children is one device entry.
        for (XmlNode generationNode = rootNode.FirstChild; generationNode != null; generationNode = generationNode.NextSibling)
        {
            string generationName = generationNode.Name;
            // Any group whose name contains default in any letter case is skipped along with all
            // of its devices.
            if (generationName.ToLower().Contains("default") == true) // skip default setting
                continue;

            eGeneration generation = msGenerationLookup[generationName];

            // Each device for each generation.
            for (XmlNode deviceNode = generationNode.FirstChild; deviceNode != null; deviceNode = deviceNode.NextSibling)
            {
                DeviceInfo newDeviceInfo = new DeviceInfo();
                newDeviceInfo.DeviceId = HdXmlUtils.GetString(deviceNode, "device_id", string.Empty);
                newDeviceInfo.Generation = generation;
                newDeviceInfo.SpecialEffectParams = new Dictionary<EffectType, bool>();
				// Bone count for skinning, 1 when absent; ApplySettings acts only on 1, 2 or 4.
				newDeviceInfo.BlendWeight = HdXmlUtils.GetInt(deviceNode, "blend_weight", 1);

                // special effect is separated by commas.
                string specialEffectString = HdXmlUtils.GetString(deviceNode, "special_effect", string.Empty);
                // For example Bloom,Crowd,Bogus marks Bloom and Crowd true, and the token that
                // stringToEnum rejects is skipped; an empty attribute gives a single empty token.
                string[] specialEffectStringArray = specialEffectString.Split(new char[] { ',' });

                for (int i = 0; i < specialEffectStringArray.Length; ++i)
                {
                    EffectType enumResult;
                    if (HdUtils.stringToEnum<EffectType>(specialEffectStringArray[i], out enumResult) == false)
                    {
                        continue;
                    }

                    // Only listed effects get an entry, and it is always true; absent effects read
                    // as off through TryGetValue.
                    newDeviceInfo.SpecialEffectParams[enumResult] = true;
                }

                mDeviceDetail.Add(newDeviceInfo);
            }
        }
        // Device name used when no quality level changes it, which includes the editor and the web
        // player.
        string autoSelectDevice = "iPad1";
        
        try
        {
            // The quality level chooses the device only on device builds; elsewhere the default
            // name stands.
            if (!Application.isWebPlayer && !Application.isEditor)
            {
				// Android is different.  Uses AndroidQualitySettings instead of Native APIs
	            switch (AndroidQualitySettings.Quality)
	            {
	                case AndroidQuality.Low:
	                case AndroidQuality.VeryLow:
					case AndroidQuality.Medium:
	                    // apply low params - use defaults above.
	                    HdDebug.Log("DDD: AndroidQualitySetting at low.");
	                    break;
					case AndroidQuality.High:
	                case AndroidQuality.VeryHigh:
	                    // apply medium parameters
	                    autoSelectDevice = "iPhone4";
	                    HdDebug.Log("DDD: AndroidQualitySetting at medium.");
	                    break;
	                case AndroidQuality.Ultra:
	                    // apply high params.
	                    autoSelectDevice = "iPad4";
	                    HdDebug.Log("DDD: AndroidQualitySetting at high.");
	                    break;
	                default:
						HdDebug.Log("DDD: AndroidQualitySetting at low.");
	                    break;
	            }
			}
			// Inside the try, so a failure here or in the quality lookup is only logged. If no
			// entry matches the name, mDeviceInfo stays unset.
			ApplySettings(autoSelectDevice);

        }
        catch (System.Exception ex)
        {
            HdDebug.Error("DDD: Failed to set AndroidQualitySetting." + ex);
        }
    }


    /// <summary>
    /// Compares against the active device's id ignoring case.
    /// </summary>
    public bool isDevice(string deviceName)
    {
        if (this.mDeviceInfo.DeviceId.ToLower() == deviceName.ToLower())
        {
            return true;
        }

        return false;
    }
    public bool IsIos()
    {
        return (Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public bool IsEditor()
    {
        // Only the Windows and macOS editors count; any other editor platform returns false.
        return ((Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.OSXEditor));
    }
    public bool IsLowGeneration()
    {
        return (this.mDeviceInfo.Generation == eGeneration.Low);
    }

    public bool IsMidGeneration()
    {
        return (this.mDeviceInfo.Generation == eGeneration.Medium);
    }

    public bool IsHighGeneration()
    {
        return (this.mDeviceInfo.Generation == eGeneration.High);
    }

    /// <summary>
    /// An explicit On or Off wins. Default consults the active device's list, where a missing
    /// effect gives false.
    /// </summary>
    public bool IsEffectOn(EffectType effect)
    {
        EffectState state = this.mEffectStateDict[effect];

        switch (state)
        {
            case EffectState.On:
                {
                    return true;
                }
            case EffectState.Off:
                {
                    return false;
                }
            case EffectState.Default:
                {
                    bool isOn;
                    this.mDeviceInfo.SpecialEffectParams.TryGetValue(effect, out isOn);
                    return isOn;
                }
            default:
                {
                    break;
                }
        }

        return false;
    }

    /// <summary>
    /// Walks the effects left at Default and resolves each against the active device's list with
    /// the same false fallback as IsEffectOn.
    /// </summary>
    public void DebugPrint()
    {
        foreach (KeyValuePair<EffectType, EffectState> kv in this.mEffectStateDict)
        {
            if (kv.Value == EffectState.Default)
            {
                bool isOn;
                if (!this.mDeviceInfo.SpecialEffectParams.TryGetValue(kv.Key, out isOn))
                {
                    isOn = false;
                }

                string onOff = (isOn) ? "on" : "off";
            }
        }
    }

    /// <summary>
    /// Activates the first entry whose id matches deviceName ignoring case. It sets
    /// QualitySettings.blendWeights for weights 1, 2 or 4 and leaves it unchanged for any other
    /// value, then copies the device's BGM, SFX and Violence flags into their properties. Because
    /// the list only holds true values, this can switch those toggles on but never off. Returns
    /// false, changing nothing, when no entry matches.
    /// </summary>
    private bool ApplySettings(string deviceName)
    {
        for (int i = 0; i < this.mDeviceDetail.Count; ++i)
        {
            DeviceInfo deviceInfo = this.mDeviceDetail[i];

            if (deviceInfo.DeviceId.ToLower() != deviceName.ToLower())
                continue;

            this.mDeviceInfo = this.mDeviceDetail[i];
			switch(this.mDeviceInfo.BlendWeight)
			{
				case 1:
					QualitySettings.blendWeights = BlendWeights.OneBone;
					Debug.Log("Blend Weight 1 Bone.");
					break;
				case 2:
					QualitySettings.blendWeights = BlendWeights.TwoBones;
					Debug.Log("Blend Weight 2 Bones.");
					break;
				case 4:
					QualitySettings.blendWeights = BlendWeights.FourBones;
					Debug.Log("Blend Weight 4 Bones.");
					break;
			}
			foreach (var kvPair in this.mDeviceDetail[i].SpecialEffectParams)
            {

                switch (kvPair.Key)
                {
                    case EffectType.BGM:
                        {
                            // Goes through the property so the value is persisted to PlayerPrefs
                            // and sent to SoundManager.
                            this.BGMEnabled = kvPair.Value;
                            break;
                        }

                    case EffectType.SFX:
                        {
                            this.SFXEnabled = kvPair.Value;
                            break;
                        }

                    case EffectType.Violence:
                        {
                            this.ViolenceEnabled = kvPair.Value;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            return true;
        }
        return false;
    }

    public eGeneration DeviceGeneration
    {
        get { return this.mDeviceInfo.Generation; }
    }

    public string DeviceId
    {
        get { return this.mDeviceInfo.DeviceId; }
    }

    public bool ViolenceEnabled
    {
        get { return this.mViolenceEnabled; }
        set
        {
            this.mViolenceEnabled = value;
            // Stored as 2 for on and 1 for off, which keeps both apart from 0; the other toggles
            // below use the same encoding.
            if (this.mViolenceEnabled)
                PlayerPrefs.SetInt("ViolenceEnabled", 2);
            else
                PlayerPrefs.SetInt("ViolenceEnabled", 1);
        }
    }


    public void PauseAllSounds()
    {
        // Each channel whose profile value is above zero is switched off; a value of zero leaves
        // that channel as it is.
        bool musicMute = Main.Instance.playerProfile.musicEnable > 0? true : false  ;
        bool effectMute = Main.Instance.playerProfile.audioEnable > 0 ? true : false;
        if (musicMute)
        {
            this.BGMEnabled = false;
        }
        if (effectMute)
        {
            this.SFXEnabled = false;
        }
    }

    /// <summary>
    /// Switches back on the same channels PauseAllSounds would switch off, chosen by their profile
    /// values being above zero.
    /// </summary>
    public void UnpauseAllSounds()
    {
        bool musicMute = Main.Instance.playerProfile.musicEnable > 0 ? true : false;
        bool effectMute = Main.Instance.playerProfile.audioEnable > 0 ? true : false;
        if (musicMute)
        {
            this.BGMEnabled = true;
        }
        if (effectMute)
        {
            this.SFXEnabled = true;
        }
    }



    /// <summary>
    /// The setter persists the flag and applies it to SoundManager at once when that singleton
    /// already exists; otherwise only PlayerPrefs changes.
    /// </summary>
    public bool BGMEnabled
    {
        get { return this.mBGMEnabled; }
        set
        {
            this.mBGMEnabled = value;
            if (this.mBGMEnabled)
                PlayerPrefs.SetInt("BGMEnabled", 2);
            else
                PlayerPrefs.SetInt("BGMEnabled", 1);
            if (Singleton<SoundManager>.Exists)
                Singleton<SoundManager>.Instance.EnableBGM = this.mBGMEnabled;
        }
    }

    /// <summary>
    /// Persisted like the other toggles, with no further side effect.
    /// </summary>
    public bool BuyingConfirmation
    {
        get { return this.mBuyingConfirmation; }
        set
        {
            this.mBuyingConfirmation = value;
            if (this.mBuyingConfirmation)
                PlayerPrefs.SetInt("BuyingConfirmation", 2);
            else
                PlayerPrefs.SetInt("BuyingConfirmation", 1);
        }
    }

    public bool SFXEnabled
    {
        get { return this.mSFXEnabled; }
        set
        {
            this.mSFXEnabled = value;
            if (this.mSFXEnabled)
                PlayerPrefs.SetInt("SFXEnabled", 2);
            else
                PlayerPrefs.SetInt("SFXEnabled", 1);
            if (Singleton<SoundManager>.Exists)
                Singleton<SoundManager>.Instance.EnableSFX = this.mSFXEnabled;
        }
    }

    public bool PushNotificationsEnabled
    {
        get { return this.mPushNotificationsEnabled; }
        set
        {
            this.mPushNotificationsEnabled = value;
            // The PlayerPrefs keys differ from the property names, for example
            // PushNotificationEnabled, so code that reads them back must use these exact strings.
            if (this.mPushNotificationsEnabled)
                PlayerPrefs.SetInt("PushNotificationEnabled", 2);
            else
                PlayerPrefs.SetInt("PushNotificationEnabled", 1);
        }
    }

    public bool FriendsPushNotificationsEnabled
    {
        get { return this.mFriendsPushNotificationsEnabled; }
        set
        {
            this.mFriendsPushNotificationsEnabled = value;
            if (this.mFriendsPushNotificationsEnabled)
                PlayerPrefs.SetInt("FriendsNotificationsEnabled", 2);
            else
                PlayerPrefs.SetInt("FriendsNotificationsEnabled", 1);
        }
    }

    public bool CommunityPushNotificationsEnabled
    {
        get { return this.mCommunityPushNotificationsEnabled; }
        set
        {
            this.mCommunityPushNotificationsEnabled = value;
            if (this.mCommunityPushNotificationsEnabled)
                PlayerPrefs.SetInt("CommunityNotificationsEnabled", 2);
            else
                PlayerPrefs.SetInt("CommunityNotificationsEnabled", 1);
        }
    }

    /// <summary>
    /// One parsed device row. SpecialEffectParams holds only the effects named in its
    /// special_effect attribute.
    /// </summary>
    private class DeviceInfo
    {
        public string DeviceId;
        public eGeneration Generation;
        public Dictionary<EffectType, bool> SpecialEffectParams;
		public int BlendWeight;
    }
}
