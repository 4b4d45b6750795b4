/*
 * Loads an opponent's sound-name lists from an XML document and plays entries from them through
 * SoundManager.Instance. OnDataLoaded walks defaultaudioEvents/enemySounds and appends each child
 * element's text to a list. Those lists are the attack, intro, pre-victory and death lists
 * declared here, plus the damage, block, voice and other lists reached from
 * ParticipantSoundController. The Set...Bank methods later replace a whole list. The On... methods
 * play a random entry, and PlayEventClip maps an event name to a list and then to either a random
 * or an indexed entry. Destroy empties the lists owned by this class after the base cleanup.
 */
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class EnemySoundController : ParticipantSoundController {

	protected EnemySoundsData mEnemySoundData;

	/// <summary>
	/// Sound names per event, filled by OnDataLoaded in document order and replaced by the
	/// Set...Bank methods; a name's position in its list is the index PlayEventClip uses when a
	/// specific clip is asked for.
	/// </summary>
	protected List<string> _weakAttackClip;
	protected List<string> _strongAttackClip;
    protected List<string> _introClip;
    protected List<string> _preVictory;
	protected List<string> mDeathClip;
	/// <summary>
	/// A single sound name taken from the whirlWind element; it stays null when that element is
	/// absent, and OnWhirlwind then plays nothing.
	/// </summary>
	protected string mWhirlWindEffect;

	public EnemySoundController() : base()
	{
		// The lists are created here, before any load or setter call, so OnDataLoaded, the setters
		// and Destroy can use them without null checks.
		_weakAttackClip = new List<string>();
		_strongAttackClip = new List<string>();
        _introClip = new List<string>();
        _preVictory = new List<string>();
		mDeathClip = new List<string>();
    }

    ~EnemySoundController()
    {
    }

    public void SetEnemySoundData(EnemySoundsData data)
    {
        mEnemySoundData = data;
	}

    public override void Destroy()
    {
        // Base cleanup runs first; afterwards only the five lists declared in this class are
        // cleared. The list objects remain, so a later load can add to them again, and
        // mWhirlWindEffect keeps its value.
        base.Destroy();

        _weakAttackClip.Clear();
        _strongAttackClip.Clear();
        _introClip.Clear();
        _preVictory.Clear();
		mDeathClip.Clear();
    }

    public override void OnDataLoaded(object data, string assetPath, string assetID)
    {
        // The as cast gives null when data is not a TextAsset, and that null is then passed on to
        // HdXmlReader.
        TextAsset xmlFile = data as TextAsset;
        HdXmlReader reader = new HdXmlReader(xmlFile, assetPath);
        XmlDocument doc = reader.GetDoc();

        // Every section below is looked up inside enemySounds, which itself sits under
        // defaultaudioEvents.
        XmlNode defaultAudioEvents = HdXmlUtils.GetChild(doc, "defaultaudioEvents");
        XmlNode enemySounds = HdXmlUtils.GetChild(defaultAudioEvents, "enemySounds");

        // Each section follows the same pattern: a missing element is skipped, otherwise every
        // child node's InnerText is appended in order. Nothing is cleared first, so a list already
        // holding two names that meets a section with three children ends with five.
        XmlNode damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageWeakClips");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _damageWeakClip.Add(bank.InnerText);
            }
        }

        // The same variable is reused for each following section, so only the element name and the
        // target list change; when adding a section, keep these two paired correctly.
        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageStrongClips");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _damageStrongClip.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "blockClip");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _blockClip.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "slowDownClip");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _slowDownClip.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "raiseShieldClip");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _raiseShieldClip.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "voiceOvers");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _voicesOver.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "victoryClips");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _victoryClip.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "randomVoices");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _randomVoices.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "screams");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _screams.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "effects");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _effects.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "combat");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _combat.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageByMagicMale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mDamageByMagicMale.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageByMagicFemale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mDamageByMagicFemale.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageByRangeMale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mDamageByRangeMale.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "damageByRangeFemale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mDamageByRangeFemale.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "clubDamageMale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mClubDamageMale.Add(bank.InnerText);
            }
        }

        damageWeakClips = HdXmlUtils.GetChild(enemySounds, "clubDamageFemale");
        if (damageWeakClips != null)
        {
            for (XmlNode bank = damageWeakClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mClubDamageFemale.Add(bank.InnerText);
            }
        }

        // From here on, sections fill the lists declared in this class rather than the base-class
        // lists.
        XmlNode weakAttackClips = HdXmlUtils.GetChild(enemySounds, "weakAttackClips");
        if (weakAttackClips != null)
        {
            for (XmlNode bank = weakAttackClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _weakAttackClip.Add(bank.InnerText);
            }
        }

        XmlNode strongAttackClips = HdXmlUtils.GetChild(enemySounds, "strongAttackClips");
        if (strongAttackClips != null)
        {
            for (XmlNode bank = strongAttackClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _strongAttackClip.Add(bank.InnerText);
            }
        }

        XmlNode introClips = HdXmlUtils.GetChild(enemySounds, "introClips");
        if (introClips != null)
        {
            for (XmlNode bank = introClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _introClip.Add(bank.InnerText);
            }
        }

        XmlNode preVictoryClips = HdXmlUtils.GetChild(enemySounds, "preVictoryClips");
        if (preVictoryClips != null)
        {
            for (XmlNode bank = preVictoryClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                _preVictory.Add(bank.InnerText);
            }
		}

        // The element is named deathClip in the singular, unlike most other section names.
        XmlNode deathClips = HdXmlUtils.GetChild(enemySounds, "deathClip");
        if (deathClips != null)
        {
            for (XmlNode bank = deathClips.FirstChild; bank != null; bank = bank.NextSibling)
            {
                mDeathClip.Add(bank.InnerText);
            }
        }

		XmlNode knifeDamageFemale = HdXmlUtils.GetChild(enemySounds, "knifeDamageFemale");
		if (knifeDamageFemale != null)
		{
			for (XmlNode bank = knifeDamageFemale.FirstChild; bank != null; bank = bank.NextSibling)
			{
				mKnifeDamageFemale.Add(bank.InnerText);
			}
		}
		
		XmlNode knifeDamageMale = HdXmlUtils.GetChild(enemySounds, "knifeDamageMale");
		if (knifeDamageMale != null)
		{
			for (XmlNode bank = knifeDamageMale.FirstChild; bank != null; bank = bank.NextSibling)
			{
				mKnifeDamageMale.Add(bank.InnerText);
			}
		}

        XmlNode whirlWind = HdXmlUtils.GetChild(enemySounds, "whirlWind");
        if (whirlWind != null)
        {
            // Only the first child's text is kept; any further children under whirlWind are
            // ignored.
            mWhirlWindEffect = whirlWind.FirstChild.InnerText;
        }
	}

	/// <summary>
	/// Replaces the intro list with the array's entries. An empty array leaves the current list
	/// untouched, and a null array throws at bank.Length. Every other Set...Bank method below
	/// follows the same rule for its own list.
	/// </summary>
	public void SetIntroBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		// Clearing before adding makes this a replacement, unlike OnDataLoaded, which only
		// appends.
		_introClip.Clear();
        foreach (string sound in bank)
        {
			_introClip.Add(sound);
        }
	}

	public void SetPreVictoryBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_preVictory.Clear();
        foreach (string sound in bank)
        {
			_preVictory.Add(sound);
        }
	}

	public void SetDeathClip(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		mDeathClip.Clear();
        foreach (string sound in bank)
        {
			mDeathClip.Add(sound);
        }
	}

	public void SetWeakAttackBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_weakAttackClip.Clear();
        foreach (string sound in bank)
        {
			_weakAttackClip.Add(sound);
        }
	}

	public void SetStrongAttackBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_strongAttackClip.Clear();
        foreach (string sound in bank)
        {
			_strongAttackClip.Add(sound);
        }
    }

	/// <summary>
	/// The block, damage, shield, slow-down, voice, scream, effect and combat setters write to the
	/// base-class lists that OnDataLoaded also fills.
	/// </summary>
	public void SetBlockBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_blockClip.Clear();
        foreach (string sound in bank)
        {
			_blockClip.Add(sound);
        }
    }

	public void SetDamageWeakBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_damageWeakClip.Clear();
        foreach (string sound in bank)
        {
			_damageWeakClip.Add(sound);
        }
    }

	public void SetDamageStrongBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_damageStrongClip.Clear();
        foreach (string sound in bank)
        {
			_damageStrongClip.Add(sound);
        }
    }

	public void SetRaiseShieldBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_raiseShieldClip.Clear();
        foreach (string sound in bank)
        {
			_raiseShieldClip.Add(sound);
        }
    }

	public void SetSlowDownBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_slowDownClip.Clear();
        foreach (string sound in bank)
        {
			_slowDownClip.Add(sound);
        }
    }

	public void SetVoiceOverBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_voicesOver.Clear();
        foreach (string sound in bank)
        {
			_voicesOver.Add(sound);
        }
    }

	public void SetScreamsBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_screams.Clear();
        foreach (string sound in bank)
        {
			_screams.Add(sound);
        }
    }

	public void SetEffectsBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_effects.Clear();
        foreach (string sound in bank)
        {
			_effects.Add(sound);
        }
    }

	public void SetCombatBank(string[] bank)
	{
		if (bank.Length <= 0)
		{
			return;
		}

		_combat.Clear();
        foreach (string sound in bank)
        {
			_combat.Add(sound);
        }
    }

    /// <summary>
    /// Each On... method hands its list to GetRandomSFXFromBank and plays whatever name comes back;
    /// a list replaced by a setter takes effect on the next call.
    /// </summary>
    public void OnPreVictory()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_preVictory));
    }

    public void OnIntro()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_introClip));
    }

    /// <summary>
    /// PlayEventClip falls back to this method when no index is given for a weak or attacklight
    /// event.
    /// </summary>
    public void OnWeakAttack()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_weakAttackClip));
    }

    public void OnStrongAttack()
    {
        SoundManager.Instance.PlaySoundEffect(GetRandomSFXFromBank(_strongAttackClip));
    }

    public void OnWhirlwind()
    {
        // Skips playback when no whirlWind element was loaded or it held empty text.
        if (!string.IsNullOrEmpty(mWhirlWindEffect))
        {
            SoundManager.Instance.PlaySoundEffect(mWhirlWindEffect);
        }
    }

    /// <summary>
    /// Lets the base class handle the name first, then tests substrings of the lower-cased name.
    /// The weak/strong block, the death check and the attacklight and attackstrong checks are
    /// separate if statements, not else branches.
    /// </summary>
    public override void PlayEventClip(string name)
    {
        base.PlayEventClip(name);

        string lowerName = name.ToLower();
        // The index is read from the original name, not the lower-cased one; a value of -1 is
        // treated below as no index and leads to a random clip.
        int bankIndex = GetIndexFromArg(name);


        // Names containing damage skip the weak/strong block, so a name such as damageweak plays
        // no attack sound here.
        if (!lowerName.Contains("damage"))
        {
            if (lowerName.Contains("weak"))
            {
                if (bankIndex == -1)
                {
                    OnWeakAttack();
                }
                else
                {
                    // Suppose GetIndexFromArg yields 2. If the weak list holds three names, the
                    // third one plays; if it holds only two, a warning is logged and nothing
                    // plays.
                    if (bankIndex < _weakAttackClip.Count)
                    {
                        SoundManager.Instance.PlaySoundEffect(_weakAttackClip[bankIndex]);
                    }
                    else
                    {
                        // The warning shows the full original name so the failing event can be
                        // found.
                        Debug.LogWarning("SoundClip not found: " + name);
                    }
                }
            }
            else
            {
                if (lowerName.Contains("strong") && !lowerName.Contains("attackstrong"))
                {
                    if (bankIndex == -1)
                    {
                        OnStrongAttack();
                    }
                    else
                    {
                        // Same range check as in the weak branch, made against the strong list.
                        if (bankIndex < _strongAttackClip.Count)
                        {
                            SoundManager.Instance.PlaySoundEffect(_strongAttackClip[bankIndex]);
                        }
                        else
                        {
                            Debug.LogWarning("SoundClip not found: " + name);
                        }
                    }
                }
            }
        }

        // Death has no random fallback: an index of -1, or one at or past the list's end, logs a
        // warning instead of playing.
        if (lowerName.Contains("death"))
        {
			if (bankIndex >= 0 && bankIndex < mDeathClip.Count)
			{
				SoundManager.Instance.PlaySoundEffect(mDeathClip[bankIndex]);
			}
			else
			{
				Debug.LogWarning("SoundClip not found: " + name);
			}
        }

        // attacklight maps to the weak list and attackstrong to the strong list, with the same
        // random choice on -1 and the same range check as above.
        if (lowerName.Contains("attacklight"))
        {
            if (bankIndex == -1)
            {
                OnWeakAttack();
            }
            else
            {
                if (bankIndex < _weakAttackClip.Count)
                {
                    SoundManager.Instance.PlaySoundEffect(_weakAttackClip[bankIndex]);
                }
                else
                {
                    Debug.LogWarning("SoundClip not found: " + name);
                }
            }
        }

        if (lowerName.Contains("attackstrong"))
        {
            if (bankIndex == -1)
            {
                OnStrongAttack();
            }
            else
            {
                if (bankIndex < _strongAttackClip.Count)
                {
                    SoundManager.Instance.PlaySoundEffect(_strongAttackClip[bankIndex]);
                }
                else
                {
                    Debug.LogWarning("SoundClip not found: " + name);
                }
            }
        }
    }
}
