// Stand-in for NGUI: a panel that groups widgets and clips them to clipRange (x, y = centre,
// z, w = size). Keeps the clip range; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange = Vector4.zero;
}
