// Stand-in for the Partytrack analytics SDK: fire-and-forget calls that keep nothing and write one log line each.
using UnityEngine;

public class Partytrack
{
	/// <summary>Configure key under which setConfigure passes the game's user id.</summary>
	public const int ClientID = 0;

	public static void start(int appId, string appKey)
	{
		Debug.Log("Partytrack: start app " + appId);
	}

	public static void setConfigure(int key, string value)
	{
		Debug.Log("Partytrack: configure " + key + " = " + value);
	}

	public static void sendEvent(int eventId)
	{
		Debug.Log("Partytrack: event " + eventId);
	}

	public static void sendPayment(string itemName, int itemNum, string itemPriceCurrency, double itemPrice)
	{
		Debug.Log("Partytrack: payment " + itemName + " x" + itemNum + " " + itemPrice + " " + itemPriceCurrency);
	}
}
