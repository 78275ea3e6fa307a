/*
 * Static helpers around the Partytrack SDK: PartyTrackInit starts it with the stored app id and
 * key, after which the game can attach a user id, send events by numeric id and report purchases.
 * Event ids come from GetPartytrackEventID, which maps a PARTYTRACK_EVENTTYPE to a fixed number,
 * and payment reports carry the currency code from SetPriceCurrency. PartyTrackInit is expected to
 * run first, as the launch component's Start does, since the other calls go straight to the SDK.
 */
using UnityEngine;
using GameLib;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class Advertise
{
    private static Dictionary<string, string> _chk_payment_item_data;

    private static int _pt_app_id = 0;
    private static string _pt_app_key = "YOUR_PARTYTRACK_APP_KEY";

    // Partytrack
    public static bool IsInitialized { get;  private set; }

    public static void PartyTrackInit()
    {
        int appId = _pt_app_id;
        string appKey = _pt_app_key;
        DebugLogger.Log("appid:" + appId);
        Partytrack.start(appId, appKey);

        // Set only after Partytrack.start returns, and nothing in this class resets it, so it
        // stays true for the rest of the session.
        IsInitialized = true;
    }

    public static void PartyTrackSetConfigure(string user_id)
    {
        Partytrack.setConfigure(Partytrack.ClientID, user_id);
    }

    public static void PartyTrackEventObserve(int a_event_type)
    {
        DebugLogger.Log("*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*");
        DebugLogger.Log("call Partytrack.sendEvent [" + a_event_type + "]");
        DebugLogger.Log("*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*+*");
        Partytrack.sendEvent(a_event_type);
    }

    public enum PARTYTRACK_EVENTTYPE
    {
        TUTORIAL,
        OWNERLEVEL,
    }

    /// <summary>
    /// Any enum value without a case keeps the starting -1; PartyTrackEventObserve passes its
    /// argument on unchecked, so callers should test for -1 before sending.
    /// </summary>
    public static int GetPartytrackEventID( PARTYTRACK_EVENTTYPE event_type )
    {
        int Out = -1;

        switch( event_type )
        {
            case PARTYTRACK_EVENTTYPE.TUTORIAL:
                Out = 46128;
                break;

			case PARTYTRACK_EVENTTYPE.OWNERLEVEL:
				Out = 46243;
				break;

            default:
                break;
        }

        return Out;
    }

    /**
     * アイテムサーバーで保持している金額IDのデータ（端末のPrice設定は無視）
     * @param item_name アイテムの名前
     * @param item_num アイテムの個数
     * @param item_price アイテムの単価
     * @param item_price_currency_type 通貨の種類
     */
    public static void PartyTrackPaymentObserve(string a_item_name, int a_item_num, double a_item_price, int a_item_price_currency_type = 0 )
    {
        string item_name = a_item_name;
        int item_num = a_item_num;
        // SetPriceCurrency returns "JPY" for every type code, so the price is always reported in
        // yen, e.g. ("gem", 2, 120.0) goes out as two items at 120.0 JPY each.
        string setPriceCurrency = SetPriceCurrency(a_item_price_currency_type);
        double item_price = a_item_price;

        DebugLogger.Log("call Partytrack.sendPayment +*+*+*+*+*+*+*+*+*");
        Partytrack.sendPayment(item_name, item_num, setPriceCurrency, item_price);
    }

    public static string SetPriceCurrency(int a_currency_type = 0)
    {
        return "JPY";
    }


    // バナー
    public struct CompBannerData
    {
        public string _img;
        public string _transition;
        public string _event_text;
    };
    private static GameObject _obj_banner_parent;
    private static Dictionary<string, object> ret_banner_data;

}
