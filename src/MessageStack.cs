/*
 * Queues player-model actions as messages on a last-in, first-out stack that a per-frame Update
 * call advances. A message waits until it reaches the top; Update then calls Start once and marks
 * it Running. It stays on top until other code sets its State to Finished. The next Update then
 * pops it and sets the message beneath back to Waiting, so that message's Start runs again. The
 * three concrete messages change the player selected in the menu and match user data against their
 * item's id.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Message
{
	public enum eState
	{
		Waiting,
		Running,
		Finished
	};
	
	protected eState mState;
	protected bool mIsActive;
	
	#region ABSTRACT_FUNCTIONS
	public abstract	void Start();
	public abstract void Process();
	public abstract void Finish();
	public abstract bool IsValid(string userData);
	public abstract string GetDebugInfo();
	#endregion
	
	protected	Message()
	{
	}
	
	#region PROPERTIES
	public bool IsActive
	{
		get
		{
			return mIsActive;
		}
	}
	
	public eState State
	{
		get
		{
			return mState;
		}
		set
		{
			mState = value;
		}
	}
	#endregion
};

public class AddItemMessage : Message
{
	private InventoryItem mItem;
	
	public AddItemMessage(InventoryItem item)
	{
		mItem = item;
	}
	
	public override void Start ()
	{
		PlayerClientProfile playerProfile = Main.Instance.playerProfile;
		playerProfile.PlayerManager.PlayerSelectedInMenu.AttachItem(mItem, false);
	}
	
	public override void Process ()
	{
	}
	
	public override void Finish ()
	{
	}
	
	/// <summary>
	/// Matches when the user data equals the item's id; an item without data has a null id and
	/// matches only a null string.
	/// </summary>
	public override bool IsValid (string userData)
	{	
		if( userData == mItem.Id )
		{
			return true;
		}
		return false;
	}

	public override string GetDebugInfo ()
	{
		return string.Format (" Attach Item : {0}", mItem.Data.Id );
	}	
}

public class EquipItemMessage : Message
{
	private InventoryItem mItem;

	public EquipItemMessage(InventoryItem item)
	{
		mItem = item;
	}
	
	public override void Start ()
	{
		PlayerClientProfile playerProfile = Main.Instance.playerProfile;
		playerProfile.PlayerManager.PlayerSelectedInMenu.EquipItem(mItem, true);
	}
	
	public override void Process ()
	{
	}
	
	public override void Finish ()
	{
	}
	
	public override bool IsValid (string userData)
	{
		if( userData == mItem.Id )
		{
			return true;
		}
		return false;
	}
	
	public override string GetDebugInfo ()
	{
		return string.Format (" Equip Item : {0}", mItem.Id );
	}		
}

public class RecreatePlayerMessage : Message
{
	private InventoryItem mItem;
	private bool mFromAttachSlots;
	
	public RecreatePlayerMessage(InventoryItem item, bool fromAttachSlot)
	{
		mItem = item;
		mFromAttachSlots = fromAttachSlot;
	}
	
	public override void Start ()
	{
		PlayerClientProfile playerProfile = Main.Instance.playerProfile;
		
		// Earlier armor upgrades are reset before the item is applied. The player is then rebuilt
		// either from attach data or from a new model, depending on the flag.
		playerProfile.PlayerManager.PlayerSelectedInMenu.ResetPreviousArmorUpgrades();
		if( mFromAttachSlots )
		{
			playerProfile.PlayerManager.PlayerSelectedInMenu.AttachItem(mItem, true);
			playerProfile.PlayerManager.PlayerSelectedInMenu.CreatePlayerFromTempData();
		}
		else
		{
			playerProfile.PlayerManager.PlayerSelectedInMenu.EquipItem(mItem, true);
			playerProfile.PlayerManager.PlayerSelectedInMenu.CreateModel();
		}
	}
	
	public override void Process ()
	{
	}
	
	public override void Finish ()
	{
	}
	
	public override bool IsValid (string userData)
	{
		if( userData == mItem.Id )
		{
			return true;
		}
		return false;
	}
	
	public override string GetDebugInfo ()
	{
		return string.Format (" Recreate Player : {0}", mItem.Id );
	}			
}

public class MessageStack : Singleton<MessageStack>
{
	/// <summary>
	/// Kept equal to the list count minus one, so -1 means the stack is empty.
	/// </summary>
	protected	int							mTopOfStack;	// The index of the entry on the top of the stack
	protected	List<Message>				mStack;
	protected	bool						mIgnoreStack;

	public		MessageStack()
	{
		mStack = new List<Message>();
		mTopOfStack = -1;		
	}
	
	public	void	AddMessage(Message message)
	{
		// Logging calls GetDebugInfo before the push, so the message's item must already hold its
		// data.
		Debug.Log(message.GetDebugInfo());
		mStack.Add(message);
		mTopOfStack++;		
	}
	
	public	void	Update()
	{
		Message tos = TOS;
		if( tos != null )
		{
			switch(tos.State)
			{
			case Message.eState.Waiting:
				{
					tos.Start();
					tos.State = Message.eState.Running;
					break;
				}
			case Message.eState.Running:
				{
					break;
				}
			case Message.eState.Finished:
				{
					// Only the finished message is removed here; the resumed one restarts on the
					// next Update, not in this one.
					DestroyTOS();
					tos = TOS;
					if( tos != null )
					{
						tos.State = Message.eState.Waiting;
					}
					break;
				}
			}
		}
	}
	
	public	void	DestroyTOS()
	{
		// Assumes a non-empty stack; with the index at -1, RemoveAt throws.
		mStack.RemoveAt(mTopOfStack);
		mTopOfStack--;
	}
	
	public	void	DestroyStack()
	{
		for( int i = mTopOfStack; i >= 0; --i )
		{
			mStack.RemoveAt( i );
		}
		
		mStack.Clear();
		
		// Reset so that TOS reports an empty stack.
		mTopOfStack = -1;
	}
	
	// Returns if the specified message needs to ignore the stack
	public bool	IsMessageValid(string userData)
	{
		return true;
	}
	
	#region PROPERTIES
	public	Message			TOS
	{
		get
		{
			// Returns null when the stack is empty, which Update treats as nothing to do.
			return mTopOfStack < 0  ? null : mStack[mTopOfStack];
		}
	}
	
	public	bool			IgnoreStack
	{
		get
		{
			return mIgnoreStack;
		}
		set
		{
			mIgnoreStack = value;
		}
	}
	#endregion
};
