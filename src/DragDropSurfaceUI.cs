/*
 * A place a DragDropObjectUI can sit on (it has a BoxCollider so NGUI finds it under a drop).
 * AttachToSurface puts an object under this surface, centred. When a hero is dropped here and
 * another already sits here, the other moves to the dropped hero's previous surface. A surface
 * inside the SelectedPlayersPanelUI is a team slot: a hero moved onto one joins the selected team
 * in the PlayerManager, and a hero moved off one leaves it (the last hero of the team can only be
 * swapped, not moved off). A locked hero's button is switched off and its surface takes no drop.
 */
using UnityEngine;

public class DragDropSurfaceUI : MonoBehaviour
{
	public void AttachToSurface(GameObject obj, bool playAnimation)
	{
		Transform objTransform = obj.transform;
		objTransform.parent = transform;
		objTransform.localPosition = Vector3.zero;

		DragDropObjectUI dragDropObject = obj.GetComponent<DragDropObjectUI>();
		if (dragDropObject != null && playAnimation)
		{
			dragDropObject.PlayDragDropAnimation(true);
		}
	}

	// NGUI sends OnDrop to the object under the touch when a drag ends.
	private void OnDrop(GameObject dropped)
	{
		if (dropped == null)
		{
			return;
		}
		DragDropObjectUI dragDropObject = dropped.GetComponent<DragDropObjectUI>();
		if (dragDropObject == null || !dragDropObject.enabled || !dragDropObject.IsDraggable)
		{
			return;
		}
		Transform previousParent = dropped.transform.parent;
		DragDropSurfaceUI previousSurface = previousParent != null ? previousParent.GetComponent<DragDropSurfaceUI>() : null;
		DragDropObjectUI current = GetComponentInChildren<DragDropObjectUI>();
		if (current == dragDropObject)
		{
			current = null;
		}
		if (current != null && !current.enabled)
		{
			// A locked hero's place takes no hero; the dragged one goes back where the drag began.
			return;
		}

		SelectedPlayersPanelUI team = FindTeamPanel(transform);
		bool fromTeam = previousSurface != null && FindTeamPanel(previousSurface.transform) != null;
		if ((team != null) != fromTeam)
		{
			PlayerManager playerManager = Main.Instance.playerProfile.PlayerManager;
			if (fromTeam && current == null && playerManager.SelectedPlayerCount <= 1)
			{
				// The last hero can't leave the team; the hero goes back where the drag began.
				return;
			}
			PlayerInfoData joining = team != null ? dragDropObject.PlayerInfo : (current != null ? current.PlayerInfo : null);
			PlayerInfoData leaving = team != null ? (current != null ? current.PlayerInfo : null) : dragDropObject.PlayerInfo;
			if (leaving != null)
			{
				playerManager.RemovePlayerToSelectList(leaving, joining != null);
				leaving.IsSelected = false;
			}
			if (joining != null)
			{
				playerManager.AddPlayerToSelectList(joining);
				joining.IsSelected = true;
			}
		}

		if (current != null && previousSurface != null)
		{
			previousSurface.AttachToSurface(current.gameObject, true);
		}
		AttachToSurface(dropped, true);
		dragDropObject.OnDroppedOnSurface();

		SelectedPlayersPanelUI teamToRefresh = team != null ? team : (fromTeam ? FindTeamPanel(previousSurface.transform) : null);
		if (teamToRefresh != null)
		{
			teamToRefresh.RefreshPlayerData();
		}
	}

	private static SelectedPlayersPanelUI FindTeamPanel(Transform start)
	{
		for (Transform t = start; t != null; t = t.parent)
		{
			SelectedPlayersPanelUI panel = t.GetComponent<SelectedPlayersPanelUI>();
			if (panel != null)
			{
				return panel;
			}
		}
		return null;
	}
}
