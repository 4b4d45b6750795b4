using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimQueueControls
{
    public bool QueueMode { get; set; }
    public bool QueuePlaying { get; private set; }

    private UIGrid mAnimQueueGrid = null;
    private int mNextAnimIndexInQueue = 0;
    private bool mAnimLooping = false;

    private List<UILabel> mAnimQueue = new List<UILabel>();
    private UILabel mAnimQueueEntryPrefab = null;

    private UIImageButton mAnimLoop = null;
    private UIImageButton mAnimQueuePlay = null;
    private UIImageButton mAnimQueueDelete = null;
    private UIImageButton mAnimQueueToggle = null;

    public GameObject Init()
    {   // besides loading the prefab, sets up all the UI elements and their callbacks
        mAnimQueueEntryPrefab = HdResources.LoadAndGetComponent<UILabel>("Core/Prefabs/ModelViewer/AnimQueueEntry");

        GameObject animControls = HdResources.Instantiate<GameObject>("Core/Prefabs/ModelViewer/AnimControls");
        mAnimLoop = animControls.transform.Find("LoopToggle").GetComponent<UIImageButton>();
        mAnimQueuePlay = animControls.transform.Find("Play").GetComponent<UIImageButton>();
        mAnimQueueDelete = animControls.transform.Find("Delete").GetComponent<UIImageButton>();
        mAnimQueueToggle = animControls.transform.Find("QueueToggle").GetComponent<UIImageButton>();

        CreateAnimQueue();

        mAnimQueuePlay.SetOnPressed(OnAnimQueuePlay);
        mAnimQueuePlay.isEnabled = false;
        mAnimQueueDelete.SetOnPressed(OnAnimQueueDelete);
        mAnimQueueDelete.isEnabled = false;

        mAnimLoop.SetOnPressed(OnAnimLoopToggle);
        mAnimQueueToggle.SetOnPressed(OnAnimQueueToggle);

        return animControls;
    }

    public void Destroy()
    {
        Utils.DestroyGameObject(mAnimLoop.transform.parent.gameObject);
        Utils.DestroyGameObject(mAnimQueueGrid.gameObject);
    }

    // moves to the next animation clip in the queue. 
    // if the animation queue is empty, the game object does nothing, and an empty string is returned. Otherwise,
    // it'll display the next one in the queue, highlight the next one in the UI, and return the next anim name
    public string MoveToNextAnim()
    {
        if (mNextAnimIndexInQueue > 0)
        {
            GetAnimQueueEntryAt(mNextAnimIndexInQueue - 1).color = Color.white;
        }

        UILabel nextAnim = NextAnimInQueue();
        if (nextAnim != null)
        {
            nextAnim.color = Color.green;
            return nextAnim.text;
        }
        else
        {
            QueuePlaying = false;
        }

        return string.Empty;
    }

    public void AddToQueue(string animName)
    {
        if (mAnimQueue.Find(x => x.text == animName) == null)
        {
            UILabel entry = (UnityEngine.Object.Instantiate(mAnimQueueEntryPrefab.gameObject) as GameObject).GetComponent<UILabel>();
            entry.text = animName;
            mAnimQueue.Add(entry);

            Utils.SetParent(entry.transform, mAnimQueueGrid.transform);
            mAnimQueueGrid.Reposition();
        }
    }

    private UILabel NextAnimInQueue()
    {   // this is a dumb difficult way to traverse the hierarchy, because GetChild(index) refuses to work for more than one level deep,
        // and I don't want to mess with hierarchy positions, so this gets the next child, then the first child of that child
        if (mNextAnimIndexInQueue < mAnimQueueGrid.transform.childCount)
        {
            return GetAnimQueueEntryAt(mNextAnimIndexInQueue++);
        }
        else
        {
            if (mAnimLooping && mAnimQueueGrid.transform.childCount > 0)
            {
                mNextAnimIndexInQueue = 0;
                return GetAnimQueueEntryAt(mNextAnimIndexInQueue++);
            }
        }

        return null;
    }

    private UILabel GetAnimQueueEntryAt(int index)
    {   
        return mAnimQueueGrid.transform.GetChild(index).GetComponentInChildren<UILabel>();
    }

    private void OnAnimLoopToggle(UIImageButton button, string data)
    {
        mAnimLooping = !mAnimLooping;
    }

    public void OnAnimQueueToggle(UIImageButton button, string data)
    {
        QueueMode = !QueueMode;
        OnAnimQueueDelete(null, string.Empty);
        mAnimQueuePlay.isEnabled = QueueMode;
        mAnimQueueDelete.isEnabled = QueueMode;
    }

    private void OnAnimQueuePlay(UIImageButton button, string data)
    {
        QueuePlaying = true;
        if (mNextAnimIndexInQueue > 0)
        {
            GetAnimQueueEntryAt(mNextAnimIndexInQueue - 1).color = Color.white;
        }
        mNextAnimIndexInQueue = 0;
    }

    public void OnAnimQueueDelete(UIImageButton button, string data)
    {
        QueuePlaying = false;
        Utils.DestroyGameObject(mAnimQueueGrid.gameObject);
        CreateAnimQueue();
        mNextAnimIndexInQueue = 0;
    }

    private void CreateAnimQueue()
    {
        mAnimQueueGrid = HdResources.InstantiateAndGetComponent<UIGrid>("Core/Prefabs/ModelViewer/AnimQueueGrid");
        Utils.SetParent(mAnimQueueGrid.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);
    }
}
