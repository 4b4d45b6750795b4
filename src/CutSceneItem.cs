/*
 * One step of a cut scene sequence, read from an item element. It holds the step type, which
 * CutSceneController dispatches on, and the character, anchor direction, text, width, alignment,
 * position and font size that the UI uses to show it. The enum fields are parsed from attribute
 * strings by HdUtils.stringToEnum.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Text;

// This class represents is part of the CutSceneSequence data.
// The data has to be in a very specific order in XML so that it 
// is parsed properly
public class CutSceneItem
{
    /// <summary>
    /// Each value except Invalid maps to one case in CutSceneController.ShowSequence. Invalid falls
    /// to its default case and produces no UI call.
    /// </summary>
    public enum Type
    {
        CharacterEnter = 0,
        Speech = 1,
        WaitForInput = 2,
        Narration = 3,
        ClearTextSequence = 4,
        ClearCharSequence = 5,
        ClearAllSequence = 6,
        Invalid = 7
    };
    
    public enum ItemAnchor
    {
        Left = 0,
        Right = 1,
        Center = 2,
        Top = 3,
        Bottom = 4,
        TopRight = 5,
        TopLeft = 6,
        BottomRight = 7,
        BottomLeft = 8,
        Invalid = 9
    };
    
    private Type mType;
    private string mCharacter;
    private ItemAnchor mDirection;
    private string mSpeechTextId;
    private int mWidth;
    private SysFont.Alignment mTextAlignment;
    private Vector2 mPosition;
    private int mFontSize;
    
    public CutSceneItem(XmlNode node)
    {
        string type = HdXmlUtils.GetString(node, "type", string.Empty);
        // The type string is matched against the enum names above, for example "Speech" or
        // "WaitForInput".
        HdUtils.stringToEnum(type, out mType);
        
        mCharacter = HdXmlUtils.GetString(node, "character", string.Empty);
        string direction = HdXmlUtils.GetString(node, "direction", string.Empty);
        HdUtils.stringToEnum(direction, out mDirection);
        mSpeechTextId = HdXmlUtils.GetString(node, "text", string.Empty);
        // Missing attributes fall back to these defaults: width 512, alignment "Center", position
        // (0, 0) and font size 20.
        mWidth = HdXmlUtils.GetInt(node, "width", 512);
        
        // The fallback here is the name "Center", which is then parsed like any value read from
        // XML.
        string alignString = HdXmlUtils.GetString(node, "text_alignment", "Center");
        HdUtils.stringToEnum(alignString, out mTextAlignment);
        
        mPosition = HdXmlUtils.GetVector2(node, "position", Vector2.zero);
        mFontSize = HdXmlUtils.GetInt(node, "font_size", 20);
    }
    
    public Type CutSceneItemType
    {
        get { return mType; }
    }
    
    public string Character
    {
        get { return mCharacter; }
    }
    
    public ItemAnchor Direction
    {
        get { return mDirection; }
    }
    
    public string SpeechText
    {
        get { return mSpeechTextId; }
    }
    
    public int Width
    {
        get { return mWidth; }
    }
    
    public SysFont.Alignment Alignment
    {
        get { return mTextAlignment; }
    }
    
    public Vector2 Position
    {
        get { return mPosition; }
    }
    
    public int FontSize
    {
        get { return mFontSize; }
    }
}
