using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Scene loader.
/// </summary>
public class SceneLoader
{
    /// <summary>
    /// The m async operation.
    /// </summary>
    private AsyncOperation mAsyncOperation;

    /// <summary>
    /// The m state.
    /// </summary>
    private eState mState;

    /// <summary>
    /// The m scene queue.
    /// </summary>
    private List<string> mSceneQueue;
    private string mCurrentScene;
    private string mMainScene;

    /// <summary>
    /// The m first scene.
    /// </summary>
    private bool mFirstScene = false;

    /// <summary>
    /// The m bundle handle.
    /// </summary>
    private BundleHandle mBundleHandle;

    /// <summary>
    /// Initializes a new instance of the <see cref="SceneLoader"/> class.
    /// </summary>
    public SceneLoader()
    {
        mState = eState.Idle;
        mSceneQueue = new List<string>();
    }

    /// <summary>
    /// Finalizes an instance of the <see cref="SceneLoader"/> class.
    /// </summary>
    ~SceneLoader()
    {
    }

    /// <summary>
    /// Starts the adding.
    /// </summary>
    /// <param name="sceneName">Scene name.</param>
    public void StartAdding(string sceneName)
    {
        mSceneQueue.Add(sceneName);
        mState = eState.StartLoading;
    }

    /// <summary>
    /// Determines whether is bundle present for scene the specified sceneName.
    /// </summary>
    /// <returns><c>true</c> if is bundle present for scene the specified sceneName; otherwise, <c>false</c>.</returns>
    /// <param name="sceneName">Scene name.</param>
    public bool IsBundlePresentForScene(string sceneName)
    {
        if (BundleManager.Instance.LoadAssetsFromBundles == false)
        {
            return true;
        }
        
        string bundleName = BundleManager.Instance.GetOwningBundle(sceneName.ToLower() + ".unity");
        
        if (string.IsNullOrEmpty(bundleName) == false)
        {
            string bundleFileName = string.Format("{0}{1}", BundleManager.Instance.GetBundlePath(bundleName), HdBundleConfigData.BundleFileExtension);
            string bundlePath     = string.Format("{0}/{1}", HdBundleConfigData.ServerBundleFolder, bundleFileName);
            return CacheManager.Instance.IsFilePresentInLocalManifest(bundlePath);
        }

        return false;
    }
    
    /// <summary>
    /// Starts the loading from bundles.
    /// </summary>
    /// <param name="bundleScene">Bundle scene.</param>
    /// <param name="sceneNames">Scene names.</param>
    public void StartLoadingFromBundles(string bundleScene, List<string> sceneNames)
    {
        mFirstScene = true;

        foreach (String sceneName in sceneNames)
        {
            mSceneQueue.Add(sceneName);
        }

        this.ReleaseBundle();

        mBundleHandle = new BundleHandle(bundleScene);

        BundleManager.Instance.LoadSceneBundleAsync(
            bundleScene, 
            OnSceneBundleLoaded, 
            mBundleHandle, 
            BundleJob.AssetType.Scene);

        mState = eState.WaitingForBunles;
    }

    /// <summary>
    /// Starts the loading.
    /// </summary>
    /// <param name="sceneNames">Scene names.</param>
    public void StartLoading(List<string> sceneNames)
    {
        mSceneQueue.Clear();
        foreach (string sceneName in sceneNames)
        {
            mSceneQueue.Add(sceneName);
        }

        mFirstScene = true;
        mState = eState.StartLoading;
    }

    /// <summary>
    /// Sets the idle.
    /// </summary>
    public void SetIdle()
    {
        mState = eState.Idle;
    }

    /// <summary>
    /// Sets the finished.
    /// </summary>
    public void SetFinished()
    {
        mState = eState.Finished;
    }

