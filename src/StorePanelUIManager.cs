/*
 * Loads the store panel prefab from Resources and centers it under Main's center anchor at unit
 * scale. It then pushes the panel onto the UI stack kept by BasicUIManager and marks the UI
 * active.
 */
using UnityEngine;

    public class StorePanelUIManager : BasicUIManager
    {

        private GameObject mStorePanel;

        public void InitializeStorePanel()
        {
            mStorePanel = GameObject.Instantiate(Resources.Load("Core/Prefabs/Store/StorePanel")) as GameObject;

            UIAnchor centerAnchor = Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Center);
            Utils.SetParent(mStorePanel.transform, centerAnchor.transform);
            mStorePanel.transform.localScale = new Vector3(1f, 1f, 1f);
            mStorePanel.transform.localPosition = new Vector3(0f, 0f, 0f);

            mStack.Add(mStorePanel);
            mTopOfStack++;
            mIsUIActive = true;
        }
       
    }
