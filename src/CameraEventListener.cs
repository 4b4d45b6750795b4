/*
 * Handles camera string events. setfov starts a timed field-of-view change that Update advances
 * each frame, and SlowDown parses a time-scale argument. Start finds the child camera, records its
 * current field of view as both start and target, and enables any child PostProcessManager.
 */
using UnityEngine;
using System.Globalization;

public class CameraEventListener : MonoBehaviour
{
    float mStartFOV;
    float mTargetFOV;
    float mDuration;
    float mTimer;
    Camera mCamera;

    void Start()
    {
        mCamera = GetComponentInChildren<Camera>();
        if (mCamera != null)
        {
            mStartFOV = mCamera.fieldOfView;
            mTargetFOV = mCamera.fieldOfView;
        }
        PostProcessManager pp = GetComponentInChildren<PostProcessManager>();
        if (pp != null)
            pp.enabled = true;
    }

    void Update()
    {
        if(mCamera != null)
        {
            if (mTargetFOV != mCamera.fieldOfView)
            {
                // mTimer is the fraction of mDuration that has elapsed. Example: start 60, target
                // 40 and duration 2 s give 50 after one second.
                mTimer = Mathf.Clamp01(mTimer + Time.deltaTime / mDuration);
                float change = (mTargetFOV - mStartFOV) * mTimer;
                mCamera.fieldOfView = mStartFOV + change;
                // Within 0.5 degrees the value snaps to the target and mStartFOV moves there, so
                // the next setfov interpolates from the value reached.
                if (Mathf.Abs(mCamera.fieldOfView - mTargetFOV) < 0.5f)
                {
                    mCamera.fieldOfView = mTargetFOV;
                    mStartFOV = mTargetFOV;
                }
                Debug.Log(mCamera.fieldOfView + "  " + change);
            }
        }
    }

 
    public void UIText(string textToDisplay)
    {
        Debug.Log("Event: UIText");
    }

	
    public void setfov(string arg)
    {
        Debug.Log("Event: setfov");
        // Expects "target,duration", such as "40,2". Fewer than two parts or non-numeric text
        // throws.
        string[] args = arg.Split(',');
        if (mCamera != null)
            mStartFOV = mCamera.fieldOfView;
        mTargetFOV = float.Parse(args[0], CultureInfo.InvariantCulture);
        mDuration = float.Parse(args[1], CultureInfo.InvariantCulture);
        mTimer = 0;
    }

    public void SlowDown(string arg)
    {
        // Expects "mode" or "mode,scale". Without a scale it reads the ComboExecSlowDownTimeScale
        // setting, and a mode of "stop" in any letter case forces 1.
        string[] args = arg.Split(',');
        string toStop = args[0].ToLower();
        float slowDownTime = 1f;

        if (args.Length == 2)
        {
            slowDownTime = float.Parse(args[1], CultureInfo.InvariantCulture);
        }
        else
        {
            slowDownTime = Main.Instance.Settings.GetFloat("ComboExecSlowDownTimeScale").Value;
        }

        if (toStop == "stop")
        {
            slowDownTime = 1f;
            Debug.Log("Event: SlowDown " + slowDownTime);
        }
        else
        {
            Debug.Log(" Event: SlowDown " + slowDownTime);
        }

		Time.timeScale = slowDownTime;
    }
}
