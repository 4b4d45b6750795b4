/*
 * In Awake, activates every listed object only when running on the platform chosen in _platform;
 * on other platforms the objects keep their current state.
 */
using UnityEngine;

public class RuntimePlatformObjectEnabler : MonoBehaviour
{
    public RuntimePlatform _platform;
    public GameObject[] _objectsToEnable;

    void Awake()
    {
        if (Application.platform != _platform) return;
        foreach(GameObject go in _objectsToEnable)
        {
            go.SetActive(true);
        }
    }
    
}
