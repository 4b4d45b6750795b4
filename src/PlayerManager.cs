/*
 * Keeps every hero the player owns, the fight team of up to three heroes, and which team member is
 * active. Heroes enter through AddPlayer or Load, which fill mPlayerList and mPlayerDict. Init
 * then builds the team from each hero's IsSelected flag and loads the first model, so Load must
 * come before Init. StackCurrentPlayers swaps in a fixed team and remembers the old one, and
 * UnstackPlayersIfStacked puts it back; both save through the global player profile. CreateXmlNode
 * and Load write and read the same players element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Security.Cryptography;

public class PlayerManager
{
    /// <summary>
    /// Every known hero, in the order added or loaded; Init and UnstackPlayersIfStacked walk this
    /// order when they rebuild the team.
    /// </summary>
    List<PlayerInfoData> mPlayerList;

    /// <summary>
    /// The fight team, capped at three by AddPlayerToSelectList unless forced; mCurrentIndex
    /// indexes into this list, not into mPlayerList.
    /// </summary>
    List<PlayerInfoData> mSelectedPlayerList;

    /// <summary>
    /// Snapshot of mPlayerList taken when stacking, so unstacking can tell which heroes joined
    /// while stacked.
    /// </summary>
    List<PlayerInfoData> mStackedPlayerList;

    /// <summary>
    /// The team from before stacking; it is created only in StackCurrentPlayers and read only while
    /// ArePlayersStacked is true, so it is never read while null.
    /// </summary>
    List<PlayerInfoData> mStackedSelectedPlayerList;

    PlayerInfoData mPlayerSelectedInMenu;

    /// <summary>
    /// mCurrentIndex as it was at stacking time, restored on unstack.
    /// </summary>
    int mStackedCurrentPlayerIndex;

    bool mArePlayersStacked;

    Dictionary<string, PlayerInfoData> mPlayerDict;

    int mCurrentIndex = 0;
    HdPlayerCombatDataManager mPlayerCombatDataManager;
    /// <summary>
    /// Set by AddPlayer and exposed through IsNewPlayerUnlocked and UnlockedPlayerData, for other
    /// code to read and reset.
    /// </summary>
    bool mNewPlayerIsAdded;
    PlayerInfoData mNewHeroData;
    public PlayerManager()
    {
      
        mPlayerList = new List<PlayerInfoData>();

        mPlayerDict = new Dictionary<string, PlayerInfoData>();

        mPlayerCombatDataManager = new HdPlayerCombatDataManager();

        mSelectedPlayerList = new List<PlayerInfoData>();

        mStackedPlayerList = new List<PlayerInfoData>();

        mStackedCurrentPlayerIndex = mCurrentIndex;

        mArePlayersStacked = false;

        // Placeholder that keeps PlayerSelectedInMenu non-null until Init picks a real hero.
        mPlayerSelectedInMenu = new PlayerInfoData();
    }

    public PlayerEquipment GetPlayerEquipmentByIndex( int index )
    {
        // Only the upper bound is checked: an index at or past the count gives null, and the
        // caller must not pass a negative index.
        if( index >= mPlayerList.Count )
        {
            return null;
        }

        return mPlayerList[index].Equipment;
    }

    public PlayerConfig GetPlayerConfigByIndex( int index )
    {
        if( index >= mPlayerList.Count )
        {
            return null;
        }

        return mPlayerList[index].Config;
    }

    public PlayerConfig GetPlayerConfigByIndexFromSelectedTeam(int index)
    {
        if (index >= mSelectedPlayerList.Count)
        {
            return null;
        }

        return mSelectedPlayerList[index].Config;
    }

    public PlayerConfig GetPlayerConfigByIdFromSelectedTeam( string id )
    {
        for( int i = 0; i < mSelectedPlayerList.Count; ++i )
        {
            // Matches on HeroData.ObjectId and returns null when no team member has that id.
            if( mSelectedPlayerList[ i ].HeroData.ObjectId == id )
            {
                return mSelectedPlayerList[ i ].Config;
            }
        }

        return null;
    }

    public bool SetCurrentPlayer(int index)
    {
        // Returns true only when the active member changes. With three selected and current 0,
        // index 2 returns true, while index 0 or 3 returns false and leaves the index unchanged.
        if( index == mCurrentIndex )
        {
            return false;
        }

        if( index >= mSelectedPlayerList.Count)
        {
            return false;
        }

        mCurrentIndex = index;

        return true;
    }

    public PlayerInfoData AddPlayer(HeroData data, bool isSelcted = true)
    {
        PlayerInfoData playerData = new PlayerInfoData(  );
        playerData.LoadData( data );

        // The fight style is registered with the combat data manager on every call, including for
        // a hero that is already known.
        mPlayerCombatDataManager.AddPlayerData( data.FightStyle.ToString() );

        // The freshly loaded object is kept only for a new id; for a known id it is dropped and
        // the existing entry is updated instead.
        if ( !mPlayerDict.ContainsKey(playerData.ObjectId))
        {
            mPlayerDict.Add(playerData.ObjectId, playerData);
            mPlayerList.Add( playerData );
            playerData.IsUnlocked = true;

            // Only the flag is set here; the hero joins mSelectedPlayerList later, when Init or
            // AddPlayerToSelectList reads it.
            playerData.IsSelected = isSelcted;

            Main.Instance.playerProfile.Save();

            Main.Instance.playerProfile.UpdateInventoryItems(playerData);

            // IsNewPlayerUnlocked stays true until some caller clears it.
            mNewHeroData = playerData;
            mNewPlayerIsAdded = true;

            return playerData;
        }
        else
        {
            PlayerInfoData existingHeroData = null;
            mPlayerDict.TryGetValue(playerData.ObjectId, out existingHeroData);

            if (existingHeroData != null)
            {
                // For a known hero the flags are refreshed and the profile saved, but inventory
                // items are not updated again.
                existingHeroData.IsUnlocked = true;

                existingHeroData.IsSelected = isSelcted;

                Main.Instance.playerProfile.Save();

                mNewHeroData = existingHeroData;
                mNewPlayerIsAdded = true;

                return existingHeroData;
            }

            return null;
        }
    }

    public void AddPlayerToSelectList( PlayerInfoData data, bool force = false )
    {
        // Duplicates are ignored, and a fourth hero gets in only with force. For example, with A,
        // B and C selected, adding D does nothing unless force is true.
        if ( !mSelectedPlayerList.Contains( data ) && mSelectedPlayerList.Count < 3 )
        {
            mSelectedPlayerList.Add( data );
        }
        else if ( !mSelectedPlayerList.Contains( data ) && force )
        {
            mSelectedPlayerList.Add( data );
        }
    }

    public void RemovePlayerToSelectList( PlayerInfoData data, bool force = false )
    {
        // Without force the last remaining member is never removed, so this path cannot empty the
        // team.
        if ( mSelectedPlayerList.Contains( data ) )
        {
            if ( force )
            {
                mSelectedPlayerList.Remove( data );
            }
            else if ( mSelectedPlayerList.Count > 1 )
            {
                mSelectedPlayerList.Remove( data );
            }
        }
    }

    public XmlNode CreateXmlNode( XmlDocument xmlDoc )
    {
        XmlNode playerListRootNode     = xmlDoc.CreateElement("players");

        XmlNode currentIndex             = xmlDoc.CreateElement("current_index");
        // Written first; Load reads it back, with -1 as the missing-value default.
        currentIndex.InnerXml            = mCurrentIndex.ToString();
        playerListRootNode.AppendChild( currentIndex );

        foreach (PlayerInfoData data in mPlayerList)
        {
            XmlNode playerNode = xmlDoc.CreateElement("player");

            XmlNode objectIdNode = xmlDoc.CreateElement("object_id");
            objectIdNode.InnerXml = data.ObjectId;
            playerNode.AppendChild( objectIdNode );

            XmlNode displayNameNode = xmlDoc.CreateElement("display_name");
            displayNameNode.InnerXml = data.DisplayName;
            playerNode.AppendChild( displayNameNode );

            XmlNode unlockedNode = xmlDoc.CreateElement("unlocked");
            unlockedNode.InnerXml = data.IsUnlocked.ToString();
            playerNode.AppendChild( unlockedNode );

            XmlNode selectedNode = xmlDoc.CreateElement("selected");
            selectedNode.InnerXml = data.IsSelected.ToString();
            playerNode.AppendChild( selectedNode );

            // Info, equipment and skill nodes from PlayerInfoData follow the flags inside each
            // player element, in this order.
            playerNode.AppendChild( data.GetInfoXmlNode( xmlDoc ) );
            playerNode.AppendChild( data.GetEquipmentXmlNode( xmlDoc ) );
            playerNode.AppendChild( data.GetSkillXmlNode( xmlDoc ) );

            playerListRootNode.AppendChild( playerNode );
        }

        return playerListRootNode;
    }



    public void Load( XmlNode node )
    {
        // Destroys existing spawners and empties all lists so a reload never adds heroes twice.
        ClearMemory();

        mCurrentIndex = HdXmlUtils.GetInt( node, "current_index", -1 );

        // A missing current_index becomes 0.
        if ( mCurrentIndex == -1 )
        {
            mCurrentIndex = 0;
        }

        int guyCount = 1;

        for ( XmlNode playerNode = node.FirstChild; playerNode != null; playerNode = playerNode.NextSibling )
        {
            if ( playerNode.Name == "player" )
            {
                PlayerInfoData data = new PlayerInfoData();
                data.LoadFromXml( playerNode );
				++guyCount;

                mPlayerList.Add( data );
                // Dictionary.Add throws ArgumentException if two player elements share an
                // ObjectId.
                mPlayerDict.Add( data.ObjectId, data );
            }
        }

        // Combat data is loaded after all heroes. The team is not rebuilt here; Init does that
        // from the loaded IsSelected flags.
        mPlayerCombatDataManager.LoadData( );

    }

    public void SetVisibilityOfPlayers(bool status)
    {
        for ( int i = 0; i < mPlayerList.Count; ++i )
        {
            mPlayerList[i].Model.SetActive(status, true);
        }
    }

    public void DestroyCurrentPlayer()
    {
        for (int i = 0; i < mPlayerList.Count; ++i)
        {
            // Only heroes with a loaded model have a spawner to destroy.
            if (mPlayerList[i].Model.IsLoaded)
            {
                mPlayerList[i].DestroySpawner();
            }
        }
    }

    public void CreatePlayersForFight()
    {
        for ( int i = 0; i < mPlayerList.Count; ++i )
        {
            PlayerInfoData playerData = mPlayerList[i];

            // Selected heroes get a model if they lack one, and every other loaded model is
            // destroyed, so only team models stay in memory.
            if ( mSelectedPlayerList.Contains( playerData ) )
            {
                if ( !playerData.Model.IsLoaded )
                {
                    playerData.CreateModel();
                }
            }
            else if ( playerData.Model.IsLoaded )
            {
                playerData.DestroySpawner();
            }
        }
    }

    public void DestroyPlayersLeavingOneInMemory()
    {
        // Starts at 1, keeping the first team member's spawner.
        for( int i = 1; i < mSelectedPlayerList.Count; ++i )
        {
            mSelectedPlayerList[i].DestroySpawner();
        }
    }

    public void ConsumeStaminaPotion(int amount)
    {
        // Refills stamina to its total; CurrentPlayer must be non-null, meaning mCurrentIndex is
        // inside the team.
        CurrentPlayer.Config.Stats.CurrentFightStamina = CurrentPlayer.Config.Stats.TotalFightStamina;
    }

    public void ConsumeHealthPotion(int amount)
    {
        CurrentPlayer.Config.Stats.CurrentHp = CurrentPlayer.Config.Stats.TotalHp;
    }

    public PlayerInfoData GetPlayerById( string id )
    {
        PlayerInfoData player = null;

        // Searches a copy of mPlayerList and returns the first match, or null.
        foreach ( PlayerInfoData playerInfo in AllPlayers )
        {
            if ( playerInfo.ObjectId == id )
            {
                player = playerInfo;
                break;
            }
        }

        return player;
    }

    public PlayerInfoData GetUnlockedPlayerById( string id )
    {
        PlayerInfoData player = null;

        foreach ( PlayerInfoData playerInfo in mPlayerList )
        {
            if ( playerInfo.ObjectId == id )
            {
                player = playerInfo;
                break;
            }
        }

        return player;
    }

    public PlayerConfig GetPlayerConfigById( string id )
    {
        for ( int i = 0; i < mPlayerList.Count; ++i )
        {
            if ( mPlayerList[ i ].HeroData.ObjectId == id )
            {
                return mPlayerList[ i ].Config;
            }
        }

        // An unknown id falls back to the active member's config, which is null when mCurrentIndex
        // is past the end of the team.
        return CurrentPlayerConfig;
    }

    public void SelectOneUnlockedHero(string heroName = "")
    {
        if (mSelectedPlayerList != null && mSelectedPlayerList.Count > 0)
        { 
            // Keeps the hero whose ObjectId equals heroName, or the first team member when none
            // matches, as with the default empty name. For example, team A, B, C with "B" leaves
            // only B selected.
            PlayerInfoData storedPlayerInfo = mSelectedPlayerList[0];
            foreach (PlayerInfoData playerInfo in mSelectedPlayerList)
            {
                if (heroName == playerInfo.HeroData.ObjectId)
                {
                    storedPlayerInfo = playerInfo;
                }

                playerInfo.IsSelected = false;
            }

            mSelectedPlayerList.Clear();

            storedPlayerInfo.IsSelected = true;

            // Called after the Clear, so the list ends up holding exactly one hero.
            AddPlayerToSelectList(storedPlayerInfo);
        }
    }

    public void StackCurrentPlayers( List< string > predefinedHeros )
    {
        // Does nothing while already stacked, so the saved team is never overwritten by a
        // predefined one.
        if ( !ArePlayersStacked )
        {
            mStackedPlayerList.Clear();

            foreach ( PlayerInfoData playerInfo in mPlayerList )
            {
                // Every hero is deselected; only the predefined ids below are selected again.
                playerInfo.IsSelected = false;
                mStackedPlayerList.Add( playerInfo );
            }

            mStackedSelectedPlayerList = new List<PlayerInfoData>( mSelectedPlayerList );
            mSelectedPlayerList.Clear();

            foreach ( string playerId in predefinedHeros )
            {
                // Each id must name a known hero, because the result is dereferenced. Ids after
                // the third are flagged unselected.
                PlayerInfoData playerInfo = GetPlayerById( playerId );

                if ( mSelectedPlayerList.Count >= 3 )
                {
                    playerInfo.IsSelected = false;
                }
                else
                {
                    playerInfo.IsSelected = true;
                    mSelectedPlayerList.Add( playerInfo );
                }
            }

            mStackedCurrentPlayerIndex = CurrentPlayerIndex;

            // The predefined team is played from its first member.
            SetCurrentPlayer( 0 );

            Main.Instance.playerProfile.Save();

            ArePlayersStacked = true;
        }
    }

    public void UnstackPlayersIfStacked()
    {
        if ( ArePlayersStacked )
        {
            mSelectedPlayerList.Clear();

            // Worked case: the team before stacking is A, B; the snapshot is A, B, C; hero D was
            // added as selected while stacked. Walking mPlayerList selects A and B (old team) and
            // D (selected, not in the snapshot), and deselects C. The three-slot cap applies in
            // mPlayerList order.
            foreach ( PlayerInfoData playerInfo in mPlayerList )
            {
                // The team from before stacking comes back, with a hero who joined it while stacked.
                if ( mSelectedPlayerList.Count >= 3 || ( !mStackedSelectedPlayerList.Contains( playerInfo ) &&
                     ( !playerInfo.IsSelected || mStackedPlayerList.Contains( playerInfo ) ) ) )
                {
                    playerInfo.IsSelected = false;
                }
                else
                {
                    playerInfo.IsSelected = true;
                    mSelectedPlayerList.Add( playerInfo );
                }
            }

            // SetCurrentPlayer ignores an index past the end of the rebuilt team, so in that case
            // mCurrentIndex keeps its value.
            SetCurrentPlayer( mStackedCurrentPlayerIndex );

            Main.Instance.playerProfile.Save();

            ArePlayersStacked = false;
        }

        // The snapshot is dropped on every call, stacked or not, so StackedPlayers is empty
        // afterwards.
        mStackedPlayerList.Clear();
    }

    public void Init( )
    {
        for ( int i = 0; i < mPlayerList.Count; ++i )
        {
            // Flagged heroes are added in list order, and any beyond three are skipped.
            // mPlayerSelectedInMenu still ends on the last flagged hero.
            if ( mPlayerList[ i ].IsSelected )
            {
                AddPlayerToSelectList( mPlayerList[ i ] );
                mPlayerSelectedInMenu = mPlayerList[ i ];
            }
        }

        // With no flagged hero the first known hero is used, so mPlayerList must not be empty
        // here.
        if ( mSelectedPlayerList.Count == 0 )
        {
            mSelectedPlayerList.Add( mPlayerList[ 0 ] );
        }

        mCurrentIndex = 0;

        // Only the active member's model is created now; CreatePlayersForFight loads the rest.
        mSelectedPlayerList[ mCurrentIndex ].CreateModel();
    }

    public PlayerCombatData GetPlayerCombatDataById(CombatEnums.FightStyles fightStyle)
    {
        return mPlayerCombatDataManager.GetDataById( fightStyle.ToString( ) );
    }

    public PlayerEquipment CurrentPlayerEquipment
    {
        get
        {
            // The Current getters return null instead of throwing when mCurrentIndex is past the
            // end of the team, for example after RemovePlayerToSelectList shrinks it.
            if ( mCurrentIndex < mSelectedPlayerList.Count )
            {
                return mSelectedPlayerList[ mCurrentIndex ].Equipment;
            }

            return null;
        }
    }

    public PlayerInfoData[] SelectedPlayers
    {
        get
        {
            // ToArray returns a copy, so callers cannot change the internal lists through these
            // arrays.
            return mSelectedPlayerList.ToArray();
        }
    }

    public PlayerInfoData[] AllPlayers
    {
        get
        {
            return mPlayerList.ToArray();
        }
    }

    public PlayerInfoData CurrentPlayer
    {
        get
        {
            if ( mCurrentIndex < mSelectedPlayerList.Count )
            {
                return mSelectedPlayerList[ mCurrentIndex ];
            }

            return null;
        }
    }

    public PlayerInfoData[] StackedPlayers
    {
        get
        {
            return mStackedPlayerList.ToArray();
        }
    }

    public PlayerConfig CurrentPlayerConfig
    {
        get
        {
            if ( mCurrentIndex < mSelectedPlayerList.Count )
            {
                return mSelectedPlayerList[ mCurrentIndex ].Config;
            }

            return null;
        }
    }

    public bool ArePlayersStacked
    {
        get
        {
            return mArePlayersStacked;
        }

        set
        {
            mArePlayersStacked = value;
        }
    }

    public bool IsNewPlayerUnlocked
    {
        get
        {
            return mNewPlayerIsAdded;
        }

        set
        {
            mNewPlayerIsAdded = value;
        }
    }

    public PlayerInfoData UnlockedPlayerData
    {
        get
        {
            return mNewHeroData;
        }

        set
        {
         mNewHeroData = value;
        }
    }

    public PlayerInfoData PlayerSelectedInMenu 
    { 
        get
        {
            return mPlayerSelectedInMenu; 
        }

        set
        {
            mPlayerSelectedInMenu = value; 
        }
    }

    public int SelectedPlayerCount
    {
        get
        {
            return mSelectedPlayerList.Count; 
        }
    }

    public int CurrentPlayerIndex
    {
        get
        {
            return mCurrentIndex;
        }
    }

    public HdPlayerCombatDataManager PlayerCombatDataManager
    {
        get
        {
            return mPlayerCombatDataManager;
        }
    }

    public PlayerCombatData CurrentPlayerCombatData
    {
        get
        {
            if ( mCurrentIndex < mSelectedPlayerList.Count )
            {
                // Combat data is keyed by the fight style's enum name, the same key AddPlayer
                // registers.
                return mPlayerCombatDataManager.GetDataById( mSelectedPlayerList[mCurrentIndex].HeroData.FightStyle.ToString( ) );
            }

            return null;
        }
    }

    private void ClearMemory()
    {
        for ( int i = 0; i < mPlayerList.Count; ++i )
        {
            mPlayerList[ i ].DestroySpawner();
        }

        mPlayerList.Clear();
        mPlayerDict.Clear();

        mSelectedPlayerList.Clear();
        mStackedPlayerList.Clear( );

        // Runs after spawners are destroyed and the lists are cleared.
        Singleton<AssetCacheManager>.Instance.ClearUnUsedAssets( );
    }
}
