/*
 * Loads finishing-move definitions from an XML text asset and keeps one FinishingMoveData per
 * ComboAttackType for lookup.
 */
using System.Xml;
using System.Collections.Generic;
using static CombatEnums;

public class HdFinishingMoveDataManager : Singleton< HdFinishingMoveDataManager >
{	
	#region Public functions
	
	public HdFinishingMoveDataManager()
	{		
		mDataDict = new Dictionary< ComboAttackType, FinishingMoveData >();
	}
	
	public void OnDataLoaded( object assetData, string assetPath, string assetID )
	{
		// Called as an asset-load callback; the payload is expected to be a TextAsset whose root
		// element is "data".
		UnityEngine.TextAsset data = assetData as UnityEngine.TextAsset;
		
		HdXmlReader reader = new HdXmlReader( data, assetPath );
		
		XmlDocument doc = reader.GetDoc();
		
		ParseData( doc[ "data" ] );
	}
	
	public FinishingMoveData GetFinishingMoveData( ComboAttackType attackType )
	{
		FinishingMoveData data;
		
		if( !mDataDict.TryGetValue( attackType, out data ) )
		{
			// Attack types with no definition return null, so callers must check for it.
			return null;
		}
		
		return data;
	}
	
	#endregion
	
	#region Private functions
	
	void ParseData ( XmlNode node )
	{		
		for( XmlNode i = node.FirstChild; i != null; i = i.NextSibling )
		{
			if( i.Name == "finish_moves" )
			{
				FinishingMoveData moveData = new FinishingMoveData( i );
				
				// If a type appears more than once, the first entry is kept and later ones are
				// ignored, including on later loads.
				if( !mDataDict.ContainsKey( moveData.AttackType ) )
				{
					mDataDict.Add( moveData.AttackType, moveData );
				}
			}
		}
	}
	
	#endregion
	
	#region Private variables
	
	Dictionary< ComboAttackType, FinishingMoveData > mDataDict;
	
	#endregion
}
