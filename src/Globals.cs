/*
 * Process-wide static flags, settings and enums read without an instance.
 */
using UnityEngine;

public static class Globals 
{

    public enum EInputEventType
    {
        eEvent_None,
        eEvent_Gui,    // GUI
        eEvent_Game    // Game
    }
    public enum ECamera
    {
        main,
        debug,
        frontend,
        modelview,
    }

    public static EInputEventType sEventType;

    public static bool sIsDebugMode = false;
    public static int sOrthoGraphicSize = 512;

    /// <summary>
    /// A fixed 512, unlike sOrthoGraphicSize, which starts equal but is writable.
    /// </summary>
    public static readonly float kOrthoHeight = 512;
    public static bool sDrawGizmos = true;
}
