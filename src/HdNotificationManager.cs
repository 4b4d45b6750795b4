/*
 * Credits customer-care refunds that the server pushes as notifications, and tells the server
 * afterwards that each refund was used. Refund ids pass through three stages: queued notification,
 * processed id (credited and kept in the save data through CreateNode and Load), and removed once
 * the server confirms consumption. Update handles at most one notification and one consume request
 * per frame, and only in the world map or a fight scene with all assets loaded. An open refund
 * popup pauses all processing until it is closed.
 */
using System.Collections.Generic;
using System.Xml;

public class HdNotificationManager
{
	public HdNotificationManager()
	{
		mServerNotificationList = new List<ServerNotificationBase>();
		mProcessedRefunds = new List<int>();
		
		mInitialized = false;
		mShowingPopup = false;
		mConsumingRefund = false;
	}
	
	public void Initialize()
	{
		Singleton<HdServer>.Instance.SetNotificationHandler( ServerNotificationBase.eType.Refund, OnServerNotification );
		
		mInitialized = true;
	}

	public void Update( float deltaTime )
	{
		if( !mInitialized )
		{
			return;
		}
		
		GameMode gameMode = Main.Instance.CurrentGameMode;
		
		if( gameMode == null )
		{
			return;
		}
		
		// Refunds are delayed while the player is in any other mode, such as loading.
		if( gameMode.Mode != GameMode.eMode.WorldMap &&
			gameMode.Mode != GameMode.eMode.FightScene )
		{
			return;
		}
		
		if( !gameMode.AllAssetLoaded )
		{
			return;
		}
		
		// While a popup is open, both new notifications and server consume requests wait.
		if( mShowingPopup )
		{
			return;
		}
		
		ProcessNextServerNotification();
		ConsumeNextPendingRefund();
	}
	
	public XmlNode CreateNode( XmlDocument xmlDoc )
	{
		// Returns null when there is nothing to store, which leaves no refunds element in the
		// save.
		if( mProcessedRefunds.Count == 0 )
		{
			return null;
		}
		
		XmlNode root = xmlDoc.CreateElement( "notifications" );
		XmlNode refunds = xmlDoc.CreateElement( "refunds" );
		root.AppendChild( refunds );
		
		foreach( int id in mProcessedRefunds )
		{
			XmlNode refundXml = xmlDoc.CreateElement( "refund" );
			refunds.AppendChild( refundXml );
			HdXmlUtils.AddItem( refundXml, xmlDoc, "id", id );
		}
		
		return root;
	}

	/// <summary>
	/// Ids read here are consumed again on the next Update, so refunds credited before a restart
	/// are still confirmed to the server.
	/// </summary>
	public void Load( XmlNode rootNode )
	{
		XmlNode refunds = HdXmlUtils.GetChild( rootNode, "refunds" );
		
		if( refunds != null )
		{
			for( XmlNode refund = refunds.FirstChild; refund != null; refund = refund.NextSibling )
			{
				if( refund.Name != "refund" )
				{
					continue;
				}
				
				int id = HdXmlUtils.GetInt( refund, "id" );
				mProcessedRefunds.Add( id );
			}
		}
	}
	
	void OnServerNotification( ServerNotificationBase notification )
	{
		mServerNotificationList.Add( notification );
	}

	void ProcessNextServerNotification()
	{
		if( mServerNotificationList.Count == 0 )
		{
			return;
		}
			
		ServerNotificationBase baseNotification = mServerNotificationList[ 0 ];
		mServerNotificationList.RemoveAt( 0 );
		
		switch( baseNotification.Type )
		{
		case ServerNotificationBase.eType.Refund:
			{
				ServerNotificationRefund notification = baseNotification as ServerNotificationRefund;
				ProcessServerRefund( notification );
			}
			break;
		}
	}
	
	void ProcessServerRefund( ServerNotificationRefund refund )
	{
		int id = refund.Id;
		
		// A repeated notification for an id that was already credited is dropped, so currency is
		// not given twice.
		if( mProcessedRefunds.Contains( id ) )
		{
			AddMessage( string.Format( "Ignoring refund notification {0} as already processed.", id ) );
			return;
		}
		
		PlayerClientProfile profile = Main.Instance.playerProfile;
		
		int amount = refund.Amount;
		ServerNotificationRefund.eRefundType refundType = refund.RefundType;

		string stringKey = string.Empty;
		
		switch( refundType )
		{
		case ServerNotificationRefund.eRefundType.CC_HC:
			{
				profile.AddHardCurrency( amount, PlayerClientProfile.EconomyType.CustomerCareRefund, "Refund", refundType.ToString(), false );
				stringKey = "customer_care_refund_body_hc";
			}
			break;
		case ServerNotificationRefund.eRefundType.CC_SC:
			{
				profile.AddSoftCurrency( amount, PlayerClientProfile.EconomyType.CustomerCareRefund, "Refund", refundType.ToString(), false );
				stringKey = "customer_care_refund_body_sc";
			}
			break;
		}
		
		// The id is recorded and the profile saved right after crediting, before any popup is
		// shown.
		mProcessedRefunds.Add( id );
		profile.Save();
		
		if( refund.Show )
		{
			mShowingPopup = true;
			PopUpTwoButton popupUI = Main.Instance.PopUpUIManager.InitializePopUpOkButton();
			
			// The localized body text takes the amount as its {0} argument.
			stringKey = string.Format( LocaleManager.GetString( stringKey ), amount );
			
			popupUI.SetTitle( "customer_care_refund_title" );
			popupUI.SetUserText( stringKey );
			popupUI.SetDelegates( OnPopupFinished, null, null, null );
		}
	}
	
	void OnPopupFinished( object userData )
	{
		mShowingPopup = false;
		Main.Instance.PopUpUIManager.DestroyTOS();
	}
	
	void ConsumeNextPendingRefund()
	{
		// Have nothing to consume then return
		if( mProcessedRefunds.Count == 0 )
		{
			return;
		}
		
		// Only one consume request can be pending at a time; the callback clears this flag.
		if( mConsumingRefund )
		{
			return;
		}
		
		HdServer server = Singleton<HdServer>.Instance;
		
		if( !server.IsLoggedIn() )
		{
			return;
		}
		
		mConsumingRefund = true;
		
		// The oldest processed id is always sent first; it stays at the head of the list until the
		// server confirms it.
		int refundId = mProcessedRefunds[ 0 ];
		server.ConsumeRefund( refundId, OnConsumedRefund );
	}
	
	void OnConsumedRefund( bool success, int status, string error, int refundId )
	{
		AddMessage( string.Format( "OnConsumedRefund success:{0} status:{1} refundId:{2}.", success, status, refundId ) );
		mConsumingRefund = false;
		
		// On a failed request the id stays in the list and is sent again on a later frame.
		if( !success )
		{
			return;
		}
			
		// Only status 0 or 2001 counts as consumed; any other status keeps the id for a retry.
		if( status != 0 && 
			status != 2001 )
		{
			AddMessage( string.Format( "OnConsumedRefund status:{0} error:{1}.", status, error ) );
			return;
		}
		
		mProcessedRefunds.Remove( refundId );

		PlayerClientProfile profile = Main.Instance.playerProfile;
		profile.Save();
	}
	
	void AddMessage(string text)
	{
	}
	
	List<ServerNotificationBase> mServerNotificationList;
	List<int> mProcessedRefunds;
        
	bool mInitialized;
	bool mShowingPopup;
	bool mConsumingRefund;
}
