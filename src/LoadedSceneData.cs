/*
 * Wraps a loaded level whose root object is named after the scene plus "_Root" and is kept alive
 * across scene loads. The constructor collects combat positions and the front-end camera, and
 * snapshots the global lightmap, fog and ambient settings. It also applies shaders, preloads the
 * HUD and hooks the scene's post-process configuration to the main camera. ResetLightMaps and
 * ResetFog later restore the snapshot into the global settings. On low-generation devices bloom,
 * depth of field and particle objects are turned off. Destroy disables post-processing, detaches
 * the main camera, removes the root and clears ResourceManager.
 */
using System;
using UnityEngine;

// Loaded scene instance, setup at levels.
public class LoadedSceneData
{
    public string SceneName { get { return mSceneName; } }
    string mSceneName;
    GameObject mRootObject;
    CombatPositionData[] mCombatPositions;
    LightmapData[] mLightMapArray = null;
    GameObject mFrontEndCameraObj;
    public GameObject FrontEndCameraObj { get { return mFrontEndCameraObj; } }
    PostProcessConfiguration mPostProcessConfig;
    public PostProcessConfiguration PostProcessConfig { get { return mPostProcessConfig; } }
    
    // Fog Data.
    bool mFogEnable;
    Color mFogColor;
    FogMode mFogMode;
    float mFogDensity;
    float mFogStart;
    float mFogEnd;
    Color mAmbientColor;

    //Post process
    PostProcessManager mPostProcessManager = null;
    
    /// <summary>
    /// The constructor must run while this scene's lighting is active, because the snapshot reads
    /// LightmapSettings and RenderSettings at that moment.
    /// </summary>
    public LoadedSceneData(string sceneName)
    {
        mSceneName = sceneName;
        // Setup references.
        mRootObject = GameObject.Find(mSceneName + "_Root");
        // Because the root survives later scene loads, it is only removed by Destroy.
        UnityEngine.Object.DontDestroyOnLoad(mRootObject);
        GameObject combatPositions = GameObjectUtils.FindChildRecursively(mRootObject, "CombatPositions");
        // If no CombatPositions node exists, one is created at the world origin under the root
        // with a single CombatPositionData. In that case the array has exactly one entry.
        if (combatPositions == null)
        {
            // just create a default one at world space 0,0,0
            combatPositions = new GameObject("CombatPositions");
            combatPositions.transform.position = Vector3.zero;
            combatPositions.transform.rotation = Quaternion.identity;
            combatPositions.transform.parent = mRootObject.transform;
            mCombatPositions = new CombatPositionData[1];
            mCombatPositions[0] = combatPositions.AddComponent<CombatPositionData>();
        }
        else
        {
            // By default GetComponentsInChildren returns components on the node itself and its
            // active descendants.
            mCombatPositions = combatPositions.GetComponentsInChildren<CombatPositionData>();
        }

        mFrontEndCameraObj = GameObjectUtils.FindChildRecursively(mRootObject, "Mm_camera");

        // Save out any tagged items for this scene.
        SaveLightMapsForScene();
        SaveFogInfo();

        //Apply shaders of GameObjects in scene
        Main.Instance.ShaderManager.ApplyShaders_r(mRootObject);

        //Preload environment HUD (outside of GUI_ROOT)
        Main.Instance.PreloadHud();

        //Post process configuration
        mPostProcessConfig = mRootObject.GetComponentInChildren<PostProcessConfiguration>();
        mPostProcessManager = Main.Instance.GetMainCamera().GetComponent<PostProcessManager>();
        // The scene's configuration becomes the camera's default only when both the manager and a
        // configuration are found.
        if (mPostProcessManager != null && mPostProcessConfig != null)
        {
            mPostProcessManager.defaultConfiguration = mPostProcessConfig;
            mPostProcessManager.enabled = true;

            //Disable Bloom and Dof on low generation devices
            if (Singleton<HdPlatform>.Instance.DeviceGeneration == eGeneration.Low)
            {
                mPostProcessConfig.GetComponent<BloomPostEffectSettings>().enabled = false;
                mPostProcessConfig.GetComponent<DepthOfFieldPostEffectSettings>().enabled = false;
            }
        }

        // Particle objects are turned off on low-generation devices even when no post-processing
        // is set up.
        if (Singleton<HdPlatform>.Instance.DeviceGeneration == eGeneration.Low)
        {
            SetParticlesEnabled(false);
        }
    }

    public void OnAllAssetsLoaded()
    {
    }

