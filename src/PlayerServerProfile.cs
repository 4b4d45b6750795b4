/*
 * Holds the player's public profile: name, gender, location, description, an external account id,
 * a PublicPlayerData store of counters and strings, and achievement states. It is written as an
 * XML document with a profile root and a version element of 1.0.2. It can be loaded from a file, a
 * byte buffer or an XML node. When no usable file exists, load starts an asynchronous read of a
 * bundled default profile, and the callback applies and saves it so the next load finds a file.
 * Getters for currency, experience, level and world map position read through to PublicPlayerData
 * by enum key.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;

/// <summary>
/// One achievement's name and completion flag, as read from a profile's achievements element.
/// </summary>
public class AchievementInfo
{
    public string Name;
    public bool IsCompleted;
}

public class PlayerServerProfile
{
    string mPlayerName = string.Empty;

    string mPlayerFacebookName = string.Empty;

    public string Name
    {
        get
        {
            return mPlayerName;
        }
        set
        {
            mPlayerName = value;
        }
    }

    public string FBName
    {
        get
        {
            return mPlayerFacebookName;
        }
        set
        {
           mPlayerFacebookName = value; 
        }
    }

    public PlayerServerProfile( )
    {
        mPlayerData = new PublicPlayerData();
        mFacebookID = string.Empty;
        mAchievementList = new List<AchievementInfo>();
    }

    /// <summary>
    /// Reads a profile from an already parsed element. It returns false, with no field changed,
    /// when the version element is missing or does not parse. Achievements are appended to the
    /// current list without clearing it first, unlike loadProfile.
    /// </summary>
    public bool LoadFromXmlNode(XmlNode node)
    {
        HdVersion version = new HdVersion();
        
        XmlNode versionNode = node["version"];
        if (versionNode == null)
        {
            return false;
        }
        
        if (version.setFromString(versionNode.InnerText) == false)
        {
            return false;
        }

        mPlayerName               = HdXmlUtils.GetString(node, "name", string.Empty );
        mPlayerFacebookName       = HdXmlUtils.GetString(node, "fb_name", string.Empty );
        // Missing elements fall back to fixed defaults: empty name and id, gender "male", and a
        // default location and description.
        mGender					  = HdXmlUtils.GetString(node, "gender", "male" );
        mLocation                 = HdXmlUtils.GetString( node, "location", "India" );
        mDescription              = HdXmlUtils.GetString( node, "description", "Missing" );
        mFacebookID               = HdXmlUtils.GetString(node, "facebookid", string.Empty);
        // The data child is passed to PublicPlayerData unchanged.
        mPlayerData.loadFromXmlNode( node[ "data" ] );

        XmlNode achievementNode = node[ "achievements" ];

        if ( achievementNode != null )
        {
            for( XmlNode child = achievementNode.FirstChild; child != null; child = child.NextSibling )
            {
                HdAchievementData.Type type = HdAchievementData.Type.None;
                HdUtils.stringToEnum( HdXmlUtils.GetString( child, "type", "None" ), out type );

                AchievementInfo info = new AchievementInfo();

                info.Name = HdXmlUtils.GetString( child, "name", string.Empty );
                info.IsCompleted = HdXmlUtils.GetBool( child, "is_completed", false);

                mAchievementList.Add( info );
            }
        }

        // image_data is read last, after the achievements.
        mImageData                = HdXmlUtils.GetString(node, "image_data", string.Empty );
        return true;
    }

    ~PlayerServerProfile()
    {

    }

    public void update(float deltaTime)
    {
        
    }

    public void debugClear(string which)
    {
        switch (which)
        {
        case "stats":
            break;
        }
    }

    public void debugPrint(string which)
    {
        switch (which)
        {
        case "stats":
            break;
        case "public":
            mPlayerData.debugPrint("Player");
            break;
        case "private":
            break;
        }
    }

    /// <summary>
    /// Loading is asynchronous: the default profile replaces the current fields only when
    /// onDefaultProfileLoaded runs.
    /// </summary>
    public void reset()
    {
        addMessage("Loading default profile...");

        startLoadingDefaultProfile();
    }

    public bool loadFromBuffer(byte[] buffer, out HdVersion version)
    {
        return loadFromBuffer(buffer, false, out version);
    }

    public bool load(string fullpath)
    {
        HdVersion version;
        return load(fullpath, out version);
    }

    /// <summary>
    /// Returns true only when the file was read in full and parsed with a valid version. On any
    /// failure it starts the default profile load and returns false. The default arrives later and
    /// is then saved, so a caller cannot assume the profile is filled when this returns.
    /// </summary>
    public bool load(string fullPath, out HdVersion version)
    {
        version = new HdVersion();

        addMessage("Loading profile...");

        bool isDefault = false;

        FileStream fs = null;
        bool exceptionThrown = false;
        try
        {
            fs = File.Open(fullPath, FileMode.Open);
        }
        catch (FileNotFoundException e)
        {
            HdDebug.Log(string.Format("Caught exception {0}.", e.ToString()));
            exceptionThrown = true;
        }
        catch (System.IO.IsolatedStorage.IsolatedStorageException e)
        {
            HdDebug.Log(string.Format("Caught exception {0}.", e.ToString()));
            exceptionThrown = true;
        }

        // If the first open threw a missing-file or isolated-storage error, the file is opened
        // once more, and only a second failure switches to the default profile. The retry flag is
        // passed on to loadFromBuffer.
        if (exceptionThrown)
        {
            try
            {
                fs = File.Open(fullPath, FileMode.Open);
            }
            catch (FileNotFoundException e)
            {
                HdDebug.Log(string.Format("Caught exception {0}.", e.ToString()));
                isDefault = true;
            }
            catch (System.IO.IsolatedStorage.IsolatedStorageException e)
            {
                HdDebug.Log(string.Format("Caught exception {0}.", e.ToString()));
                isDefault = true;
            }
        }

        if (!isDefault)
        {
            try
            {
            int bufferSize = (int)fs.Length;

            byte[] buffer = new byte[bufferSize];
            if (buffer != null)
            {
                int bytesRead = fs.Read(buffer, 0, bufferSize);
                // A short read counts as failure, as does a parse or version failure reported by
                // loadFromBuffer.
                if (bytesRead == bufferSize)
                {
                    isDefault = !loadFromBuffer(buffer, exceptionThrown, out version);
                }
                else
                {
                    isDefault = true;
                }
            }
            else
            {
                isDefault = true;
            }

            }
            finally
            {
                // The stream is closed even when reading or parsing throws.
                fs.Close();
            }
        }

        if (isDefault)
        {
            startLoadingDefaultProfile();
            return false;
        }

        return true;
    }

    public byte[] saveToBuffer()
    {
        XmlDocument xmlDoc = new XmlDocument();

        // set up a header
        XmlDeclaration xmlDeclaration = xmlDoc.CreateXmlDeclaration("1.0", null, null);
        xmlDeclaration.Encoding = "UTF-8";
        xmlDeclaration.Standalone = "yes";

        XmlElement root = xmlDoc.DocumentElement;
        // The document has no root yet, so DocumentElement is null and InsertBefore with a null
        // reference appends the declaration, which still places it first.
        xmlDoc.InsertBefore(xmlDeclaration, root);

        XmlNode profileNode = xmlDoc.CreateElement("profile");

        xmlDoc.AppendChild(profileNode);

        XmlNode version = xmlDoc.CreateElement("version");
        // Always writes 1.0.2, the same numbers as kVersionMajor, kVersionMinor and kVersionMicro.
        version.InnerText = string.Format("{0}.{1}.{2}", 1, 0, 2);
        profileNode.AppendChild(version);
        
        XmlNode name        = xmlDoc.CreateElement("name");
        name.InnerText      = mPlayerName;
        profileNode.AppendChild(name);

        XmlNode fbName              = xmlDoc.CreateElement("fb_name");
        fbName.InnerText            = mPlayerFacebookName;
        profileNode.AppendChild(fbName);

        XmlNode gender      = xmlDoc.CreateElement("gender");
        gender.InnerText    = mGender;
        profileNode.AppendChild(gender);

        XmlNode location        = xmlDoc.CreateElement("location");
        location.InnerText      = mLocation;
        profileNode.AppendChild(location);

        XmlNode desription      = xmlDoc.CreateElement("description");
        desription.InnerText    = mDescription;
        profileNode.AppendChild(desription);

        XmlNode facebookid          = xmlDoc.CreateElement("facebookid");
        facebookid.InnerText        = mFacebookID;
        profileNode.AppendChild(facebookid);

        XmlNode playerDataNode          = mPlayerData.createXmlNode(xmlDoc);
        profileNode.AppendChild(playerDataNode);

        XmlNode achievementsNode = xmlDoc.CreateElement( "achievements" );

        // Achievements are written from the global profile's AchievementManager, not from
        // mAchievementList.
        for (int i = 0; i < Main.Instance.playerProfile.AchievementManager.AchievementList.Count; i++)
        {
            XmlNode achievementNode = Main.Instance.playerProfile.AchievementManager.AchievementList[i].CreateNode(xmlDoc);
            achievementsNode.AppendChild(achievementNode);
        }

        profileNode.AppendChild( achievementsNode );

        // The image field is cleared before writing, so saved profiles carry an empty image_data
        // element.
        mImageData = string.Empty;

        XmlNode imageData          = xmlDoc.CreateElement("image_data");
        imageData.InnerText        = mImageData;
        profileNode.AppendChild(imageData);

        MemoryStream stream = new MemoryStream();
        xmlDoc.Save(stream);
        // GetBuffer returns the stream's whole backing array, which can be longer than the data;
        // the resize trims it to stream.Length.
        byte[] buffer = stream.GetBuffer();
        int bufferSize = (int)stream.Length;
        System.Array.Resize<byte>(ref buffer, bufferSize);

        return buffer;
    }

    public bool save()
    {
        addMessage("Saving server profile...");

        byte[] buffer = saveToBuffer();
        if (buffer == null || buffer.Length == 0)
        {
            return false;
        }

        // Written to the app root under kFileName, and FileMode.Create overwrites any existing
        // file. Exceptions from opening or writing reach the caller.
        string fullpath = OutputFile.getAppRoot() + kFileName;
        FileStream fs = File.Open(fullpath, FileMode.Create);

        fs.Write(buffer, 0, buffer.Length);
        fs.Close();

        return true;
}

    public bool IsAchievementFinished( string name )
    {
        // Returns false for an unknown name as well as for an unfinished achievement.
        HdAchievementRunTimeData data = Main.Instance.playerProfile.AchievementManager.GetAchievement(name);

        if ( data != null )
        {
            return data.AchievementCompleted;   
        }

        return false;
    }

    public void onApplicationEnterBackground()
    {
        // Saves synchronously when the app moves to the background.
        save();
    }

    public void onApplicationEnterForeground()
    {
        
    }

    public uint getPlayerDataUint(PublicPlayerData.eUint id)
    {
        return mPlayerData.getUint(id);
    }

    public static string fileName
    {
        get { return kFileName; }
    }

    public uint hardCurrency
    {
        get { return mPlayerData.getUint(PublicPlayerData.eUint.HardCurrency); }
    }

    public uint totalXp
    {
        get { return mPlayerData.getUint(PublicPlayerData.eUint.Xp); }
    }

    public uint currentLevel
    {
        get { return mPlayerData.getUint(PublicPlayerData.eUint.Level); }
    }

    public uint likes
    {
        get { return mPlayerData.getUint(PublicPlayerData.eUint.Likes); }
    }

    public string Gender
    {
        get
        {
            return mGender;
        }

        set
        {
            mGender = value;
        }
    }

    public string Location
    {
        get
        {
            return mLocation;
        }

        set
        {
            mLocation = value;
        }
    }

    public string Description
    {
        get
        {
            return mDescription;
        }
    }

    public string FacebookID
    {
        get
        {
            return mFacebookID;
        }

        set
        {
            mFacebookID = value;
        }
    }

    public string WorldMapEventId
    {
        get
        {
            return mPlayerData.getStr( PublicPlayerData.eStr.WorldMapEventId );
        }

        set
        {
            mPlayerData.setStr( PublicPlayerData.eStr.WorldMapEventId, value );
        }
    }

    public uint WorldMapActId
    {
        get
        {
            return mPlayerData.getUint(PublicPlayerData.eUint.WorldMapActId);
        }

        set
        {
            mPlayerData.setUint(PublicPlayerData.eUint.WorldMapActId, value);
        }
    }

    public List< AchievementInfo > AchievementList
    {
        get
        {
            return mAchievementList;
        }
    }

    public string ImageData
    {
        get
        {
            return mImageData;
        }
    }

    private bool loadProfile(XmlDocument xmlDoc,out HdVersion version)
    {
        version = new HdVersion();
        // Expects a profile root element holding version, and returns false when the version is
        // absent or does not parse, before any field changes.
        XmlNode versionNode = xmlDoc["profile"]["version"];
        if (versionNode == null)
        {
            return false;
        }

        if (version.setFromString(versionNode.InnerText) == false)
        {
            return false;
        }

        addMessage(string.Format("Loaded Version:  {0}.{1}.{2}", version.major, version.minor, version.micro));
        addMessage(string.Format("Current Version: {0}.{1}.{2}", 1, 0, 2));

        mPlayerName = HdXmlUtils.GetString(xmlDoc[ "profile" ], "name", string.Empty );
        mPlayerFacebookName = HdXmlUtils.GetString(xmlDoc[ "profile" ], "fb_name", string.Empty );
        mFacebookID = HdXmlUtils.GetString(xmlDoc[ "profile" ], "facebookid", string.Empty );
        mGender = HdXmlUtils.GetString(xmlDoc[ "profile" ], "gender", "male" );
        mLocation = HdXmlUtils.GetString(xmlDoc[ "profile" ], "location", "India" );
        mDescription = HdXmlUtils.GetString(xmlDoc[ "profile" ], "description", "Missing" );

        // PublicPlayerData receives the whole document here, not the data child as in
        // LoadFromXmlNode.
        mPlayerData.loadFromXml(xmlDoc);

        XmlNode achievementNode = xmlDoc["profile"][ "achievements" ];

        // Cleared first, so a reload replaces the list rather than appending to it.
        mAchievementList.Clear();

        if ( achievementNode != null )
        {
            for ( XmlNode child = achievementNode.FirstChild; child != null; child = child.NextSibling )
            {
                HdAchievementData.Type type = HdAchievementData.Type.None;
                HdUtils.stringToEnum( HdXmlUtils.GetString( child, "type", "None" ), out type );

                AchievementInfo info = new AchievementInfo();

                info.Name = HdXmlUtils.GetString( child, "name", string.Empty );
                info.IsCompleted = HdXmlUtils.GetBool( child, "is_completed", false);

                mAchievementList.Add( info );
            }
        }

        return true;
    }

    private void startLoadingDefaultProfile()
    {
        BundleManager lAssetBundleManager = BundleManager.Instance;
        // The callback runs later; nothing here waits for it.
        lAssetBundleManager.LoadTextAsync(GameUtils.getConfigPath("ConfigCore/DefaultPlayerProfile.xml"), new BundleManager.LoadAssetCallback(onDefaultProfileLoaded), BundleJob.AssetType.Config);
    }

    private void onDefaultProfileLoaded(object assetData, string assetPath, string assetID)
    {
        TextAsset textFileData = assetData as TextAsset;

        HdXmlReader reader = new HdXmlReader( textFileData, assetPath );
        XmlDocument doc = reader.GetDoc( );

        // When GetDoc yields null, the profile is left as it was and nothing is saved.
        if ( doc != null )
        {
            HdVersion version;
            loadProfile( doc, out version );
            // The save runs whether or not loadProfile accepted the version, writing the current
            // fields to the profile file.
            save();
        }
    }

    private void addNotActiveMessage()
    {
        addMessage("Not active.");
    }

    private void addMessage(string text)
    {
    }

    private bool loadFromBuffer(byte[] buffer, bool loadOldFile, out HdVersion version)
    {
        version = new HdVersion();

        if (buffer == null)
        {
            return false;
        }

        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched during parsing.
        xmlDoc.XmlResolver = null;

        MemoryStream ms = new MemoryStream(buffer, 0, buffer.Length);

        try
        {
            xmlDoc.Load(ms);
        }
        catch (XmlException e)
        {
            // Malformed XML is logged and reported as false rather than thrown.
            HdDebug.Log(string.Format("Caught exception {0}.", e.ToString()));
            return false;
        }

        return loadProfile(xmlDoc, out version);
    }

    private static string profilePath
    {
        get
        {
            return string.Empty;
        }
    }

    private const string kOldFileName = "PlayerServerProfile.xml";
    private const string kFileName = "PlayerServerProfile.xml";

    // need to know the version of the out going xml data
    private const int kVersionMajor = 1;

    private const int kVersionMinor = 0;

    private const int kVersionMicro = 2;

    // persistent data
    PublicPlayerData mPlayerData;

    string mGender;

    string mLocation;

    string mDescription;

    string mFacebookID;

    List< AchievementInfo >     mAchievementList;

    string mImageData;
}
