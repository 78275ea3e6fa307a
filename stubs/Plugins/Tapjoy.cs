// Stand-in for the Tapjoy Unity plugin (TapjoyUnity): connect, user data, event tracking, and placements that answer with a blank video ad.
using System.Collections.Generic;

#pragma warning disable 0067 // currency events exist for the scripts to subscribe; there is no currency server to raise them

namespace TapjoyUnity
{
	public class Tapjoy
	{
		public delegate void OnConnectSuccessHandler();
		public delegate void OnConnectFailureHandler();
		public delegate void OnAwardCurrencyResponseHandler(string currencyName, int balance);
		public delegate void OnAwardCurrencyResponseFailureHandler(string error);
		public delegate void OnSpendCurrencyResponseHandler(string currencyName, int balance);
		public delegate void OnSpendCurrencyResponseFailureHandler(string error);
		public delegate void OnGetCurrencyBalanceResponseHandler(string currencyName, int balance);
		public delegate void OnGetCurrencyBalanceResponseFailureHandler(string error);
		public delegate void OnEarnedCurrencyHandler(string currencyName, int amount);
		public delegate void OnVideoStartHandler();
		public delegate void OnVideoErrorHandler(string status);
		public delegate void OnVideoCompleteHandler();

		private static OnConnectSuccessHandler _onConnectSuccess;
		/// <summary>The plugin connects by itself at start-up: the first subscriber starts the connect.</summary>
		public static event OnConnectSuccessHandler OnConnectSuccess
		{
			add { _onConnectSuccess += value; Connect(); }
			remove { _onConnectSuccess -= value; }
		}
		public static event OnConnectFailureHandler OnConnectFailure;
		public static event OnAwardCurrencyResponseHandler OnAwardCurrencyResponse;
		public static event OnAwardCurrencyResponseFailureHandler OnAwardCurrencyResponseFailure;
		public static event OnSpendCurrencyResponseHandler OnSpendCurrencyResponse;
		public static event OnSpendCurrencyResponseFailureHandler OnSpendCurrencyResponseFailure;
		public static event OnGetCurrencyBalanceResponseHandler OnGetCurrencyBalanceResponse;
		public static event OnGetCurrencyBalanceResponseFailureHandler OnGetCurrencyBalanceResponseFailure;
		public static event OnEarnedCurrencyHandler OnEarnedCurrency;
		public static event OnVideoStartHandler OnVideoStart;
		public static event OnVideoErrorHandler OnVideoError;
		public static event OnVideoCompleteHandler OnVideoComplete;

		public static bool IsConnected { get; private set; }

		/// <summary>Connects on the next frame and raises OnConnectSuccess (OnConnectFailure with StandInTapjoy.ConnectFails).</summary>
		public static void Connect()
		{
			PluginCallbackQueue.NextFrame(() =>
			{
				IsConnected = !StandInTapjoy.ConnectFails;
				if (IsConnected)
				{
					if (_onConnectSuccess != null) { _onConnectSuccess(); }
				}
				else if (OnConnectFailure != null)
				{
					OnConnectFailure();
				}
			});
		}

		public static void SetAppDataVersion(string dataVersion) { StandInTapjoy.AppDataVersion = dataVersion; }
		public static void SetUserID(string userId) { StandInTapjoy.UserId = userId; }
		public static void SetUserLevel(int userLevel) { StandInTapjoy.UserLevel = userLevel; }
		public static void SetUserFriendCount(int friendCount) { StandInTapjoy.FriendCount = friendCount; }

		/// <summary>The native alert for earned currency; nothing is earned here, so there is nothing to show.</summary>
		public static void ShowDefaultEarnedCurrencyAlert() { }

		public static void TrackEvent(string category, string name, long value)
		{
			StandInTapjoy.Tracked.Add("event " + category + " " + name + " " + value);
		}

		public static void TrackPurchase(string productId, string currencyCode, double productPrice, string campaignId)
		{
			StandInTapjoy.Tracked.Add("purchase " + productId + " " + currencyCode + " " + productPrice);
		}

