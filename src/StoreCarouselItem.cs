/*
 * Wraps one 3D item model shown in the store carousel. It loads a prefab from Resources, orients
 * it, moves it onto a fixed layer and parents it under a given transform. The other members are
 * plain movement and state fields that other code reads and writes, plus a Destroy that removes
 * the model. If the prefab path does not load, the object and item data stay null and
 * SharedInitialize is skipped, so MovementType reads Forward rather than Idle. Position, Scale and
 * GetInstanceID must not be used on such an item.
 */
using System;
using UnityEngine;

public class StoreCarouselItem
{	
	private GameObject						mCarouselObject;

	
	private		Vector3						mTargetPosition;
	private		Vector3						mStartPosition;
	private		Quaternion					mMoveStartRotation;
	private		Quaternion					mInitialRotation;
	
	private		bool						mTargetReached;
	private		bool						mTargetSet;
	
	public enum eMovement
	{
		Forward,
		Backward,
		Left,
		Right,
		Idle
	};
	
	//Used to determine in which position the object is Current position before it moves
	public enum eState
	{
		MovedForward,
		InitialPosition,
		Count
	};
	

		
	private eMovement 						mMovementType;
	private bool							mIsLocked;
	private eState							mCurrentState;
	
	private ItemData						mItemData;

	public StoreCarouselItem(string path, int index, Transform transform, ItemData itemData)
	{
		UnityEngine.Object cutsceneAsset = Resources.Load(path);
		mCarouselObject = null;
	
		if(cutsceneAsset != null)
		{
			mCarouselObject = GameObject.Instantiate(Resources.Load(path)) as GameObject;			
			
			mCarouselObject.SetActive(true); 	
	
			SetLayer(mCarouselObject);

			// The model faces against the parent's forward, flattened onto the horizontal plane so
			// it stays upright.
			Vector3 vec = -1 * transform.forward;
			vec.y = 0;
			mCarouselObject.transform.forward = vec;

			// Every type other than armor, including non-equippables, is also tipped back 90
			// degrees about X.
			if( ItemData.GetEquipType(itemData) != ItemEquippable.EquipType.Armor)
				mCarouselObject.transform.Rotate(new Vector3(1,0,0), -90);

			// Parenting after orienting keeps the world rotation set above, because assigning
			// transform.parent preserves the world pose.
			mCarouselObject.transform.parent = transform;
			mItemData = itemData;
			SharedInitialize(index);
		}
	}	
	
	public void SetLayer(GameObject g)
	{
	    g.layer = 16;
		// Recurses through every descendant so the whole hierarchy shares the layer.
		foreach (Transform tr in g.transform)
    	{
        	SetLayer(tr.gameObject);
    	}		
	}
	
	public	void	SharedInitialize(int index)
	{
		mMovementType	= eMovement.Idle;
		mIsLocked		= false;
		mCurrentState	= eState.InitialPosition;
	}
	
	public void Update(float time)
	{
	}
	
	#region GETTERS_AND_SETTERS
	public GameObject CarouselObject
	{
		get
		{
			return mCarouselObject;
		}
	}
	
	public Vector3 Position
	{
		get
		{
			return mCarouselObject.transform.position;
		}
		set
		{
			mCarouselObject.transform.position = value;
		}
	}
	
	public Vector3 Scale
	{
		get
		{
			return mCarouselObject.transform.localScale;
		}
		set
		{
			mCarouselObject.transform.localScale = value;
		}
	}
			
	public Vector3 TargetPosition
	{
		get
		{
			return mTargetPosition;
		}
		set
		{
			mTargetPosition = value;
		}
	}
	
	public Vector3 StartPosition
	{
		get
		{
			return mStartPosition;
		}
		set
		{
			mStartPosition = value;
		}
	}
	
	public bool TargetReached
	{
		get
		{
			return mTargetReached;
		}
		set
		{
			mTargetReached = value;
		}
	}
	

	
	public bool IsAtStartPosition()
	{
		return true;
	}
	
	public bool TargetSet
	{
		get
		{
			return mTargetSet;
		}
		set
		{
			mTargetSet = value;
		}
	}
	
	public eMovement MovementType
	{
		get
		{
			return mMovementType;
		}
		set
		{
			mMovementType = value;
		}
	}
		
	public bool IsLocked
	{
		get
		{
			return mIsLocked;
		}
		set
		{
			mIsLocked = value;
		}
	}
	
	public eState CurrentState
	{
		get
		{
			return mCurrentState;
		}
		set
		{
			mCurrentState = value;
		}
	}
	
	public ItemData ItemData
	{
		get
		{
			return mItemData;
		}
	}
		
	#endregion
	
	// Returns the item instance id this object is associated with
	// cutscene object will have the InstanceID of the UI Item object
	public int GetInstanceID()
	{
		return mCarouselObject.GetInstanceID();
	}
	
	//Destroys the 3d item view
	public void Destroy()
	{
		if( mCarouselObject != null )
		{
			// Detaching first removes the model from the parent's children at once, since
			// GameObject.Destroy only takes effect later in the frame. Clearing the field makes
			// repeat calls do nothing.
			mCarouselObject.transform.parent = null;
			GameObject.Destroy(mCarouselObject);
			mCarouselObject = null;
		}
	}
};
