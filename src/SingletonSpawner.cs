/*
 * In Awake, looks for an existing object of the prefab component's type. If one is found, it is
 * sent OnSpawnerAwake, with no error if it has no handler, and the spawner stays.
 */
using UnityEngine;

/// <summary>
/// use this to automatically create a singleton wrapper if it does not exist
/// </summary>
public class SingletonSpawner : MonoBehaviour
{

    public MonoBehaviour _prefab;

    // Use this for initialization
    void Awake ()
    {
        Object obj = GameObject.FindObjectOfType(_prefab.GetType ());
        if(obj != null)
        {
            MonoBehaviour mb = (MonoBehaviour)obj;
            mb.SendMessage("OnSpawnerAwake", SendMessageOptions.DontRequireReceiver);
            return;
        }
        // Only when no instance exists is the prefab created, and then the spawner's own
        // GameObject is destroyed.
        Instantiate(_prefab);
        Destroy(this.gameObject);
	}
}
