/*
 * OnDataLoaded fills nine banks held here and ten inherited ones from a single XML asset. Each
 * On... method then plays one bank through Play. Destroy runs the base cleanup first and then
 * empties the nine local banks.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The hero's sounds, from the playerSounds section of ConfigCore/AudioEvents.xml
// (<defaultaudioEvents><playerSounds><attackClips><clip>path</clip>...</attackClips>...). Each
// section is a bank; an event plays a random entry of its bank through the SoundManager.
public class PlayerSoundController : ParticipantSoundController
{
	/// <summary>
	/// Created once in the constructor and never reassigned; the bank dictionary in OnDataLoaded
	/// holds these same list references and fills them in place.
	/// </summary>
	private List<string> mAttackClip;
	private List<string> mScratchClip;
	private List<string> mClubScratchClip;
	private List<string> mDodgeClip;
	private List<string> mMissClip;
	private List<string> mParryClip;
	private List<string> mPotionClip;
	private List<string> mStaminaOutClip;
	private List<string> mStaminaOutClickClip;

	public PlayerSoundController() : base()
	{
		mAttackClip = new List<string>();
		mScratchClip = new List<string>();
		mClubScratchClip = new List<string>();
		mDodgeClip = new List<string>();
		mMissClip = new List<string>();
		mParryClip = new List<string>();
		mPotionClip = new List<string>();
		mStaminaOutClip = new List<string>();
		mStaminaOutClickClip = new List<string>();
	}

	public override void OnDataLoaded(object data, string assetPath, string assetID)
	{
		TextAsset xmlFile = data as TextAsset;
		HdXmlReader reader = new HdXmlReader(xmlFile, assetPath);
		XmlDocument doc = reader.GetDoc();
		XmlNode playerSounds = HdXmlUtils.GetChild(HdXmlUtils.GetChild(doc, "defaultaudioEvents"), "playerSounds");
		// Without the section, a log line is written and every bank is left as it was.
		if (playerSounds == null)
		{
			HdDebug.Log("PlayerSoundController: no playerSounds in " + assetPath);
			return;
		}

		// Maps each XML section name to the list it fills. Some keys are singular, such as
		// blockClip and slowDownClip, and must match the XML exactly. Entries are appended to the
		// existing lists, so loading twice without Destroy doubles every bank.
		Dictionary<string, List<string>> banks = new Dictionary<string, List<string>>
		{
			{ "attackClips", mAttackClip },
			{ "scratchClips", mScratchClip },
			{ "clubScratchClips", mClubScratchClip },
			{ "dodgeClips", mDodgeClip },
			{ "missClips", mMissClip },
			{ "parryClips", mParryClip },
			{ "potionClips", mPotionClip },
			{ "staminaOutClips", mStaminaOutClip },
			{ "staminaOutClickClips", mStaminaOutClickClip },
			{ "damageWeakClips", _damageWeakClip },
			{ "damageStrongClips", _damageStrongClip },
			{ "blockClip", _blockClip },
			{ "slowDownClip", _slowDownClip },
			{ "raiseShieldClip", _raiseShieldClip },
			{ "voiceOvers", _voicesOver },
			{ "victoryClips", _victoryClip },
			{ "screams", _screams },
			{ "effects", _effects },
			{ "combat", _combat },
		};
		foreach (KeyValuePair<string, List<string>> bank in banks)
		{
			XmlNode section = HdXmlUtils.GetChild(playerSounds, bank.Key);
			// An absent section leaves its bank unchanged.
			if (section == null)
			{
				continue;
			}
			// Only element children count, so comments and whitespace text in a section are
			// skipped. Each element adds its trimmed text, so <clip> a/b </clip> adds "a/b".
			for (XmlNode clip = section.FirstChild; clip != null; clip = clip.NextSibling)
			{
				if (clip.NodeType == XmlNodeType.Element)
				{
					bank.Value.Add(clip.InnerText.Trim());
				}
			}
		}
	}

	public override void Destroy()
	{
		base.Destroy();
		mAttackClip.Clear();
		mScratchClip.Clear();
		mClubScratchClip.Clear();
		mDodgeClip.Clear();
		mMissClip.Clear();
		mParryClip.Clear();
		mPotionClip.Clear();
		mStaminaOutClip.Clear();
		mStaminaOutClickClip.Clear();
	}

	/// <summary>
	/// Every On... method goes through here: the base class picks one entry from the bank, and
	/// SoundManager plays it.
	/// </summary>
	private void Play(List<string> bank)
	{
		Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(bank));
	}

	public void OnAttack()
	{
		Play(mAttackClip);
	}

	public void OnScratch()
	{
		Play(mScratchClip);
	}

	public void OnClubScratch()
	{
		Play(mClubScratchClip);
	}

	public void OnDodge()
	{
		Play(mDodgeClip);
	}

	public void OnMiss()
	{
		Play(mMissClip);
	}

	public void OnParry()
	{
		Play(mParryClip);
	}

	public void OnPotion()
	{
		Play(mPotionClip);
	}

	public void OnStaminaOut()
	{
		Play(mStaminaOutClip);
	}

	public void OnStaminaOutClick()
	{
		Play(mStaminaOutClickClip);
	}

	/// <summary>
	/// The new modifier hides the base OnVictory, so a call made through a
	/// ParticipantSoundController reference runs the base version, not this one.
	/// </summary>
	public new void OnVictory()
	{
		Play(_victoryClip);
	}
}
