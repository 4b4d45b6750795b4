/*
 * Static entry points for each backend call. Every method builds one message object and sends it
 * at once, and the outcome reaches the caller only through the delegate passed in, with success,
 * status and error first. Discovery uses its URL exactly as given, while every other call appends
 * a fixed path to urlService. Login takes no session; validate, consume, analytics and time calls
 * take the sessionId that OnLogin delivers.
 */
using System;
using System.Collections.Generic;

//! Wrapper for encapsulating API calls
//! Manages the server Uri
public static class ServerMessageApi
{
    // Delegate declarations
    public delegate void OnDiscovery(bool success, int status, string error, Dictionary<string, string> discoveryDict);
    /// <summary>
    /// Login and time replies can carry a list of ServerNotificationBase objects alongside their
    /// main result, so callers must handle both.
    /// </summary>
    public delegate void OnLogin(bool success, int status, string error, List<ServerNotificationBase> notifications, string sessionId);
    public delegate void OnAnalyticsEvent(bool success, int status, string error);
    public delegate void OnIapValidateReceipt(bool success, int status, string error, string transactionId, string receipt);
    public delegate void OnIapConsumeTransaction(bool success, int status, string error, string transactionId);
    public delegate void OnRefundConsumeTransaction(bool success, int status, string error, int refundId);
    public delegate void OnTime(bool success, int status, string error, List<ServerNotificationBase> notifications, DateTime? time);

	public static void Discovery(string gameId, string gameSecret, string discoveryURL, OnDiscovery discoveryDelegate)
	{
        ServerMessageDiscovery msgDiscovery = new ServerMessageDiscovery(gameId, gameSecret, discoveryURL, discoveryDelegate);
        msgDiscovery.Send();
	}
	
	public static void Login(string gameId, string secretKey, string playerId, string urlService, OnLogin loginDelegate)
	{
		// urlService is joined with a single "/", so a base of "svc" becomes "svc/login", and a
		// base ending in a slash would give a double slash.
		string urlLogin = string.Format("{0}/login", urlService);
		ServerMessageLogin msgLogin = new ServerMessageLogin(gameId, secretKey, playerId, urlLogin, loginDelegate);
        msgLogin.Send();
	}

    public static void IapValidateReceipt(string gameId, string sessionId, string receipt, string urlService, OnIapValidateReceipt del)
    {
        string url = string.Format("{0}/validate", urlService);
        ServerMessageIapValidateReceipt m = new ServerMessageIapValidateReceipt(gameId, sessionId, receipt, url, del);
        m.Send();
    }

    public static void IapConsumeTransaction(string gameId, string sessionId, string transactionId, string urlService, OnIapConsumeTransaction del)
    {
        // Receipt and refund consumption both post to the same "/markConsumed" path. They differ
        // only in message class and payload: a transaction id here, a player id and refund id for
        // refunds.
        string url = string.Format("{0}/markConsumed", urlService);
        ServerMessageIapConsumeTransaction m = new ServerMessageIapConsumeTransaction(gameId, sessionId, transactionId, url, del);
        m.Send();
    }

    public static void AnalyticsEvent(string gameId, string sessionId, List<object> eventDataList, string urlService, OnAnalyticsEvent del)
    {
        string url = string.Format("{0}/pushEvent", urlService);
        ServerMessageAnalyticsEvent m = new ServerMessageAnalyticsEvent(gameId, sessionId, eventDataList, url, del);
        m.Send();
    }

    public static void ServerTime(string gameId, string sessionId, string urlService, OnTime del)
    {
        string url = string.Format("{0}/time", urlService);
        ServerMessageTime m = new ServerMessageTime(gameId, sessionId, url, del);
        m.Send();
    }

    public static void RefundConsumeTransaction(string gameId, string sessionId, string playerId, int refundId, string urlService, OnRefundConsumeTransaction del)
    {
        string url = string.Format("{0}/markConsumed", urlService);
        ServerMessageRefundConsumeTransaction m = new ServerMessageRefundConsumeTransaction(gameId, sessionId, playerId, refundId, url, del);
        m.Send();
    }

}
