/*
 * Builds a drop-down debug menu as a tree of DebugMenuItem nodes from an XML document, lays it
 * out, hit-tests pointer presses against it, and passes the command of a selected leaf to a
 * callback supplied by the caller. DebugMenu owns an unnamed root item whose children are the
 * top-level entries. Load fills the tree and Init sizes and positions it; after that, UpdateInput
 * and Render2d work on the laid-out tree. Visibility is stored per item, and both input and
 * drawing stop at an invisible item, so hiding one level hides its whole subtree. Opening a branch
 * shows only its immediate children and collapses the branches of its siblings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

class DebugMenu : Singleton<DebugMenu>
{
    /// <summary>
    /// Carries the callback attribute of a leaf XML node; command stays null for nodes that have
    /// none.
    /// </summary>
    struct Attribute
    {
        public string command;
    };

    /// <summary>
    /// Maps menu-local coordinates to screen space. It stays the identity unless it is changed, so
    /// press positions are used as given.
    /// </summary>
    private Matrix4x4 matWorld;
    private DebugMenuItem rootItem;
    private float scale;

    public delegate void CommandCallback(string command);
    private CommandCallback commandCallback;

    public DebugMenu()
    {
        scale = 1.0f;
        matWorld = Matrix4x4.identity;

        rootItem = new DebugMenuItem();
        rootItem.SetName("");
    }

    public void SetCommandCallback(CommandCallback commandCallback)
    {
        this.commandCallback = commandCallback;
    }

    /// <summary>
    /// Element names under the DropDownMenu root become item labels and nested elements become
    /// submenus. The top-level items are hidden afterwards so the menu starts closed. Call Init
    /// after Load, because the layout depends on the loaded names.
    /// </summary>
    public void Load(string xmlPath)
    {
        HdXmlReader reader = new HdXmlReader(xmlPath);
        XmlDocument doc = reader.GetDoc();
        ParseNode(doc["DropDownMenu"], rootItem);
        rootItem.SetChildrenVisible(false);
    }

    /// <summary>
    /// Sizes must be computed before positions because UpdatePosition reads each child's labelSize.
    /// The root spans x 0 to 30, so the top-level column starts at x 30 and grows downward into
    /// negative y.
    /// </summary>
    public void Init()
    {
        rootItem.CalculateDimensions();
        rootItem.UpdatePosition(0.0f, 0.0f, 30f);
    }

    /// <summary>
    /// Returns true when the press hit a visible item. With closeOnSelected, choosing a leaf hides
    /// the whole menu before its command runs; otherwise the menu stays open.
    /// </summary>
    public bool UpdateInput(Vector2 pressedPosition, bool closeOnSelected)
    {
        Vector4 local = matWorld.inverse * new Vector4(pressedPosition.x, pressedPosition.y, 0.0f, 1.0f);
        Vector2 localPosition = new Vector2(local.x, local.y);

        DebugMenuItem.SelectionDelegate func = new DebugMenuItem.SelectionDelegate(OnSelection);

        if (closeOnSelected == true)
        {
            func = new DebugMenuItem.SelectionDelegate(OnSelectionClose);
        }

        bool isInput = rootItem.UpdateInput(localPosition, func);
        return isInput;
    }

    /// <summary>
    /// Shows the top-level items with their submenus collapsed, and does nothing if the menu is
    /// already open.
    /// </summary>
    public void Open()
    {
        if (IsOpen())
        {
            return;
        }
        rootItem.SetImmediateChildrenVisible();
    }

    /// <summary>
    /// Only the first top-level item is checked. This is enough because Open, CloseMenu and a click
    /// on the root each change all top-level items together.
    /// </summary>
    public bool IsOpen()
    {
        if (rootItem.GetChildCount() > 0 && rootItem.GetChildByIndex(0).IsVisible())
        {
            return true;
        }
        return false;
    }

    public void Render2d()
    {
        rootItem.Render(Vector2.zero);
    }

    public void SetScale(float scale)
    {
        this.scale = scale;
    }

    /// <summary>
    /// Items without a callback get no command and act as submenu headers or inert leaves.
    /// </summary>
    DebugMenuItem CreateGUIControl(DebugMenuItem parent, string name, string command)
    {
        DebugMenuItem item = new DebugMenuItem();
        item.SetName(name);
        if (command != null)
        {
            item.SetCommand(command);
        }
        parent.AddChild(item);

        return item;
    }

    /// <summary>
    /// Only nodes with no child nodes can carry a command. A callback attribute on an element that
    /// has children, including text content, is ignored.
    /// </summary>
    Attribute CheckForChildNodes(XmlNode child)
    {
        Attribute attribute;
        attribute = new Attribute();
        if (!child.HasChildNodes)
        {
            XmlAttributeCollection attributes = child.Attributes;
            if (attributes != null)
            {
                for (int j = 0; j < attributes.Count; j++)
                {
                    if (attributes[j].Name == "callback")
                    {
                        attribute.command = attributes[j].Value;
                    }
                }
            }
        }
        return attribute;
    }

    /// <summary>
    /// Walks the XML depth first, creating one item per child node in document order and recursing,
    /// so the menu tree mirrors the element nesting. Underscores become spaces, so an element named
    /// Kill_All shows as "Kill All".
    /// </summary>
    void ParseNode(XmlNode parentNode, DebugMenuItem parent)
    {
        for (XmlNode child = parentNode.FirstChild; child != null; child = child.NextSibling)
        {
            Attribute attribute = CheckForChildNodes(child);
            string name = child.Name.Replace("_", " ");
            DebugMenuItem item = CreateGUIControl(parent, name, attribute.command);
            ParseNode(child, item);
        }
    }

    void CloseMenu()
    {
        rootItem.SetChildrenVisible(false);
    }

    void OnSelection(DebugMenuItem item, string command)
    {
        RunCommand(command);
    }

    void OnSelectionClose(DebugMenuItem item, string command)
    {
        CloseMenu();
        RunCommand(command);
    }

    /// <summary>
    /// Items without a callback pass a null command, which is ignored here. A non-null command
    /// requires SetCommandCallback to have been called first, or invoking the null delegate throws.
    /// </summary>
    void RunCommand(string command)
    {
        if (command != null)
        {
            commandCallback(command);
        }
    }

    /// <summary>
    /// Sends the command through the same callback without touching the menu, so it works whether
    /// or not the menu is open.
    /// </summary>
    public void KillAll()
    {
        RunCommand("KillAllEnemies");
    }
}
/// <summary>
/// One menu entry: holds its label, optional command, visibility and rectangle, plus the parent and
/// child links that form the tree.
/// </summary>
public class DebugMenuItem
{
    public delegate void SelectionDelegate(DebugMenuItem item, string command);

    private const float BorderSize = 8.0f;
    private const float ArrowSpacing = 0.0f;
    private const float ArrowSize = 12.0f;

    private Rect rect;
    private DebugMenuItem parent;
    private List<DebugMenuItem> children;
    private string name;
    private bool isVisible;
    private bool isDirty;
    private string command;

    private Vector2 labelSize;

    private Texture2D arrowTexture;
    private string arrowTextureName;

    /// <summary>
    /// Items start visible, so a freshly built tree shows everything until its owner hides it.
    /// Every item loads its own arrow texture.
    /// </summary>
    public DebugMenuItem()
    {
        rect = new Rect();
        parent = null;
        children = new List<DebugMenuItem>();
        isVisible = true;

        arrowTexture = HdResources.Load("Debug/Textures/Arrow", null) as Texture2D;
        arrowTextureName = "Arrow";
    }

    /// <summary>
    /// Recomputes the label size only for items marked dirty by SetName, then recurses into all
    /// children. With DebugRenderer's text width of 1, a label is 17 wide and 32 tall, and an item
    /// with children adds 12 for the arrow, giving 29.
    /// </summary>
    public void CalculateDimensions()
    {
        if (isDirty)
        {
            labelSize.x = Singleton<DebugRenderer>.Instance.CalculateTextWidth(name);
            labelSize.y = 16.0f;
            labelSize.y += 16.0f;
            labelSize.x += 16.0f;
            if (children.Count > 0)
            {
                labelSize.x += ArrowSize;
            }
        }

        foreach (DebugMenuItem child in children)
        {
            child.CalculateDimensions();
        }
    }

    /// <summary>
    /// Tests this item before its children and stops at the first match, so a press on an item
    /// never reaches items below it in the tree. Rows are laid out at negative y, and the absolute
    /// value flips them into the positive space of the press. For example, a row at y -32 with
    /// height 32 matches presses with y from 32 up to 64.
    /// </summary>
    public bool UpdateInput(Vector2 pressedPosition, SelectionDelegate selectionDelegate)
    {
        if (isVisible == false)
        {
            return false;
        }

        Rect selectableRect = new Rect(rect.x, Mathf.Abs(rect.y), rect.width, rect.height);

        if (selectableRect.Contains(pressedPosition))
        {
            Selected(selectionDelegate);
            return true;
        }

        foreach (DebugMenuItem child in children)
        {
            if (child.UpdateInput(pressedPosition, selectionDelegate))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Places each child column directly to the right of this item and gives every child the width
    /// of the widest child label. Child rows start at y 0 rather than at this item's y and step
    /// down by each child's height, so rows of height 32 sit at 0, -32 and -64.
    /// </summary>
    public void UpdatePosition(float parentX, float parentY, float width)
    {
        rect.x = parentX;
        rect.y = parentY;
        rect.width = width;
        rect.height = labelSize.y;

        float x = rect.x + rect.width;
        float y = 0.0f;
        float maxChildWidth = 0.0f;

        foreach (DebugMenuItem child in children)
        {
            if (child.labelSize.x > maxChildWidth)
            {
                maxChildWidth = child.labelSize.x;
            }
        }

        foreach (DebugMenuItem child in children)
        {
            child.UpdatePosition(x + 0.0f, y, maxChildWidth);
            y -= child.labelSize.y;
        }
    }

    public DebugMenuItem GetChildByIndex(int index)
    {
        return children[index];
    }

    /// <summary>
    /// Because isTopLevel is false, the root is drawn only while its submenu is open, and every
    /// other visible item is always drawn. Children are visited regardless, and each one returns
    /// early if it is hidden.
    /// </summary>
    public void Render(Vector2 localCursorPos)
    {
        if (isVisible == false)
        {
            return;
        }

        bool isTopLevel = false; // Set this to true to always show the top-level menu. Set this to false to show it only when the main menu is openned.

        if (isTopLevel || parent != null || (children.Count > 0 && children[0].IsVisible()))
        {
            DebugRenderer dr = Singleton<DebugRenderer>.Instance;

            Color itemColor = new Color(0.1f, 0.1f, 0.1f, 0.75f);

            // Hover takes priority over the open-submenu shade; any other item uses the darkest
            // fill.
            if (rect.Contains(localCursorPos))
            {
                itemColor = new Color(0.4f, 0.4f, 0.4f, 0.75f);
            }
            else if (children.Count > 0 && children[0].IsVisible())
            {
                itemColor = new Color(0.2f, 0.2f, 0.2f, 0.75f);
            }

            // The fill is inset by 2 units on each side, leaving a frame for the bevel edges drawn
            // next.
            Rect clip = new Rect(rect);
            clip.x += 2.0f;
            clip.y -= 2.0f;
            clip.width -= 4.0f;
            clip.height -= 4.0f;
            dr.Rect2d(clip, itemColor);

            float brightness = 0.9f;
            float invBrightness = 1.1f;

            Color darkItemColor = new Color(itemColor.r * brightness, itemColor.g * brightness, itemColor.b * brightness, itemColor.a);
            Color invItemColor = new Color(itemColor.r * invBrightness, itemColor.g * invBrightness, itemColor.b * invBrightness, itemColor.a);

            // The top and left edges use the brightened colour and the right and bottom edges the
            // darkened one, giving a raised look.
            dr.Rect2d(new Rect(rect.x, rect.y, rect.width - 2.0f, 2.0f), invItemColor);
            dr.Rect2d(new Rect(rect.x, rect.y - 2.0f, 2.0f, rect.height - 4.0f), invItemColor);
            dr.Rect2d(new Rect(rect.x + rect.width - 2.0f, rect.y, 2.0f, rect.height), darkItemColor);
            dr.Rect2d(new Rect(rect.x, rect.y - (rect.height - 2.0f), rect.width - 2.0f, 2.0f), darkItemColor);

            Rect labelPos = new Rect(rect);
            labelPos.x += BorderSize;
            labelPos.y -= BorderSize + 1.0f;;

            Color labelColor = new Color(0.0f, 1.0f, 0.0f, 1.0f);

            dr.Text2d(labelPos, name, labelColor);

            if (children.Count > 0)
            {
                Rect arrowRect = new Rect();
                arrowRect.x = (rect.x + rect.width) - ArrowSize - BorderSize;
                // Offsets the 12-unit arrow by half of the row height plus the arrow size; with a
                // row height of 32, arrowRect.y is rect.y minus 22.
                arrowRect.y = rect.y - ((rect.height + ArrowSize) / 2.0f);
                arrowRect.width = ArrowSize;
                arrowRect.height = ArrowSize;
                dr.Texture2d(arrowRect, arrowTexture, labelColor);
            }
        }

        foreach (DebugMenuItem child in children)
        {
            child.Render(localCursorPos);
        }
    }

    public DebugMenuItem GetParent()
    {
        return parent;
    }

    /// <summary>
    /// Sets the back link that Selected uses to collapse sibling submenus.
    /// </summary>
    public void AddChild(DebugMenuItem item)
    {
        children.Add(item);
        item.parent = this;
    }

    public int GetChildCount()
    {
        return children.Count;
    }

    /// <summary>
    /// Marks the label for resizing on the next CalculateDimensions call.
    /// </summary>
    public void SetName(string name)
    {
        this.name = name;
        isDirty = true;
    }

    public string GetName()
    {
        return name;
    }

    /// <summary>
    /// Changes only the direct children. Deeper items keep their flags but stay unreachable while
    /// their parent is hidden.
    /// </summary>
    public void SetChildrenVisible(bool value)
    {
        foreach (DebugMenuItem child in children)
        {
            child.SetVisible(value);
        }
    }

    public void SetVisible(bool visible)
    {
        isVisible = visible;
    }

    public bool IsVisible()
    {
        return isVisible;
    }

    public void SetCommand(string command)
    {
        this.command = command;
    }

    /// <summary>
    /// Shows the direct children while collapsing their own submenus, so opening a branch never
    /// reveals grandchildren.
    /// </summary>
    public void SetImmediateChildrenVisible()
    {
        foreach (DebugMenuItem child in children)
        {
            child.SetVisible(true);
            child.SetChildrenVisible(false);
        }
    }

    /// <summary>
    /// Clicking the root while its menu is open closes the menu. Otherwise the item opens its own
    /// children and hides the submenus of its siblings, so only one branch per level is open. A
    /// leaf then reports its command, which may be null, to the delegate.
    /// </summary>
    void Selected(SelectionDelegate selectionDelegate)
    {
        if (GetParent() == null && GetChildCount() > 0 && GetChildByIndex(0).IsVisible())
        {
            SetChildrenVisible(false);
            return;
        }

        SetImmediateChildrenVisible();

        DebugMenuItem parent = GetParent();
        if (parent != null)
        {
            int count = parent.GetChildCount();
            for (int i = 0; i < count; i++)
            {
                DebugMenuItem item = parent.GetChildByIndex(i);
                if (this == item)
                {
                    item.SetChildrenVisible(true);
                }
                else
                {
                    item.SetChildrenVisible(false);
                }
            }
        }

        if (GetChildCount() == 0 && selectionDelegate != null)
        {
            selectionDelegate(this, command);
        }
    }
}