		/// <summary>The blank video of a shown placement: starts and, unless closed early, completes.</summary>
		internal static void PlayVideo(bool complete)
		{
			if (OnVideoStart != null) { OnVideoStart(); }
			if (complete && OnVideoComplete != null) { OnVideoComplete(); }
		}
	}

	public class TJActionRequest
	{
		public bool IsCompleted { get; private set; }

		public void Completed() { IsCompleted = true; }
	}

	public class TJPlacement
	{
		public delegate void OnRequestSuccessHandler(TJPlacement placement);
		public delegate void OnRequestFailureHandler(TJPlacement placement, string error);
		public delegate void OnContentReadyHandler(TJPlacement placement);
		public delegate void OnContentShowHandler(TJPlacement placement);
		public delegate void OnContentDismissHandler(TJPlacement placement);
		public delegate void OnPurchaseRequestHandler(TJPlacement placement, TJActionRequest request, string productId);
		public delegate void OnRewardRequestHandler(TJPlacement placement, TJActionRequest request, string itemId, int quantity);

		public static event OnRequestSuccessHandler OnRequestSuccess;
		public static event OnRequestFailureHandler OnRequestFailure;
		public static event OnContentReadyHandler OnContentReady;
		public static event OnContentShowHandler OnContentShow;
		public static event OnContentDismissHandler OnContentDismiss;
		// The blank ad carries no purchase or reward action, so these are never raised.
		public static event OnPurchaseRequestHandler OnPurchaseRequest;
		public static event OnRewardRequestHandler OnRewardRequest;

		string _name;
		bool _available;
		bool _ready;

		public static TJPlacement CreatePlacement(string placementName)
		{
			TJPlacement placement = new TJPlacement();
			placement._name = placementName;
			return placement;
		}

		public string GetName() { return _name; }
		public bool IsContentAvailable() { return _available; }
		public bool IsContentReady() { return _ready; }

		/// <summary>
		/// Answers on the next frame: failure when not connected or StandInTapjoy.RequestFails, else
		/// success, then (unless StandInTapjoy.NoContent) content ready.
		/// </summary>
		public void RequestContent()
		{
			PluginCallbackQueue.NextFrame(() =>
			{
				if (!Tapjoy.IsConnected || StandInTapjoy.RequestFails)
				{
					if (OnRequestFailure != null) { OnRequestFailure(this, Tapjoy.IsConnected ? "request failed" : "not connected"); }
					return;
				}
				_available = !StandInTapjoy.NoContent;
				if (OnRequestSuccess != null) { OnRequestSuccess(this); }
				if (_available)
				{
					_ready = true;
					if (OnContentReady != null) { OnContentReady(this); }
				}
			});
		}

		/// <summary>Plays the ready content on the next frame: show, video, dismiss. The content is used up.</summary>
		public void ShowContent()
		{
			if (!_ready) { return; }
			_ready = false;
			_available = false;
			PluginCallbackQueue.NextFrame(() =>
			{
				if (OnContentShow != null) { OnContentShow(this); }
				Tapjoy.PlayVideo(!StandInTapjoy.CloseEarly);
				if (OnContentDismiss != null) { OnContentDismiss(this); }
			});
		}
	}

	/// <summary>Test hooks of the Tapjoy stand-in, and what the game told Tapjoy.</summary>
	public static class StandInTapjoy
	{
		/// <summary>Connect fails (OnConnectFailure).</summary>
		public static bool ConnectFails;
		/// <summary>Placement requests fail (OnRequestFailure).</summary>
		public static bool RequestFails;
		/// <summary>Placement requests succeed without content (not available, never ready).</summary>
		public static bool NoContent;
		/// <summary>Shown content is closed before its video completes (no OnVideoComplete).</summary>
		public static bool CloseEarly;

		public static string AppDataVersion;
		public static string UserId;
		public static int UserLevel;
		public static int FriendCount;
		/// <summary>"event category name value" and "purchase productId currency price", in call order.</summary>
		public static readonly List<string> Tracked = new List<string>();
	}
}
