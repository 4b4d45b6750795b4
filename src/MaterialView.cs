/*
 * Runs a simpler viewer screen that only moves the camera: Init builds CameraControls in orbit
 * mode, so left and right circle the world origin, and sets the camera to the scene's default
 * pose. DoUpdate, idle until Init has run, passes mouse or touch hits on UI to the camera buttons,
 * lets keys move the camera, and draws X, Y and Z axis lines at the origin each frame. Pointer
 * input that misses the UI is ignored.
 */
using UnityEngine;

public class MaterialView : MonoBehaviour
{
    private static MaterialView sInstance = null;
    public static MaterialView Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = FindObjectOfType(typeof(MaterialView)) as MaterialView;
            }
            return sInstance;
        }
    }

    private CameraControls mCameraControls = null;

    private bool mInitialized = false;

    public void Init()
    {
        mCameraControls = new CameraControls();
        mCameraControls.ResetPressedCallback = OnResetCamera;
        // Set before Init and read only when a move is made, so left and right orbit the origin on
        // this screen.
        mCameraControls.RotateAroundMode = true;
        GameObject camControls = mCameraControls.Init();
        Utils.SetParent(camControls.transform, Main.Instance.GetUIAnchorBySide(UIAnchor.Side.Bottom).transform);

        // Run once here so the camera starts at the same pose Reset returns it to.
        OnResetCamera();

        mInitialized = true;
    }

    public void Destroy()
    {
        mCameraControls.Destroy();

        sInstance = null;
    }

    public void DoUpdate()
    {
        if (!mInitialized)
        {
            return;
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            ProcessTouchInput();
        }
        else
        {
            ProcessKeyboardMouseInput();
        }

        // Scales all three axis lines; at 1 each is one world unit long.
        float lineScale = 1f;
        // Drawn every frame: green for Y, red for X, blue for Z.
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, lineScale * Vector3.up, Color.green);
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, lineScale * Vector3.right, Color.red);
        Singleton<DebugRenderer>.Instance.Line3d(Vector3.zero, lineScale * Vector3.forward, Color.blue);
    }

    private void OnResetCamera()
    {
        Utils.SetLocal(camera.transform, GameObject.Find("DefaultCameraTransform").transform);
    }

    private void ProcessKeyboardMouseInput()
    {
        if (Input.GetMouseButton(0))
        {
            ProcessInput(Input.mousePosition, new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")), Input.GetMouseButtonDown(0));
        }

        mCameraControls.ProcessKeyboardMouseInput(camera);
    }
    
    private void ProcessTouchInput()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            ProcessInput(touch.position, touch.deltaPosition, touch.phase == TouchPhase.Began, 0.5f);
        }
    }

    private void ProcessInput(Vector3 inputPos, Vector2 inputDeltaMotion, bool inputInitiatedthisFrame, float sensitivity = 3f)
    {
        Ray ray = Singleton<HdNGui>.Instance.Camera.ScreenPointToRay(inputPos);
        RaycastHit hit;
        bool hitUI = Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer("NGUI"));

        // Only hits on UI matter here, so dragging over empty space does nothing.
        if (hitUI)
        {
            mCameraControls.ProcessInput(camera, hit);
        }
    }
}
