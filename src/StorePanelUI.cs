/*
 * Builds and runs the store's bank screen. On Start it wires every listed button to one click
 * handler, moves each UI group to the matching screen anchor from Main, and fills a grid with one
 * cloned entry per currency item. OnEnable and OnDisable bracket the time the screen is shown by
 * turning the top bar's bank button off and back on. The back button tears the store down through
 * the world map UI manager and fires a one-shot close callback. PlayerItem is a plain pair of a
 * name and a scene object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


    public class PlayerItem
    {
        public string ItemName;
        public GameObject ItemObject;

    }

    public class StorePanelUI : MonoBehaviour
    {
        public delegate void OnCloseDelegate();

        public List<UIImageButton> mAllButtons;

        public GameObject mTopAnchorObjects;
        public GameObject mBottomAnchorObjects;
        public GameObject mTopLeftObjects;
        public GameObject mBottomLeftObjects;
        public GameObject mTopRightObjects;
        public GameObject mBottomRightObjects;
        public GameObject mRightPanelObjects;

        public GameObject mCenterPanelObjects;

        public GameObject mStartPoint;
        public GameObject mItemPrefab;

        private UIState mCurrentState;
        private UIImageButton mPreviousButton;
        private ItemButtonUI mPreviousItemScript;
        public UITexture mItemTexture;

        public List<UISysFontLabel> mMoreGamesBadgeText;
        public List<GameObject> mMoreGameBadge;

        private OnCloseDelegate mOnCloseDelegate;

        private static Dictionary<string, int> gs;

        void Start()
        {
            AnalyticsEvents.EnteredStore();
            
            // Finds the scene object named Alert and deactivates it, so an object with that name
            // must exist when the store starts.
            GameObject go = GameObject.Find("Alert");
            go.SetActive(false);
            for (int i = 0; i < mAllButtons.Count; i++)
            {
                // Each button's own object name is handed back as userData, and ProcessButton
                // switches on it, so renaming a button object changes which case it reaches.
                mAllButtons[i].SetOnReleased(ProcessButton, mAllButtons[i].gameObject.name);

                if (mAllButtons[i].gameObject.name == "MoreGames")
                {
                    // When the marketplace plugin reports this capability as unsupported, the
                    // MoreGames button is hidden. A second object, found by name, is moved 0.35
                    // world units left on x, keeping its y and z.
                    if (!Zenmetor.Plugins.AInAppPurchase.Marketplace.IsSupported(Zenmetor.Plugins.AInAppPurchase.StoreCapability.Sponsorpay))
                    {
                        mAllButtons[i].gameObject.SetActive(false);

                        GameObject go1 = GameObject.Find("Tapjoy");
                        go1.transform.position = new Vector3(go1.transform.position.x - 0.35f, go1.transform.position.y, go1.transform.position.z);
                    }
                }
            }


            // Each group is moved to the world position of the matching anchor held by Main. Only
            // position is copied, not parenting or scale.
            UIAnchor topAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Top);
            mTopAnchorObjects.transform.position = topAnchor.gameObject.transform.position;

            UIAnchor bottomAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom);
            mBottomAnchorObjects.transform.position = bottomAnchor.gameObject.transform.position;

            UIAnchor centerAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
            mCenterPanelObjects.transform.position = centerAnchor.gameObject.transform.position;

            UIAnchor topLerftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopLeft);
            mTopLeftObjects.transform.position = topLerftAnchor.gameObject.transform.position;

            UIAnchor bottomLeftAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomLeft);
            mBottomLeftObjects.transform.position = bottomLeftAnchor.gameObject.transform.position;

            UIAnchor topRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.TopRight);
            mTopRightObjects.transform.position = topRightAnchor.gameObject.transform.position;

            UIAnchor bottomRightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.BottomRight);
            mBottomRightObjects.transform.position = bottomRightAnchor.gameObject.transform.position;

            UIAnchor rightAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Right);
            mRightPanelObjects.transform.position = rightAnchor.gameObject.transform.position;


            //INITIALIZE BANK
            InitializeBank();
        }

        /// <summary>
        /// A positive count shows every badge and writes the number into each label, so 3 becomes
        /// "3". Zero or a negative count hides the badges and empties their text. ForceUpdate is
        /// cleared on every label either way.
        /// </summary>
        public void SetNewGamesText(int count)
        {
            if (count > 0)
            {
                for(int i = 0;i < mMoreGameBadge.Count;i++)
                {
                    mMoreGameBadge[i].SetActive(true);
                }
                for(int i = 0;i < mMoreGamesBadgeText.Count;i++)
                {
                    mMoreGamesBadgeText[i].Text = "" + count;
                    mMoreGamesBadgeText[i].ForceUpdate = false;
                }
                
            }
            else
            {
                for(int i = 0;i < mMoreGameBadge.Count;i++)
                {
                    mMoreGameBadge[i].SetActive(false);
                }
                for(int i = 0;i < mMoreGamesBadgeText.Count;i++)
                {
                    mMoreGamesBadgeText[i].Text = "";
                    mMoreGamesBadgeText[i].ForceUpdate = false;
                }
            }
        }
        
        /// <summary>
        /// Unity calls OnEnable before Start and again on each re-enable, so the top bar setup,
        /// music and profile fields are reapplied every time the store is shown. The bank button
        /// stays disabled until OnDisable turns it back on.
        /// </summary>
        void OnEnable()
        {
            InitUITopBar();
            Singleton<SoundManager>.Instance.PlayStoreBGM(0.25f, true);

            Main.Instance.playerProfile.ParentScreenName = "main";
            Main.Instance.playerProfile.ReasonForStorePop = "store";
            Main.Instance.UITopBar.EnableBankButton(false);
        }

        void OnDisable()
        {
            // Shows the bank_close placement and restores the bank button that OnEnable disabled.
            PluginUtils.ShowPlacement("bank_close");	
            Main.Instance.UITopBar.EnableBankButton(true);
        }

        void Update()
        {
            
        }

        public UIState State
        {
            get
            {
                return mCurrentState;
            }
            set
            {
                mCurrentState = value;
            }
        }

        void InitUITopBar()
        {
            Main.Instance.UITopBar.Visible = true;
            // Points the top bar's back button at ProcessBackButton.
            Main.Instance.UITopBar.SetBackButtonDelegate(new MainUITopBar.ProcessTaskbarButtonDelegate(ProcessBackButton));
            Main.Instance.UITopBar.SetStatusForBackButton(true);
        }

        /// <summary>
        /// Acts only in world map mode, where it turns TOS visibility off and asks the world map UI
        /// manager to open the store in BANK state; in other modes it does nothing.
        /// </summary>
        void ProcessBankButton(UIImageButton button, string userData)
        {
            GameMode gamemode = Main.Instance.CurrentGameMode;
            if (gamemode.Mode == GameMode.eMode.WorldMap)
            {
                FrontEndWorldMap fend = gamemode as FrontEndWorldMap;
                fend.WorldMapUIManager.SetVisibilityOfTOS(false);
                fend.WorldMapUIManager.InitializeStorePanel(UIState.BANK);
            }
        }

        /// <summary>
        /// World map cleanup runs only in that mode, but the close delegate fires in any mode. The
        /// delegate is cleared after the call, so it runs at most once for each SetCloseDelegate.
        /// </summary>
        void ProcessBackButton(UIImageButton button, string userData)
        {
            GameMode gamemode = Main.Instance.CurrentGameMode;
            if (gamemode.Mode == GameMode.eMode.WorldMap)
            {
                FrontEndWorldMap fend = gamemode as FrontEndWorldMap;
                fend.WorldMapUIManager.DestroyTOS();
                fend.WorldMapUIManager.IsStoreActive = false;
            }
            if (mOnCloseDelegate != null)
            {
                mOnCloseDelegate();
                mOnCloseDelegate = null;
            }
        }

        /// <summary>
        /// Rebuilds the grid from scratch. Old entries are removed first so repeated calls do not
        /// stack duplicates. Then one clone of mItemPrefab is made for each Currency item not
        /// flagged IgnoreInStore, in DataList order.
        /// </summary>
        void InitializeBank()
        {
            DestroyAllChildren();

            UIGrid grid = mStartPoint.GetComponentInChildren<UIGrid>();

            ItemData hardCurrencyItem = Singleton<HdItemDataManager>.Instance.GetDataById("HardCurrencyPack1");
            ItemData softCurrencyItem = Singleton<HdItemDataManager>.Instance.GetDataById("SoftCurrencyPack1");

            for (int i = 0; i < Singleton<HdItemDataManager>.Instance.DataList.Count; i++)
            {
                ItemData data = Singleton<HdItemDataManager>.Instance.DataList[i];
                if ((ItemData.GetItemType(data) == ItemData.ItemType.Currency)  && !data.IgnoreInStore)
                {
                    GameObject clone = Instantiate(mItemPrefab) as GameObject;
                    clone.SetActive(true);

                    if (data != null)
                    {

                        ItemButtonUI itemUIScript = clone.GetComponentInChildren<ItemButtonUI>();

                        if (itemUIScript != null)
                        {
                            itemUIScript.Data = data;
                            itemUIScript.IsBank = true;

                            // Entries are tied to a root pack by a case-insensitive substring
                            // match on ObjectID. For example, HardCurrencyPack3 lowercases to
                            // hardcurrencypack3 and gets HardCurrencyPack1 as its root. An ID
                            // matching neither gets no RootItemData here.
                            if (data.ObjectID.ToLower().Contains("hardcurrency"))
                            {
                                itemUIScript.RootItemData = hardCurrencyItem;
                            }

                            if (data.ObjectID.ToLower().Contains("softcurrency"))
                            {
                                itemUIScript.RootItemData = softCurrencyItem;
                            }
                        }

                    }

                    // Clones go under mStartPoint at z -1 with the prefab's scale; x and y are
                    // left at 0 for the grid to set.
                    clone.transform.parent = mStartPoint.transform;
                    clone.transform.localScale = mItemPrefab.transform.localScale;
                    clone.transform.localPosition = new Vector3(0, 0, -1);
                }
            }

            // The free_gold_button setting picks which of the two bottom button sets is visible,
            // and the other is hidden, so exactly one shows.
            SettingsBool _freeGoldStatus = Main.Instance.Settings.GetBool("free_gold_button");
            bool _status = _freeGoldStatus.Value;

            GameObject withoutGold = HdGameObjectUtils.FindChildRecursively(mBottomAnchorObjects, "WithoutGoldButtons");
            GameObject withGold = HdGameObjectUtils.FindChildRecursively(mBottomAnchorObjects, "WithGoldButtons");

            if (_status)
            {
                withGold.SetActive(true);
                withoutGold.SetActive(false);
            }
            else
            {
                withGold.SetActive(false);
                withoutGold.SetActive(true);
            }

            // Layout runs only after all clones are parented, so it includes every entry.
            grid.Reposition();
            grid.ResetGrid();

            // The screen is marked BANK, then the bank_launch placement and the add-currency
            // analytics event are sent on every rebuild, including the first one from Start.
            mCurrentState = UIState.BANK;

            PluginUtils.ShowPlacement("bank_launch");
            AnalyticsEvents.AddCurrencyClicked();
        }

        public void SetCloseDelegate(OnCloseDelegate del)
        {
            mOnCloseDelegate = del;
        }

        /// <summary>
        /// Gathers the children and grandchildren of mStartPoint before destroying anything, so the
        /// hierarchy is not changed while it is being enumerated. Each object is detached before
        /// Destroy because Unity defers destruction to the end of the frame. Without detaching, old
        /// entries would still sit under mStartPoint when InitializeBank adds new clones and lays
        /// out the grid.
        /// </summary>
        public void DestroyAllChildren()
        {
            List<GameObject> currentChildren = new List<GameObject>();
            foreach (Transform t1 in mStartPoint.transform)
            {
                currentChildren.Add(t1.gameObject);

                foreach (Transform t2 in t1.gameObject.transform)
                {
                    currentChildren.Add(t2.gameObject);
                }
            }

            for (int i = currentChildren.Count - 1; i >= 0; i--)
            {
                currentChildren[i].transform.parent = null;
                UnityEngine.Object.Destroy(currentChildren[i]);
            }

            currentChildren.Clear();
        }

        /// <summary>
        /// Every press plays the click sound and moves the selection highlight from the previous
        /// button to this one, even for names with no case below.
        /// </summary>
        void ProcessButton(UIImageButton button, string userData)
        {
            Main.Instance.PreLoadedSounds.GameplaySounds.OnButtonClick();

            if (mPreviousButton != null)
            {
                mPreviousButton.Selected = false;
            }

            button.Selected = true;
            mPreviousButton = button;

            switch (userData)
            {
                // FreeGold opens the free gold panel through the UI manager of the current mode,
                // world map or fight scene, then launches the free credits offer. In any other
                // mode only the selection changes.
                case "FreeGold":
                    if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.WorldMap)
                    {
                        FrontEndWorldMap fend = Main.Instance.CurrentGameMode as FrontEndWorldMap;
                        fend.WorldMapUIManager.InitializeFreeGoldPanel();
                        Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits();
                    }
                    else if (Main.Instance.CurrentGameMode.Mode == GameMode.eMode.FightScene)
                    {
                        Main.Instance.GamePlayUIManager.InitializeFreeGoldPanel();
                        Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits();
                    }
                    break;
                case "MoreGames":
                    Zenmetor.Plugins.AInAppPurchase.Marketplace.LaunchGetMoreGames();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Linear search by object name; the first match wins, and null means no button has that
        /// name.
        /// </summary>
        private UIImageButton GetButton(string name)
        {
            for (int i = 0; i < mAllButtons.Count; i++)
            {
                if (name == mAllButtons[i].gameObject.name)
                {
                    return mAllButtons[i];
                }
            }

            return null;
        }
    }
