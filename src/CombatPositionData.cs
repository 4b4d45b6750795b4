/*
 * Editor-active component holding scene references to camera path objects for the intro, prefight,
 * victory, revive and dead combat moments.
 */
using UnityEngine;
[ExecuteInEditMode]
public class CombatPositionData : MonoBehaviour {
    public GameObject mIntroCameraPath;
    public GameObject mPrefightCameraPath;
    public GameObject mVictoryCameraPath;
    public GameObject mReviveCameraPath;
    public GameObject mDeadCameraPath;

    void Awake()
    {
    }

    void OnDrawGizmos()
    {

    }

    void AssignPrefabs()
    {
    }
}
