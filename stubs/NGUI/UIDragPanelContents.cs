// Stand-in for NGUI: put on a panel's contents (with a collider) so dragging them scrolls the
// enclosing draggable panel. Touch dragging is not simulated.
using UnityEngine;

public class UIDragPanelContents : MonoBehaviour
{
}
