/*
 * Places the button groups at screen anchors, fills a grid with one prefab copy per item id of the
 * sales pack picked by IAPId, and labels the Buy button with the store price. Start routes every
 * button to ProcessButton by its GameObject name and subscribes to the pack-bought event, which
 * OnDestroy removes. Buy starts the purchase and shows a waiting popup; the purchase callback or
 * the back button then tears down the UI stacks. IAPId is read in Start by ShowItems and SetCost,
 * so it needs to be set before then.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Sales pack panel UI.
/// </summary>
public class SalesPackPanelUI : MonoBehaviour
{
    public delegate void OnCloseDelegate(); 

    /// <summary>
    /// The m all buttons.
    /// </summary>
    public List<UIImageButton> mAllButtons;
    public GameObject mBottomLeftObjects;
    public GameObject mBottomRightObjects;
    public GameObject mCenterPanelObjects;
    public GameObject mStartPoint;
    public GameObject mItemPrefab;

    /// <summary>
    /// delegate to invoke while clicking close buttn.
    /// </summary>
    private OnCloseDelegate mOnCloseDelegate;
    /// <summary>
    /// In-app product id of the pack shown; it selects the pack data in ShowItems and the store
    /// price in SetCost.
    /// </summary>
    private string          mIAPId;

    #region Unity Methods

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        foreach (var button in mAllButtons)
        {
            // The button's GameObject name is passed as user data, so ProcessButton and SetCost
            // match buttons by name, for example an object named "Buy".
            button.SetOnReleased(this.ProcessButton, button.gameObject.name);
        }

        //Bottom Left Pos
        UIAnchor l = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
        // Positions are copied from the anchors once, in Start, and are not refreshed afterwards.
        mBottomLeftObjects.transform.position = l.gameObject.transform.position;
        //BottomRight Pos
        UIAnchor r = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
        mBottomRightObjects.transform.position = r.gameObject.transform.position;

        //Set center pos
        UIAnchor c = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
        mCenterPanelObjects.transform.position = c.gameObject.transform.position;

        // Paired with the removal in OnDestroy so the sales pack manager keeps no handler for a
        // destroyed panel.
        HdSalesPackManager.Instance.onPackBought += this.OnPackPurchased;
        ShowItems();
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        // OnEnable runs on every activation, so the top bar and store music are reset each time
        // the panel is shown, not only the first time.
        this.InitUITopBar();
        SoundManager.Instance.PlayStoreBGM(0.25f, true);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    private void OnDestroy()
    {
        HdSalesPackManager.Instance.onPackBought -= this.OnPackPurchased;
    }

    #endregion

    /// <summary>
    /// Inits the user interface top bar.
    /// </summary>
    private void InitUITopBar()
    {
        Main.Instance.UITopBar.Visible = true;
        Main.Instance.UITopBar.SetBackButtonDelegate(this.ProcessBackButton);

        // Init the title.
        Main.Instance.UITopBar.Title    = LocaleManager.GetString("categoryBundle");
        Main.Instance.UITopBar.SubTitle = string.Empty;
    }

    /// <summary>
    /// Processes the back button.
    /// </summary>
    /// <param name="button">Button.</param>
    /// <param name="userData">User data.</param>
    private void ProcessBackButton(UIImageButton button, string userData)
    {
        // Clears the grid entries, removes the world-map top of stack only when the current game
        // mode is the world map, then empties the gameplay UI stack.
        DestroyAllChildren();
        FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (map != null)
        {
            map.WorldMapUIManager.DestroyTOS();
        }

        Main.Instance.GamePlayUIManager.DestroyStack();
    }

    /// <summary>
    /// Shows all items.
    /// </summary>
    private void ShowItems()
    {
        // Old entries are removed first so calling ShowItems again does not duplicate them.
        DestroyAllChildren();
        UIGrid grid    = this.mStartPoint.GetComponentInChildren<UIGrid>();
        SalesPackData  salesPackData   = HdSalesPackManager.Instance.GetDataAccordingToIAPID(this.mIAPId);
        if (salesPackData != null)
        {
            for (int i = 0; i < salesPackData.ItemsId.Count; i++)
            {
                // An id with no item data still gets a prefab copy; only its PackButtonUI is left
                // without data.
                ItemData data = HdItemDataManager.Instance.GetDataById(salesPackData.ItemsId[i]);

                GameObject newUIObj = Instantiate(this.mItemPrefab) as GameObject;
                newUIObj.SetActive(true);
                if (data != null)
                {
                    PackButtonUI button =newUIObj.GetComponentInChildren<PackButtonUI>();
                    if (button != null)
                    {
                        button.SetItemData(data);
                    }
                }

                // After parenting, scale and local position are reset so each copy keeps the
                // prefab's scale and sits slightly in front (z = -1) until the grid lays it out.
                newUIObj.transform.parent        = this.mStartPoint.transform;
                newUIObj.transform.localScale    = this.mItemPrefab.transform.localScale;
                newUIObj.transform.localPosition = new Vector3(0, 0, -1.0f);
            }
        }

        // Repositioning runs once after all copies are added, so the grid arranges the whole set.
        grid.Reposition();
        grid.ResetGrid();
        this.SetCost();
    }

    /// <summary>
    /// Destroys all the children of the grid.
    /// </summary>
    public void DestroyAllChildren()
    {
        // Children and grandchildren are collected first so the hierarchy is not changed while it
        // is being enumerated.
        List<GameObject> newPanels = new List<GameObject>();
        foreach (Transform t in this.mStartPoint.transform)
        {
            newPanels.Add(t.gameObject);
            foreach (Transform t1 in t.gameObject.transform)
            {
                newPanels.Add(t1.gameObject);
            }
        }

        // Reverse order detaches grandchildren before their parents; detaching removes them from
        // the grid at once, while Destroy only completes at the end of the frame.
        for (int i = newPanels.Count - 1; i >= 0; i--)
        {
            newPanels[i].transform.parent = null;
            Destroy(newPanels[i]);
        }

        newPanels.Clear();
    }

    /// <summary>
    /// Processes the button.
    /// </summary>
    /// <param name="button">Button.</param>
    /// <param name="userData">User data.</param>
    private void ProcessButton(UIImageButton button, string userData)
    {
        switch (userData)
        {
            case "Buy":
                {
                    // The purchase is requested before the popup is built; the popup has no
                    // buttons and stays until OnPackPurchased destroys the popup stack.
                    HdSalesPackManager.Instance.BuyPack(this.mIAPId);
                    var pop = Main.Instance.PopUpUIManager.InitializePopUpZeroButton();
                    pop.SetTitle(LocaleManager.GetString("buy_confirmation"));
                    string text = LocaleManager.GetString("wait_for_iap");
                    pop.SetUserText(text);
                }
                break;
        }
    }

    /// <summary>
    /// Raises the pack purchased event.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    /// <param name="result">Result.</param>
    private void OnPackPurchased(string productId, PluginIap.Result result)
    {
        // Runs for every reported product id and result, success or failure, closing the world-map
        // top item, the gameplay stack and the popup stack with the waiting popup.
        FrontEndWorldMap map = Main.Instance.CurrentGameMode as FrontEndWorldMap;
        if (map != null)
        {
            map.WorldMapUIManager.DestroyTOS();
        }

        Main.Instance.GamePlayUIManager.DestroyStack();
        Main.Instance.PopUpUIManager.DestroyStack();
    }

    /// <summary>
    /// Sets the cost of button.
    /// </summary>
    private void SetCost()
    {
        // Only the first button named "Buy" is handled; the loop stops there whether or not its
        // label was found.
        for (int i = 0; i < mAllButtons.Count; i++)
        {
            if (mAllButtons[i].gameObject.name == "Buy")
            {
                GameObject obj = HdGameObjectUtils.FindChild(mAllButtons[i].gameObject, "Lable");
                if (obj != null)
                {
                    UISysFontLabel label = obj.GetComponent<UISysFontLabel>();
                    if (label != null)
                    {
                        IapItem item = PluginManager.Instance.Iap.GetItem(this.mIAPId);
                        if (item != null)
                        {
                            // Price and localized buy text go on two lines, e.g. "$0.99" above the
                            // buy word; with no store item for the id the label keeps its old
                            // text.
                            label.Text = item.Price + "\n" + LocaleManager.GetString("buttonBuy");
                        }
                    }
                }

                break;
            }
        }
    }

    public string IAPId
    {
        get
        {
            return this.mIAPId;
        }

        set
        {
            this.mIAPId = value;
        }
    }
}
