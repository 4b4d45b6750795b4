using UnityEngine;

public class MainSpawner : MonoBehaviour
{
    GameObject mMainPrefab = null;

    void Awake()
    {
        // Check if mMainPrefab already exists in the scene.
        if (Main.Instance != null)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        // Spawn mMainPrefab
        Spawn();
    }

	void Update()
    {
	
	}

    void Spawn()
    {
        // Load mMainPrefab.
        GameObject prefab = Resources.Load("Core/Prefabs/MainPrefab") as GameObject;

        // Instantiate mMainPrefab.
        mMainPrefab = Instantiate(prefab) as GameObject;
        mMainPrefab.name = "MainPrefab";

        Debug.Log(string.Format("Spawned {0}.", mMainPrefab));
    }
}
