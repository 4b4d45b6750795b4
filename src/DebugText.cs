/*
 * Component exposing an NGUI label so that debug text can be assigned in the inspector.
 */
using UnityEngine;

public class DebugText : MonoBehaviour
{
    public UILabel label;
}
