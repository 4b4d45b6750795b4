/*
 * Component exposing an NGUI texture so that debug images can be assigned in the inspector.
 */
using UnityEngine;

public class DebugTexture : MonoBehaviour
{
    public UITexture texture;
}
