/*
 * Holds banks of sound identifiers and plays them through the SoundManager singleton in response
 * to combat events. The constructor creates every bank as an empty string list, and nothing in
 * this class adds to them except _randomVoices. The abstract OnDataLoaded is the hook a derived
 * class implements to receive loaded data. The On... methods play a random entry from one bank,
 * while PlayEventClip decodes a tag such as "screams,2" into categories and an index.
 * SetUpRandomVoiceSounds must run before PlayRandomEventClip, because it builds the list that call
 * draws from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class ParticipantSoundController 
{
	/// <summary>
	/// Each bank holds identifiers that are passed straight to SoundManager.PlaySoundEffect. A bank
	/// may stay empty, and a random pick from it then yields null.
	/// </summary>
	protected List<string> _damageWeakClip = null;
	protected List<string> _damageStrongClip = null;
	protected List<string> _blockClip = null;
	protected List<string> _slowDownClip = null;
	protected List<string> _raiseShieldClip = null;
	
	//sound for voice overs
	protected List<string> _voicesOver = null;	

	//sounds for victory
	protected List<string> _victoryClip = null;

	
	/// <summary>
	/// Filled by SetUpRandomVoiceSounds with distinct entries from _voicesOver. That method never
	/// clears it, so repeated calls append more.
	/// </summary>
	protected List<string> _randomVoices = null;

	protected List<string> _screams = null;
	protected List<string> _effects = null;
	protected List<string> _combat = null;
	
	protected List<string> mDamageByMagicMale = null;
	protected List<string> mDamageByMagicFemale = null;
	    
    protected List<string> mDamageByRangeMale = null;
    protected List<string> mDamageByRangeFemale = null;

    protected List<string> mClubDamageMale = null;
	protected List<string> mClubDamageFemale = null;

    protected List<string> mKnifeDamageMale = null;
	protected List<string> mKnifeDamageFemale = null;
	
	/// <summary>
	/// Set by SetUpRandomVoiceSounds and read by PlayRandomEventClip. While it stays 0, no random
	/// voice is drawn and index 0 is used.
	/// </summary>
	private int _stagesToPlay = 0;
	
	public abstract void OnDataLoaded(System.Object data, string assetPath, string assetID );

	/// <summary>
	/// Every bank starts as a list, so the getters and Destroy find a list rather than null unless
	/// a derived class replaces one.
	/// </summary>
	public ParticipantSoundController()
	{
		_damageWeakClip = new List<string>();
		_damageStrongClip = new List<string>();
		_blockClip = new List<string>();
		_slowDownClip = new List<string>();
		_raiseShieldClip = new List<string>();
		_voicesOver = new List<string>();
		_victoryClip = new List<string>();
		_randomVoices = new List<string>();
		_screams = new List<string>();
		_effects = new List<string>();
		_combat = new List<string>();
		
		mDamageByMagicMale = new List<string>();
		mDamageByMagicFemale = new List<string>();
	            
        mDamageByRangeMale = new List<string>();
        mDamageByRangeFemale = new List<string>();

        mClubDamageMale = new List<string>();
		mClubDamageFemale = new List<string>();

        mKnifeDamageMale = new List<string>();
		mKnifeDamageFemale = new List<string>();
	}
	
	/// <summary>
	/// Empties the banks but keeps the list objects, so the getters afterwards return usable, empty
	/// lists. _stagesToPlay keeps its value.
	/// </summary>
	public virtual void Destroy()
	{
		_damageWeakClip.Clear();
		_damageStrongClip.Clear();
		_blockClip.Clear();
		_slowDownClip.Clear();
		_raiseShieldClip.Clear();
		_voicesOver.Clear();
		_victoryClip.Clear();
		_randomVoices.Clear();
		_screams.Clear();
		_effects.Clear();
		_combat.Clear();
		
		mDamageByMagicMale.Clear();
		mDamageByMagicFemale.Clear();
	            
        mDamageByRangeMale.Clear();
        mDamageByRangeFemale.Clear();

        mClubDamageMale.Clear();
		mClubDamageFemale.Clear();

		mKnifeDamageFemale.Clear();
		mKnifeDamageMale.Clear();
	}
	
    public List<string> DamageStrongClip
    {
        get
        {
            return _damageStrongClip;
        }
    }

    public List<string> DamageWeakClip
    {
        get
        {
            return _damageWeakClip;
        }
    }

	public List<string> DamageByMagicMaleClip
	{
		get
		{
			return this.mDamageByMagicMale;
		}
	}

	public List<string> DamageByMagicFemaleClip
	{
		get
		{
			return this.mDamageByMagicFemale;
		}
	}

	public List<string> DamageByRangeFemaleClip
	{
		get
		{
			return this.mDamageByRangeFemale;
		}
	}

	public List<string> DamageByRangeMaleClip
	{
		get
		{
			return this.mDamageByRangeMale;
		}
	}

	public List<string> SlowDownClip
    {
        get
        {
            return _slowDownClip;
        }
    }

    public List<string> RaiseShieldClip
    {
        get
        {
            return _raiseShieldClip;
        }
    }

	public List<string> BlockClip
    {
        get
        {
            return _blockClip;
        }
    }

	public List<string> ScreamsClips
    {
        get
        {
            return _screams;
        }
    }

	public List<string> EffectsClips
    {
        get
        {
            return _effects;
        }
    }

	public List<string> CombatClips
    {
        get
        {
            return _combat;
        }
    }
	
    /// <summary>
    /// Picks numOfStages distinct indices into _voicesOver, redrawing on any repeat, and appends
    /// the matching entries to _randomVoices. The count check leaves an unused index for every
    /// draw, so the loop always ends. For example, with 4 voice-overs and numOfStages 4, the last
    /// draw repeats until it hits the one index left. If there are more stages than voice-overs,
    /// nothing is added, but _stagesToPlay is still stored.
    /// </summary>
    public void SetUpRandomVoiceSounds(int numOfStages)
	{
		this._stagesToPlay = numOfStages;
		if(numOfStages <= _voicesOver.Count)
		{
			HashSet<int> repetedValues = new HashSet<int>();
			
			for(int i = 0; i < numOfStages; i++)
			{
				int value;
				do
				{
					// Integer Random.Range excludes its upper bound, so value runs from 0 to
					// Count-1.
					value = UnityEngine.Random.Range(0, _voicesOver.Count);
				}
				while(repetedValues.Contains(value));
				
				repetedValues.Add(value);
				_randomVoices.Add(_voicesOver[value]);
				
			}
			
		}
		else
		{
			Console.WriteLine("Insuficient Voice Over sounds to fit all the diferent enemy stages");
		}
	}
	
	public void OnSlowDown() 
	{
		Singleton<SoundManager>.Instance.PlaySoundEffect( GetRandomSFXFromBank(_slowDownClip) );
	}
	
    public void OnRaiseShield()
    {
        Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(_raiseShieldClip));
    }

	/// <summary>
	/// The flag only chooses the male or the female bank. An empty bank makes this pass null to
	/// PlaySoundEffect.
	/// </summary>
	public void OnClubDamage(bool isMale)
	{
		if (isMale)
		{
			Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mClubDamageMale));
		}
		else
		{
			Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mClubDamageFemale));
		}
	}

	public void OnKnifeDamage(bool isMale)
	{
		if (isMale)
		{
			Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mKnifeDamageMale));
		}
		else
		{
			Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mKnifeDamageFemale));
		}
	}
	
	public void OnKnifeAttack()
	{
	}
	
	public void OnDamageWeak() 
	{
		Singleton<SoundManager>.Instance.PlaySoundEffect( GetRandomSFXFromBank(_damageWeakClip) );
	}
	
	public void OnDamageStrong() 
	{
		Singleton<SoundManager>.Instance.PlaySoundEffect( GetRandomSFXFromBank(_damageStrongClip) );
	}
	
	public void OnBlock() 
	{
		Singleton<SoundManager>.Instance.PlaySoundEffect( GetRandomSFXFromBank(_blockClip) );
	}

	public void OnVictory()
	{
	}

	public void OnDamageByMagic(bool male)
	{
        if (male)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mDamageByMagicMale));   
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mDamageByMagicFemale));
        }
	}

	public void OnDamageByRange(bool male)
	{
        if (male)
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mDamageByRangeMale));
        }
        else
        {
            Singleton<SoundManager>.Instance.PlaySoundEffect(GetRandomSFXFromBank(mDamageByRangeFemale));
        }
	}

    public void OnMagicAttack()
    {
    }

	public void OnArrowAttackPrep()
	{
	}

	public void OnArrowAttackExec()
	{
	}

	/// <summary>
	/// Reacts only to names that contain "voiceover" in any letter case; all other names are
	/// ignored.
	/// </summary>
	public void PlayRandomEventClip(string name)
	{
        if (name.ToLower().Contains("voiceover"))
        {
			ExecuteRandomClip(_randomVoices, _stagesToPlay);
		}
	}
	
	/// <summary>
	/// A positive stage count draws the index at random. Otherwise the stage count itself becomes
	/// the index, which is 0 for an unset or zero count. An index that is not below clips.Count is
	/// only reported on the console.
	/// </summary>
	private void ExecuteRandomClip(List<string> clips, int stagesToPlay)
	{
        int index = 0;
		if(stagesToPlay > 0)
		{
			index = UnityEngine.Random.Range(0, clips.Count);
		}
		else
		{
			index = stagesToPlay;
		}

		if(index < clips.Count)
		{
			Singleton<SoundManager>.Instance.PlaySoundEffect(clips[index]);
			stagesToPlay--;
		}
		else
		{
			Console.WriteLine("Selected clip indice " + index.ToString() + "is bigger than the array of voice over sounds: " + clips.Count);
		}
		
	}
	
	/// <summary>
	/// Picks uniformly among all entries: with 3 entries the index is 0, 1 or 2. An empty bank
	/// returns null.
	/// </summary>
	protected string GetRandomSFXFromBank(List<string> bank)
	{
		int count = bank.Count;
		if (count > 0)
		{
			int index = UnityEngine.Random.Range(0, count);
			
			return bank[index];
		}
		return null;
	}

	/// <summary>
	/// Reads the clip index from a tag. With a comma, the second token is parsed, so "block,3"
	/// gives 3 and "damagestrong,-1" gives -1, which PlayEventClip treats as a request for a random
	/// clip. A second token that is not an integer makes int.Parse throw. Without a comma, the
	/// first run of digits is used, so "scream12b4" gives 12 and a minus sign is never read. An
	/// empty second token, as in "block,", or a tag with no digits gives 0.
	/// </summary>
	protected int GetIndexFromArg(string arg)
	{
		string[] toks = arg.Split(new char[]{','});
		if(toks.Length > 1) 
		{
			if(!string.IsNullOrEmpty(toks[1]))
			{
				return int.Parse(toks[1]);
			}
		}
		else 
		{
			string index = string.Empty;
			bool firstnumbers = false;
			foreach(char c in arg) 
			{
				if(char.IsDigit(c)) 
				{
					index += c;
					firstnumbers = true;
				}
				else if(firstnumbers)
				{
					break;
				}
			}
			
			if(!string.IsNullOrEmpty(index))
			{
				return int.Parse(index);
			}
		}	

		return 0;
	}

	/// <summary>
	/// Returns the text before the first comma. String.Split always yields at least one token, so
	/// the error path runs only when that token is empty, as for "" or ",3".
	/// </summary>
	protected string GetTagFromArg(string arg)
	{
		string[] toks = arg.Split(new char[]{','});
		if(toks.Length > 0)
		{
			if(!string.IsNullOrEmpty(toks[0]))
			{
				return toks[0];
			}
		}

		UnityEngine.Debug.LogError("NO ARGUMENT DEFINED FOR SOUND");
		return string.Empty;
	}
	
	/// <summary>
	/// Tests the lowercased name against each category on its own, with no else between them. A
	/// name that contains several keywords therefore plays one clip from each matching bank, all at
	/// the same index. The index is parsed from the original name. Voice-overs fall back to the
	/// first clip when the index is too large. The damage categories send -1 to the matching On...
	/// method for a random pick, and other out-of-range indices only log a warning.
	/// </summary>
	public virtual void PlayEventClip(string name)
	{
        int i = GetIndexFromArg(name);
		string lowerName = name.ToLower();

		if(lowerName.Contains("voiceover") || lowerName.Contains("voiceover"))
		{
			
            if (i >= 0 && i < _voicesOver.Count)
            {
                Singleton<SoundManager>.Instance.PlaySoundEffect(_voicesOver[i]);
            }
            else
            {
                // Plays the first voice-over if one exists, and the warning below still reports
                // that the requested index was missing.
                if (_voicesOver != null && _voicesOver.Count > 0 && _voicesOver[0] != null)
                {
                    Singleton<SoundManager>.Instance.PlaySoundEffect(_voicesOver[0]);
                }

                Debug.LogWarning("SoundClip not found: " + name);
            }
		}

		if(lowerName.Contains("screams"))
		{
			if(i >= 0 && i < ScreamsClips.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(ScreamsClips[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
		}

		if(lowerName.Contains("effects"))
		{
			if(i >= 0 && i < EffectsClips.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(EffectsClips[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
		}

		if(lowerName.Contains("combat"))
		{
			if(i >= 0 && i < CombatClips.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(CombatClips[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
		}

        if (lowerName.Contains("block"))
        {
			if (i >= 0 && i < BlockClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(BlockClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		// For "DamageByWeaponStrong,-1", i is -1 and OnDamageStrong picks at random from the
		// strong bank. For "damagestrong,1", the second entry plays.
		if (lowerName.Contains("damagestrong") || lowerName.Contains("damagebyweaponstrong"))
        {
			if (i == -1)
			{
				OnDamageStrong();
			}
            else if (i < DamageStrongClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageStrongClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("damageweak") || lowerName.Contains("damagebyweaponweak"))
        {
			if (i == -1)
			{
				OnDamageWeak();
			}
            else if (i < DamageWeakClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageWeakClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("slowdown"))
        {
			if (i >= 0 && i < SlowDownClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(SlowDownClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("raiseshield"))
        {
			if (i >= 0 && i < RaiseShieldClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(RaiseShieldClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("damagebyarrowmale"))
        {
			if (i == -1)
			{
				OnDamageByRange(true);
			}
            else if (i < DamageByRangeMaleClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageByRangeMaleClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("damagebyarrowfemale"))
        {
			if (i == -1)
			{
				OnDamageByRange(false);
			}
            else if (i < DamageByRangeFemaleClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageByRangeFemaleClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("damagebymagicmale"))
        {
			if (i == -1)
			{
				OnDamageByMagic(true);
			}
            else if (i < DamageByMagicMaleClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageByMagicMaleClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }

		if (lowerName.Contains("damagebymagicfemale"))
        {
			if (i == -1)
			{
				OnDamageByMagic(false);
			}
            else if (i < DamageByMagicFemaleClip.Count)
            {
				Singleton<SoundManager>.Instance.PlaySoundEffect(DamageByMagicFemaleClip[i]);
            }
            else
            {
				Debug.LogWarning("SoundClip not found: " + name);
            }
        }
	}
}
