/*
 * Builds on-screen camera buttons from a prefab and moves a given camera for each frame a button
 * or key is held. Init tags each directional button with a command string and maps its collider
 * back to the button, so ProcessInput can turn a UI raycast hit into a command, while
 * ProcessKeyboardMouseInput turns W/S/A/D/Q/Z into the same commands. Both paths end in
 * OnCameraMove, which scales each step by the frame time along the camera's own axes, and with
 * RotateAroundMode set, left and right orbit the world origin instead of strafing. Init must run
 * before ProcessInput or Destroy, since both use fields it fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CameraControls
{    
    /// <summary>
    /// Called by the Reset button; the getter is private, so owners can only assign it. Left null,
    /// pressing Reset does nothing.
    /// </summary>
    public System.Action ResetPressedCallback { private get; set; }

    public bool RotateAroundMode { get; set; }

    private UIImageButton mCameraForward = null;
    private UIImageButton mCameraBack = null;
    private UIImageButton mCameraLeft = null;
    private UIImageButton mCameraRight = null;
    private UIImageButton mCameraUp = null;
    private UIImageButton mCameraDown = null;
    private UIImageButton mReset = null;

    /// <summary>
    /// Keyed by collider so a raycast hit found by the owner resolves straight to its button; Reset
    /// is not in it, so a hit on Reset moves nothing here.
    /// </summary>
    private Dictionary<Collider, UIImageButton> mCameraControlButtonsByCollider = null;

    public GameObject Init()
    {   // besides loading the prefab, sets up all the UI elements and their callbacks
        GameObject controls = HdResources.Instantiate<GameObject>("Core/Prefabs/ModelViewer/CamButtons");

        mCameraForward = controls.transform.Find("Forward").GetComponent<UIImageButton>();
        // The user data string is also the command that OnCameraMove switches on, so it must match
        // one of its case labels exactly or the button moves nothing.
        mCameraForward.OnHeldDownUserData = "Forward";
        mCameraBack = controls.transform.Find("Backward").GetComponent<UIImageButton>();
        mCameraBack.OnHeldDownUserData = "Backward";
        mCameraLeft = controls.transform.Find("Left").GetComponent<UIImageButton>();
        mCameraLeft.OnHeldDownUserData = "Left";
        mCameraRight = controls.transform.Find("Right").GetComponent<UIImageButton>();
        mCameraRight.OnHeldDownUserData = "Right";
        mCameraUp = controls.transform.Find("Up").GetComponent<UIImageButton>();
        mCameraUp.OnHeldDownUserData = "Up";
        mCameraDown = controls.transform.Find("Down").GetComponent<UIImageButton>();
        mCameraDown.OnHeldDownUserData = "Down";

        mCameraControlButtonsByCollider = new Dictionary<Collider, UIImageButton>()
        {
            { mCameraForward.collider, mCameraForward },
            { mCameraBack.collider, mCameraBack },
            { mCameraLeft.collider, mCameraLeft },
            { mCameraRight.collider, mCameraRight },
            { mCameraUp.collider, mCameraUp },
            { mCameraDown.collider, mCameraDown },
        };

        mReset = controls.transform.Find("Reset").GetComponent<UIImageButton>();
        mReset.SetOnPressed(OnResetPressed);

        return controls;
    }

    public void Destroy()
    {
        // Reset was found as a direct child of the instantiated prefab root, so its parent is that
        // root and destroying it removes every button Init set up.
        Utils.DestroyGameObject(mReset.transform.parent.gameObject);
    }

    public void ProcessKeyboardMouseInput(Camera camera)
    {
        // W and S are chained with else, so W wins when both are held; the A/D and Q/Z pairs are
        // separate checks, so holding both keys of a pair applies opposite moves in one frame,
        // which cancel out.
        if (Input.GetKey(KeyCode.W))
        {
            OnCameraMove(null, "Forward", camera);
        }
        else if (Input.GetKey(KeyCode.S))
        {
            OnCameraMove(null, "Backward", camera);
        }

        if (Input.GetKey(KeyCode.A))
        {
            OnCameraMove(null, "Left", camera);
        }
        if (Input.GetKey(KeyCode.D))
        {
            OnCameraMove(null, "Right", camera);
        }

        if (Input.GetKey(KeyCode.Q))
        {
            OnCameraMove(null, "Up", camera);
        }
        if (Input.GetKey(KeyCode.Z))
        {
            OnCameraMove(null, "Down", camera);
        }
    }

    public void ProcessInput(Camera camera, RaycastHit hit)
    {
        UIImageButton button = null;
        // TryGetValue leaves button null when the hit collider belongs to some other UI element,
        // and then nothing moves.
        mCameraControlButtonsByCollider.TryGetValue(hit.collider, out button);

        if (button != null)
        {
            OnCameraMove(button, button.OnHeldDownUserData, camera);
        }
    }

    private void OnCameraMove(UIImageButton button, string command, Camera camera)
    { 
        // Scaling by frame time makes speed independent of frame rate: at 60 fps each call moves
        // about 1/60 of a unit, so one second of holding moves about one world unit.
        float dtInSec = Time.deltaTime;

        switch (command)
        { 
            case "Forward":
                camera.transform.Translate(dtInSec * camera.transform.forward, Space.World);
                break;

            case "Backward":
                camera.transform.Translate(dtInSec * -camera.transform.forward, Space.World);
                break;

            case "Left":
                if (RotateAroundMode)
                {                    
                    // Rad2Deg times the frame time gives one radian per second about the world Y
                    // axis through the origin: at 60 fps that is about 57.3/60, roughly 0.95
                    // degrees per frame; the distance to the origin stays the same.
                    camera.transform.RotateAround(Vector3.zero, Vector3.up, Mathf.Rad2Deg * dtInSec);
                }
                else
                {
                    camera.transform.Translate(dtInSec * -camera.transform.right, Space.World);
                }
                break; 
   
            case "Right":
                if (RotateAroundMode)
                {
                    // The negated angle turns the other way, so Right undoes Left.
                    camera.transform.RotateAround(Vector3.zero, Vector3.up, -Mathf.Rad2Deg * dtInSec);
                }
                else
                {
                    camera.transform.Translate(dtInSec * camera.transform.right, Space.World);
                }
                break;

            case "Up":
                camera.transform.Translate(dtInSec * camera.transform.up, Space.World);
                break;

            case "Down":
                camera.transform.Translate(dtInSec * -camera.transform.up, Space.World);
                break;
        }
    }

    private void OnResetPressed(UIImageButton button, string data)
    {
        // The null check makes the callback optional.
        if (ResetPressedCallback != null)
        {
            ResetPressedCallback();
        }
    }
}
