/*
 * Declares ShieldState with explicit integer values, from Idle = 0 through None = 6.
 */
using UnityEngine;

public class ShieldButtonController : MonoBehaviour 
{
       public enum ShieldState
    {
        Idle = 0,
        Pressed = 1,
        BlockInProgress=2,
        StaminaOut=3,
		Inactive=4,
		StaminaOutInactive=5,
        None = 6
    }
}
