using System;
using UnityEngine;
using System.Xml;

public class ItemVisual
{
	public const int kMaxUpgradeCount = 5;
	ItemVisualUpgrade[] mUpgrades;
	
	public ItemVisual()
	{
		mUpgrades = new ItemVisualUpgrade[kMaxUpgradeCount];
	}
	
	public bool Parse(XmlNode node)
	{
		int index = 0;
		for( XmlNode upgradeNode = node.FirstChild; upgradeNode != null; upgradeNode = upgradeNode.NextSibling )
		{
			ItemVisualUpgrade upgrade = new ItemVisualUpgrade();
			if( upgrade.ParseNode(upgradeNode) == false )
			{
				return false;
			}
			mUpgrades[index++] = upgrade;
		}
		
		return true;
	}
	
	// Returns the visual for a specific upgrade level
	// returns null if out of range
	// Level is zero based with zero being the base level
	public ItemVisualUpgrade GetUpgrade(int level)
	{
		if( level < 0 || level > kMaxUpgradeCount-1 )
		{
			return null; 
		}
		
		return mUpgrades[level];
	}
}

public class ItemVisualUpgrade
{
	private VisualUpgradeType	mUpgradeType;
	private ModelUpgradeType	mModelType;			// Type of model, i.e. base, helm, etc. See: enum ModelUpgradeType
	private Vector4				mColor;				//RGBA color (0..1)
	private float				mReflectionBoost;
	
	public ItemVisualUpgrade()
	{
		mUpgradeType = VisualUpgradeType.Count;
		mModelType = ModelUpgradeType.None;
		mColor = Vector4.zero;
	}
	
	public bool ParseNode(XmlNode node)
	{
		// When porting to new framework, assume model prefix comes from
		// item's path
		string modelString = HdXmlUtils.GetString(node, "model", "None");
		HdUtils.stringToEnum(modelString, out mModelType);
		if( mModelType != ModelUpgradeType.None )
		{
			mUpgradeType = VisualUpgradeType.Model;
		}
		
		mColor = HdXmlUtils.GetVector4(node, "color", Vector4.zero);
		mColor /= 255.0f;
		mReflectionBoost=HdXmlUtils.GetFloat(node,"reflection_boost",1.0f);
		
		if( mColor != Vector4.zero )
		{
			mUpgradeType = VisualUpgradeType.Color;
		}
		
		return true;
	}		
	
	// Returns the game objects that represent each type. Some can have more than one
	public string GetObjectPath(string rootObjectPath)
	{
		string path = string.Empty;
		switch (mModelType)
		{
		case ModelUpgradeType.Base:
			path = rootObjectPath;
			break;
				
		case ModelUpgradeType.ArmPads:
			string lArmPath = string.Format( "{0}_arm_l", rootObjectPath );
			string rArmPath = string.Format( "{0}_arm_r", rootObjectPath );
			path = lArmPath + "," + rArmPath;
			break;
				
		case ModelUpgradeType.Helmet:
			path = string.Format( "{0}_ht", rootObjectPath );
			break;
				
		case ModelUpgradeType.ShinPads:
			string lShinPath = string.Format( "{0}_shn_l", rootObjectPath );
			string rShinPath = string.Format( "{0}_shn_r", rootObjectPath );
			path = lShinPath + "," + rShinPath;
			break;
				
		case ModelUpgradeType.ShoulderPads:
			string lShoPath = string.Format( "{0}_sho_l", rootObjectPath );
			string rShoPath = string.Format( "{0}_sho_r", rootObjectPath );
			path = lShoPath + "," + rShoPath;
			break;
		}
		
		return path;
	}
	
	public VisualUpgradeType UpgradeType
	{
		get
		{
			return mUpgradeType;
		}
	}
	
	public ModelUpgradeType ModelType
	{
		get
		{
			return mModelType;
		}
	}
	
	public Vector4 UpgradeColor
	{
		get
		{
			return mColor;
		}
	}
	
	public float ReflectionBoost
	{
		get{ return mReflectionBoost; }
	}
}