    public void Destroy()
    {
        if (mPostProcessManager != null)
        {
            mPostProcessManager.enabled = false;
        }
        // Detaching the main camera means destroying the root does not take the camera with it.
        Main.Instance.GetMainCamera().transform.parent = null;


        if (mRootObject != null)
        {
            GameObject.Destroy(mRootObject);
            mRootObject = null;
        }

		Singleton<ResourceManager>.Instance.ClearAll();
    }

    public void Update(float deltaTime)
    {
    }

    public void SetHelios(bool enable)
    {
        if (mPostProcessManager != null)
        {
            mPostProcessManager.enabled = enable;
        }
    }

    public void LateUpdate()
    {
    }

  
    /// <summary>
    /// Sets the lightmaps to BE the lightmaps that were baked for  the scene this level is currently in.
    /// </summary>
    public void ResetLightMaps()
    {
        if (mLightMapArray != null && mLightMapArray.Length > 0)
        {
            // An empty or missing snapshot leaves the current lightmaps unchanged.
            LightmapSettings.lightmaps = mLightMapArray;
        }
    }

    public void ResetFog()
    {
        RenderSettings.ambientLight = mAmbientColor;
        RenderSettings.fogColor = mFogColor;
        RenderSettings.fogDensity = mFogDensity;
        RenderSettings.fogMode = mFogMode;
        RenderSettings.fogStartDistance = mFogStart;
        RenderSettings.fogEndDistance = mFogEnd;
        RenderSettings.fog = mFogEnable;

        // Fog is switched off on any device that is not high generation, whatever the saved flag
        // says.
        if (!Singleton<HdPlatform>.Instance.IsHighGeneration())
        {
            RenderSettings.fog = false;
        }
    }

    /// <summary>
    /// The first entry is returned when the name is null or empty, or when no object matches by
    /// exact name.
    /// </summary>
    public CombatPositionData GetCombatPositionDataByName(string name = "")
    {
        if (!String.IsNullOrEmpty(name))
        {
            foreach (CombatPositionData cp in mCombatPositions)
            {
                if (cp.gameObject.name == name)
                {
                    return cp;
                }
            }
        }
        return mCombatPositions[0];
    }

    public CombatPositionData GetRandomCombatPositionData()
    {
        // The integer Range excludes its upper bound, so the index runs from 0 to Length - 1.
        int idx = UnityEngine.Random.Range(0, mCombatPositions.Length);
        return mCombatPositions[idx];
    }

    public void SetStateOfEnvironment(bool status)
    {
        // The root, the main camera and post-processing are switched together. The activeSelf and
        // enabled checks skip writes that would change nothing.
        if (mRootObject != null && mRootObject.activeSelf != status)
        {
            mRootObject.SetActive(status);
        }
        
        Main.Instance.GetMainCamera().camera.enabled = status;
        
        if (mPostProcessManager != null && mPostProcessManager.enabled != status)
        {
            mPostProcessManager.enabled = status;
        }
    }

    public void ToggleEnviroment()
    {
        if (mRootObject != null )
        {
            mRootObject.SetActive(!mRootObject.activeSelf);
        }
    }

    public void SetParticlesEnabled(bool enabled)
    {
        if (mRootObject == null)
        {
            return;
        }
        // Every descendant of the root is visited. Objects with a particle system or emitter, or
        // whose material shader name contains "Mobile/Particles/" in any letter case, are
        // activated or deactivated.
        GameObject[] allObjects = HdGameObjectUtils.GetAllChildrenRecursively(mRootObject).ToArray();
        foreach (GameObject go in allObjects)
        {
            if (go.particleSystem != null || go.particleEmitter != null)
            {
                go.SetActive(enabled);
            }

            if (go.renderer != null && go.renderer.material != null && go.renderer.material.shader != null)
            {
                if (HdUtils.Contains(go.renderer.material.shader.name, "Mobile/Particles/", StringComparison.OrdinalIgnoreCase))
                {
                    go.SetActive(enabled);
                }
            }
        }
    }

    #region Private Implementation
 
    void SaveLightMapsForScene()
    {
        // Save the light map array and record how many textures are used.
        mLightMapArray = LightmapSettings.lightmaps;
        Debug.Log(" Light Map count :  " + mLightMapArray.Length);
    }

    void SaveFogInfo()
    {
        mFogEnable = RenderSettings.fog;
        mFogColor = RenderSettings.fogColor;
        mFogDensity = RenderSettings.fogDensity;
        mFogMode = RenderSettings.fogMode;
        mFogStart = RenderSettings.fogStartDistance;
        mFogEnd = RenderSettings.fogEndDistance;
        mAmbientColor = RenderSettings.ambientLight;
    }

    #endregion
}
