/*
 * A MonoBehaviour whose only member is a six-value panel state enum.
 */
using UnityEngine;

public class PotionMenuController : MonoBehaviour 
{
	public enum PotionMenuState
	{
		RaisingPanel,
		PanelUp,
		LockedUp,
		LoweringPanel,
		PanelDown,
		None
	}
}
