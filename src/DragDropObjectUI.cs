/*
 * A hero button that can be dragged from one DragDropSurfaceUI to another. It carries the hero it
 * stands for (PlayerInfo, PlayerId) and shows the hero's icon (the HeroData image_path sprite,
 * greyed while locked) and, for some heroes, a head icon. While enabled and IsDraggable, NGUI's
 * drag moves it; dropped on a surface it is attached there (DragDropSurfaceUI.OnDrop), otherwise it
 * goes back to where the drag began. PlayDragDropAnimation plays or stops the button's animation.
 */
using UnityEngine;

public class DragDropObjectUI : MonoBehaviour
{
	public UISprite mHeroIcon;
	public GameObject mHeroHeadIcon;

	private PlayerInfoData mPlayerInfo;
	private string mPlayerId;
	private bool mIsDraggable = true;

	private bool mDragging = false;
	private bool mDropped = false;
	private Transform mDragStartParent;
	private Vector3 mDragStartPosition;

	public PlayerInfoData PlayerInfo
	{
		get { return mPlayerInfo; }
		set { mPlayerInfo = value; }
	}

	public string PlayerId
	{
		get { return mPlayerId; }
		set { mPlayerId = value; }
	}

	public bool IsDraggable
	{
		get { return mIsDraggable; }
		set { mIsDraggable = value; }
	}

	public void SetHeroIcon(string heroId, bool isUnlocked)
	{
		if (mHeroIcon == null)
		{
			return;
		}
		HeroData heroData = Singleton<HdHeroDataManager>.Instance.GetDataById(heroId);
		if (heroData != null)
		{
			mHeroIcon.spriteName = heroData.ImagePath;
		}
		mHeroIcon.color = isUnlocked ? Color.white : Color.gray;
	}

	public void ShowHeroHeadIcon()
	{
		if (mHeroHeadIcon != null)
		{
			mHeroHeadIcon.SetActive(true);
		}
	}

	public void HideHeroHeadIcon()
	{
		if (mHeroHeadIcon != null)
		{
			mHeroHeadIcon.SetActive(false);
		}
	}

	public void PlayDragDropAnimation(bool play)
	{
		Animation anim = gameObject.animation;
		if (anim == null)
		{
			return;
		}
		if (play)
		{
			anim.Play();
		}
		else
		{
			anim.Stop();
		}
	}

	// Called by the surface it was dropped on.
	public void OnDroppedOnSurface()
	{
		mDropped = true;
	}

	private void OnPress(bool pressed)
	{
		if (!enabled || !mIsDraggable)
		{
			return;
		}
		if (pressed)
		{
			mDragging = false;
			mDropped = false;
			mDragStartParent = transform.parent;
			mDragStartPosition = transform.localPosition;
		}
		else if (mDragging)
		{
			mDragging = false;
			if (!mDropped)
			{
				transform.parent = mDragStartParent;
				transform.localPosition = mDragStartPosition;
			}
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (!enabled || !mIsDraggable)
		{
			return;
		}
		mDragging = true;
		transform.localPosition += new Vector3(delta.x, delta.y, 0.0f);
	}
}