    /// <summary>
    /// Update the specified deltaTime.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public void Update(float deltaTime)
    {
        switch (mState)
        {
            case eState.Idle:
                break;

            case eState.WaitingForBunles:
                break;

            case eState.StartLoading:
                // Finished all scenes to load.
                if (mSceneQueue.Count == 0)
                {
                    OnLoadFinish();
                }
                // There are still scenes to load.
                else
                {
                    // Load next scene.
                    mCurrentScene = mSceneQueue[0];
                    mSceneQueue.RemoveAt(0);

                    // The scene to use.
                    string sceneToUse = mCurrentScene;
                    SceneData sceneData = HdSceneDataManager.Instance.GetDataById(mCurrentScene);
                    if (sceneData != null)
                    {
                        sceneToUse = sceneData.Scene;
                    }
                        
                    // Load the scene.
                    if (mFirstScene == true)
                    {
                        this.AddMessage(string.Format("Loading scene {0}({1})...\n", mCurrentScene, sceneToUse));
                        Application.LoadLevel("emptyScene");

                        mAsyncOperation = Application.LoadLevelAsync(sceneToUse);
                        mFirstScene = false;
                        mMainScene = mCurrentScene;
                    }
                    else
                    {
                        this.AddMessage(string.Format("Adding scene {0}({1})...\n", mCurrentScene, sceneToUse));
                        mAsyncOperation = Application.LoadLevelAdditiveAsync(sceneToUse);
                    }

                    // Check the return.
                    if (mAsyncOperation == null)
                    {
                        OnLoadFinish();
                    }
                    else
                    {
                        mState = eState.Loading;
                    }

                    break;
                }

                break;

            case eState.Loading:
                SceneData data = HdSceneDataManager.Instance.GetDataById(mCurrentScene);
                if (data == null)
                {
                    Debug.Log(string.Format(
                        "AsyncOperation.progress {0}: {1,3:F}.\n",
                        mCurrentScene, 
                        mAsyncOperation.progress)
                    );
                }
                else
                {
                    Debug.Log(string.Format(
                        "AsyncOperation.progress {0} ({1}): {2,3:F}.\n",
                        mCurrentScene,
                        data.Scene,
                        mAsyncOperation.progress)
                    );
                }

                // Have finish loading this level.
                if (mAsyncOperation.isDone)
                {
                    mState = eState.StartLoading;

                    // Show a message for debugging.
                    if (data == null)
                    {
                        this.AddMessage(string.Format("Loaded scene {0}.\n", mCurrentScene));
                    }
                    else
                    {
                        this.AddMessage(string.Format("Loaded scene {0} ({1}).\n", mCurrentScene, data.Scene));
                    }

                    // Check the total game objects.
                    HdDebug.Log("DDD: eState.Loading -> FindObjectsOfType");
                    GameObject[] objects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject)) as GameObject[];
                    this.AddMessage(string.Format("Scene: {0} Total Game objects after load = {1}.", mCurrentScene, objects.Length));
                }
                break;

            case eState.Finished:
                break;
        }
    }

    /// <summary>
    /// Render3d this instance.
    /// Render for any 3D elements, such as cameras,.
    /// </summary>
    public void Render3d()
    {
    }

    /// <summary>
    /// Render2d this instance.
    /// Render for any 2D elements, such as NGUI.
    /// </summary>
    public void Render2d()
    {
    }

    /// <summary>
    /// Determines whether this instance is finished.
    /// </summary>
    /// <returns><c>true</c> if this instance is finished; otherwise, <c>false</c>.</returns>
    public bool IsFinished()
    {
        return (mState == eState.Finished);
    }

    /// <summary>
    /// Determines whether this instance is processing.
    /// </summary>
    /// <returns><c>true</c> if this instance is processing; otherwise, <c>false</c>.</returns>
    public bool IsProcessing()
    {
        return (mState != eState.Finished && mState != eState.Idle);
    }

    /// <summary>
    /// Gets the scene.
    /// </summary>
    /// <value>The scene.</value>
    public string Scene
    {
        get
        {
            return mMainScene;
        }
    }

    /// <summary>
    /// Gets the state of the load.
    /// </summary>
    /// <returns>The load state.</returns>
    public eState GetLoadState()
    {
        return mState;
    }

    /// <summary>
    /// Gets the progress.
    /// </summary>
    /// <returns>The progress.</returns>
    public float GetProgress()
    {
        if (mAsyncOperation != null)
        {
            return mAsyncOperation.progress;
        }
        
        return 0.0f;
    }

    /// <summary>
    /// Raises the scene bundle loaded event.
    /// </summary>
    /// <param name="bundleName">Bundle name.</param>
    private void OnSceneBundleLoaded(string bundleName)
    {
        this.AddMessage("Loaded scene bundle " + bundleName);

        mState = eState.StartLoading;
    }

    /// <summary>
    /// Adds the message.
    /// </summary>
    /// <param name="message">Message.</param>
    private void AddMessage(string message)
    {
    }

    /// <summary>
    /// Raises the load finish event.
    /// </summary>
    private void OnLoadFinish()
    {
        this.AddMessage("State : Finished ");

        mState = eState.Finished;

        this.ReleaseBundle();
    }

    /// <summary>
    /// Releases the bundle.
    /// </summary>
    private void ReleaseBundle()
    {
        if (this.mBundleHandle == null)
        {
            return;
        }

        this.mBundleHandle.Release();
        this.mBundleHandle = null;
    }

    public enum eState
    {
        Idle,
        WaitingForBunles,
        StartLoading,
        Loading,
        Finished,
    }
}
