/*
 * Plays a cut scene's item list through a CutSceneUI, one item per Update call. Nothing plays
 * until Initialized is set to true. A WaitForInput item pauses playback until SkipItem is called.
 * Once every item has been shown, each further Update reports completion to the UI.
 */
using UnityEngine;
using System;

public class CutSceneController
{
    private CutScene mCutScene;
    private int mCurrentSequence;
    private bool mInitialized;
    private CutSceneUI mCutSceneUI;
    private bool mWaitingForInput;
    
    public CutSceneController(CutScene scene, CutSceneUI ui)
    {
        mCutScene = scene;
        mCutSceneUI = ui;
        mCurrentSequence = 0;
        mWaitingForInput = false;
    }
    
    public void Start()
    {
    }
    
    public void Update()
    {
        // Example with items [Speech, WaitForInput, Speech]: Update 1 shows the speech, Update 2
        // sets the wait flag, later Updates do nothing until SkipItem, and the next Update shows
        // the second speech.
        if(mInitialized && !mWaitingForInput)
        {
            if(mCurrentSequence < mCutScene.Sequence.Items.Count)
            {
                ShowSequence(mCutScene.Sequence.Items[mCurrentSequence]);
                // The index also advances past a WaitForInput item, so playback resumes at the
                // item after it.
                mCurrentSequence++;
            }
            else
            {
                mCutSceneUI.SequenceComplete();
            }
        }
    }
    
    public void SkipItem()
    {
        // Calling SkipItem while no wait is pending has no effect, so it cannot skip a display
        // item.
        if(mWaitingForInput)
        {
            mWaitingForInput = false;
        }
    }
    
    public bool Initialized
    {
        get { return mInitialized; }
        set { mInitialized = value; }
    }
    
    private void ShowSequence(CutSceneItem item)
    {
        switch(item.CutSceneItemType)
        {
        case CutSceneItem.Type.CharacterEnter:
            ExecuteCharacterEnterSequence(item);
            break;
        case CutSceneItem.Type.Speech:
            ExecuteSpeechSequence(item);
            break;
        case CutSceneItem.Type.WaitForInput:
            ExecuteWaitForInputSequence(item);
            break;
        case CutSceneItem.Type.Narration:
            ExecuteNarrationSequence(item);
            break;
        case CutSceneItem.Type.ClearTextSequence:
            ClearTextSequence();
            break;
        case CutSceneItem.Type.ClearCharSequence:
            ClearCharSequence();
            break;
        case CutSceneItem.Type.ClearAllSequence:
            ClearAllSequence();
            break;
        // Invalid and any other value advance the index without touching the UI.
        default:
            break;
        }
    }
    
    private void ExecuteCharacterEnterSequence(CutSceneItem item)
    {
        mCutSceneUI.ShowCharacter(item);
    }
    
    private void ExecuteSpeechSequence(CutSceneItem item)
    {
        mCutSceneUI.ShowSpeech(item);
    }
    
    private void ExecuteWaitForInputSequence(CutSceneItem item)
    {
        mWaitingForInput = true;
    }
    
    private void ExecuteNarrationSequence(CutSceneItem item)
    {
        mCutSceneUI.ShowNarration(item);
    }
    
    private void ClearAllSequence()
    {
        mCutSceneUI.ClearAllSequenceItems();
    }
    
    private void ClearCharSequence()
    {
        mCutSceneUI.ClearSequenceCharacterItems();
    }
    
    private void ClearTextSequence()
    {
        mCutSceneUI.ClearSequenceTextItems();
    }
}
