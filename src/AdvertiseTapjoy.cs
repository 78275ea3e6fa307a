/*
 * Singleton bridge between the Tapjoy SDK's static events and the game: Initialize subscribes its
 * own handlers, and each handler logs the event and forwards it to the current scene delegate, a
 * shared default that only logs until a scene installs its own with SetSceneDelegate. A successful
 * connect requests the APP_LAUNCH placement, and both connect success and failure set IsEndInit so
 * code waiting on startup can move on. CreatePlacement requests content for one placement and
 * remembers it, and ShowContents shows that last placement only once it is both available and
 * ready. OnDisable removes the placement, currency and video handlers and restores the default
 * delegate; the remaining methods pass user data and tracking calls straight to Tapjoy.
 */
using UnityEngine;
using TapjoyUnity;

public class AdvertiseTapjoy
{
	#region
	/// <summary>
	/// CreatePlacement uses each member's name verbatim as the Tapjoy placement name, so renaming a
	/// member changes which placement is requested.
	/// </summary>
	public enum PLACEMENT_TYPE
	{
		APP_LAUNCH,
		APP_CLOSE,
		GAME_SUCCESS,
		GAME_FAILED,
		SHOP_CANCEL,
        CLEAR_BONUS_VIDEO,
	};
	/// <summary>
	/// Base class for scene delegates: every method logs its own name, so a subclass overrides just
	/// the events it needs and keeps the logging for the rest. Apart from logging,
	/// HandleEarnedCurrency is the only one that acts, showing Tapjoy's default earned-currency
	/// alert.
	/// </summary>
	public class AdvertiseTapjoySceneDelegate
	{
		public virtual void HandleShowOffers(){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleShowOffers");
		}

		public virtual void HandleShowOffersFailure(string error){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleShowOffersFailure");
		}

		#region Placement (Direct Play) ----------------

		public virtual void HandlePlacementRequestSuccess (TJPlacement placement){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandlePlacementRequestSuccess");
		}

		public virtual void HandlePlacementRequestFailure (TJPlacement placement, string error){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandlePlacementRequestFailure");
		}

		public virtual void HandlePlacementContentReady (TJPlacement placement){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandlePlacementContentReady");
		}

		public virtual void HandlePlacementContentShow (TJPlacement placement){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandlePlacementContentShow");
		}

		public virtual void HandlePlacementContentDismiss (TJPlacement placement){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandlePlacementContentDismiss");
		}

		public virtual void HandleOnPurchaseRequest (TJPlacement placement, TJActionRequest request, string productId){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleOnPurchaseRequest");
		}

		public virtual void HandleOnRewardRequest (TJPlacement placement, TJActionRequest request, string itemId, int quantity){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleOnRewardRequest");
		}

		#endregion

		#region Currency -------------------------------

		public virtual void HandleAwardCurrencyResponse (string currencyName, int balance){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleAwardCurrencyResponse");
		}

		public virtual void HandleAwardCurrencyResponseFailure (string error){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleAwardCurrencyResponseFailure");
		}

		public virtual void HandleGetCurrencyBalanceResponse (string currencyName, int balance){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleGetCurrencyBalanceResponse");
		}

		public virtual void HandleGetCurrencyBalanceResponseFailure (string error){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleGetCurrencyBalanceResponseFailure");
		}

		public virtual void HandleSpendCurrencyResponse (string currencyName, int balance){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleSpendCurrencyResponse");
		}

		public virtual void HandleSpendCurrencyResponseFailure (string error){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleSpendCurrencyResponseFailure");
		}

		public virtual void HandleEarnedCurrency (string currencyName, int amount){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleEarnedCurrency");
			// An override that does not call base.HandleEarnedCurrency drops this alert call.
			Tapjoy.ShowDefaultEarnedCurrencyAlert ();
		}

		#endregion

		#region Video ----------------------------------

		public virtual void HandleVideoStart (){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleVideoStart");
		}

		public virtual void HandleVideoError (string status){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleVideoError");
		}

		public virtual void HandleVideoComplete (){
			DebugLogger.Log ("AdvertiseTapjoySceneDelegate : HandleVideoComplete");
		}

		#endregion
	}
	#endregion

	/// <summary>
	/// Created on the first GetInstance call without any locking, so the first call should come
	/// from the main thread.
	/// </summary>
	private static AdvertiseTapjoy _inst = null;
	/// <summary>
	/// Target of every forwarded event; it is null until Initialize or SetSceneDelegate runs, and
	/// the handlers call it without a null check, so Initialize must run before Tapjoy raises any
	/// event.
	/// </summary>
	private AdvertiseTapjoySceneDelegate _sceneDelegate;
	/// <summary>
	/// One static default shared by every use of this class; it only logs and, for earned currency,
	/// shows the default alert.
	/// </summary>
	private static AdvertiseTapjoySceneDelegate _defaultDelegate = new AdvertiseTapjoySceneDelegate ();
	public static readonly string CATEGORY_ZGR = "zgr";
	public bool IsInitialized{ get; private set; }
	/// <summary>
	/// Placement from the latest CreatePlacement call; each call replaces it, and ShowContents only
	/// ever acts on this one. It is null until the first placement is created.
	/// </summary>
	private TJPlacement _lastPlacement;

	public static AdvertiseTapjoy GetInstance () {
		if (_inst == null) {
			_inst = new AdvertiseTapjoy ();
		}
		return _inst;
	}

	/// <summary>
	/// Means the connect attempt has finished, not that it succeeded: Initialize clears it and
	/// either connect handler sets it.
	/// </summary>
	private bool _isEndInit = false;
	public bool IsEndInit{
		get{
			return _isEndInit;
		}
	}
		
	/// <summary>
	/// Each call adds every handler again, so calling this twice without OnDisable in between makes
	/// each event reach its handler twice.
	/// </summary>
	public void Initialize () {
		_isEndInit = false;

		// Tapjoy
		Tapjoy.OnConnectSuccess += HandleOnConnectSuccess;
		Tapjoy.OnConnectFailure += HandleOnConnectFailure;

		// Placement --------- 
		TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
		TJPlacement.OnContentReady += HandlePlacementContentReady;
		TJPlacement.OnContentShow += HandlePlacementContentShow;
		TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
		TJPlacement.OnPurchaseRequest += HandleOnPurchaseRequest;
		TJPlacement.OnRewardRequest += HandleOnRewardRequest;
	
		// Currency --------- 
		Tapjoy.OnAwardCurrencyResponse += HandleAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure += HandleAwardCurrencyResponseFailure;
		Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
		Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;

		// Video ----------
		Tapjoy.OnVideoStart += HandleVideoStart;
		Tapjoy.OnVideoError += HandleVideoError;
		Tapjoy.OnVideoComplete += HandleVideoComplete;
	
		// Resets the target to the default so forwarded events never hit null; it also discards
		// any scene delegate set before this call, so SetSceneDelegate has to come after
		// Initialize.
		ClearDelegate ();
		// Set as soon as the handlers are attached, before any connect result arrives; use
		// IsEndInit to know when the connect attempt is over.
		IsInitialized = true;
	}

	/// <summary>
	/// Removes the placement, currency and video handlers added by Initialize, so events raised
	/// afterwards no longer reach any scene delegate. IsInitialized is left true.
	/// </summary>
	public void OnDisable () 
	{
		// Placement ---------
		TJPlacement.OnRequestSuccess -= HandlePlacementRequestSuccess;
		TJPlacement.OnRequestFailure -= HandlePlacementRequestFailure;
		TJPlacement.OnContentReady -= HandlePlacementContentReady;
		TJPlacement.OnContentShow -= HandlePlacementContentShow;
		TJPlacement.OnContentDismiss -= HandlePlacementContentDismiss;
		TJPlacement.OnPurchaseRequest -= HandleOnPurchaseRequest;
		TJPlacement.OnRewardRequest -= HandleOnRewardRequest;

		// Currency ----------
		Tapjoy.OnAwardCurrencyResponse -= HandleAwardCurrencyResponse;
		Tapjoy.OnAwardCurrencyResponseFailure -= HandleAwardCurrencyResponseFailure;
		Tapjoy.OnSpendCurrencyResponse -= HandleSpendCurrencyResponse;
		Tapjoy.OnSpendCurrencyResponseFailure -= HandleSpendCurrencyResponseFailure;
		Tapjoy.OnGetCurrencyBalanceResponse -= HandleGetCurrencyBalanceResponse;
		Tapjoy.OnGetCurrencyBalanceResponseFailure -= HandleGetCurrencyBalanceResponseFailure;
		Tapjoy.OnEarnedCurrency -= HandleEarnedCurrency;

		// Video ----------
		Tapjoy.OnVideoStart -= HandleVideoStart;
		Tapjoy.OnVideoError -= HandleVideoError;
		Tapjoy.OnVideoComplete -= HandleVideoComplete;

		// After this, the object no longer holds a reference to the scene's delegate.
		ClearDelegate ();
	}

	/// <summary>
	/// The given object receives every later event until ClearDelegate or OnDisable; passing null
	/// makes the next forwarded event throw NullReferenceException, so use ClearDelegate to reset
	/// instead.
	/// </summary>
	public void SetSceneDelegate (AdvertiseTapjoySceneDelegate delegateObj) {
		_sceneDelegate = delegateObj;
	}

	public void ClearDelegate () {
		_sceneDelegate = _defaultDelegate;
	}
	//---convenient---
    public void SetAPPDataVersion()
    {
		Tapjoy.SetAppDataVersion(Common.GetBinVersion());
}

	public void SetUserID(string userId)
	{
		Tapjoy.SetUserID(userId);
	}

	public void SetUserDataLv(int lv)
	{
        Tapjoy.SetUserLevel(lv);
	}

	public void SetUserFriendCount(int cnt)
	{
        Tapjoy.SetUserFriendCount(cnt);
	}

    //----------

	//---Placement------------------------------------
	public void CreatePlacement(PLACEMENT_TYPE placementType){
		// The enum name becomes the placement name, e.g. PLACEMENT_TYPE.CLEAR_BONUS_VIDEO gives
		// "CLEAR_BONUS_VIDEO".
		string name = placementType.ToString();
		DebugLogger.Log("tapjoy", " +*+*+*+*+ CreatePlacement +*+*+*+  :" + name);
        _lastPlacement = TJPlacement.CreatePlacement(name);
		// The request starts at once; its result arrives later through
		// HandlePlacementRequestSuccess or HandlePlacementRequestFailure, and ready content
		// through HandlePlacementContentReady, all forwarded to the scene delegate.
		_lastPlacement.RequestContent();
	}
	/// <summary>
	/// Returns true only when ShowContent was called; it returns false without showing anything if
	/// the last placement has no content or the content is not ready yet. CreatePlacement must have
	/// run first, since _lastPlacement is otherwise null.
	/// </summary>
	public bool ShowContents(){
		DebugLogger.Log ("tapjoy", " +*+*+*+*+ ShowContents +*+*+*+");
		if (_lastPlacement.IsContentAvailable ()) {
			DebugLogger.Log ("tapjoy", " +*+*+*+*+ IsContentAvailable +*+*+*+");
		} else {
			DebugLogger.Log ("tapjoy", " +*+*+*+*+ Not IsContentAvailable +*+*+*+");
			return false;
		}
		// Both checks must pass; a false from either leaves the content unshown, so the caller can
		// poll again later.
		if (_lastPlacement.IsContentReady ()) {
			DebugLogger.Log ("tapjoy", " +*+*+*+*+ IsContentReady +*+*+*+");
		} else {
			DebugLogger.Log ("tapjoy", " +*+*+*+*+ Not IsContentReady +*+*+*+");
			return false;
		}
		_lastPlacement.ShowContent ();
        return true;
	}
	//---Track---------------------------------------
	public void TrackPurchase(string ProductID,int price)
	{
		// The integer price is widened to double and always labelled JPY, e.g. price 480 is
		// reported as 480.0 JPY; the last argument is passed as null.
		Tapjoy.TrackPurchase(ProductID, "JPY", (double)price, null );
	}

    //ゲーム内のイベント収集機能
    // イベントはアプリ内で発生するあらゆる行動を含みます。日時、天気、ゲームの進行状況、プレイ結果、何かのアクション、ソーシャル関連
    //追跡に最大2000のイベントカテゴリーを設定でき、一つのカテゴリーのそれぞれに対して、最大40000のイベント名を収集できます。
    //Tapjoyで収集したイベントはアプローチでの変数として扱うことを可能にし、必要な行動を促す非常にパワフルなCRMツールの使用を実現します。
    public void TrackEvent(string category, string name, int value = 1)
    {
		DebugLogger.Log("tapjoy", " +*+**+**+**+*+*+*+*+* "+System.Environment.NewLine + "TrackEvent"+ System.Environment.NewLine + "+*+*+*+*+*+*+**+*+*+*+*+*+");
        Tapjoy.TrackEvent(category, name, value);
    }

	//-------------
	//---Delegate---
	
	private void HandleOnConnectSuccess () {
		DebugLogger.Log("tapjoy", " +*+**+**+**+*+*+*+*+* "+System.Environment.NewLine + "HandleOnConnectSuccess"+ System.Environment.NewLine + "+*+*+*+*+*+*+**+*+*+*+*+*+");
		// Every successful connect requests the APP_LAUNCH placement, which then becomes
		// _lastPlacement, so a ShowContents right after startup targets launch content until
		// another placement is created.
		CreatePlacement(PLACEMENT_TYPE.APP_LAUNCH);
		_isEndInit = true;
	}
	private void HandleOnConnectFailure () {
		DebugLogger.Log("tapjoy", " +*+**+**+**+*+*+*+*+* "+System.Environment.NewLine + "HandleOnConnectFailure"+ System.Environment.NewLine + "+*+*+*+*+*+*+**+*+*+*+*+*+");
		// Failure also marks the end of startup so waiting code does not hang; no placement is
		// created, so _lastPlacement keeps its earlier value, which is null on a first connect.
		_isEndInit = true;
	}
	public void HandleShowOffers () {
		DebugLogger.Log ("tapjoy", "C#: HandleShowOffers");
		_sceneDelegate.HandleShowOffers ();
	}

	public void HandleShowOffersFailure (string error) {
		DebugLogger.Log("tapjoy", "C#: HandleShowOffersFailure: " + error);
		_sceneDelegate.HandleShowOffersFailure (error);
	}

	#region Placement (Direct Play) ----------------
	/// <summary>
	/// Every forwarding handler follows this shape: log with the placement name, then call the
	/// delegate current at the moment the event fires, so swapping delegates redirects only later
	/// events.
	/// </summary>
	public void HandlePlacementRequestSuccess (TJPlacement placement){
		DebugLogger.Log("tapjoy", "Tapjoy : HandlePlacementRequestSuccess : " + placement.GetName ());
		_sceneDelegate.HandlePlacementRequestSuccess (placement);
	}

	public void HandlePlacementRequestFailure (TJPlacement placement, string error){
		DebugLogger.Log("tapjoy", "Tapjoy : HandlePlacementRequestFailure : " + placement.GetName () + " : " + error);
		_sceneDelegate.HandlePlacementRequestFailure (placement, error);
	}

	public void HandlePlacementContentReady (TJPlacement placement){
		DebugLogger.Log("tapjoy", "Tapjoy : HandlePlacementContentReady : " + placement.GetName ());
		_sceneDelegate.HandlePlacementContentReady (placement);
	}

	public void HandlePlacementContentShow (TJPlacement placement){
		DebugLogger.Log("tapjoy", "Tapjoy : HandlePlacementContentShow : " + placement.GetName ());
		_sceneDelegate.HandlePlacementContentShow (placement);
	}

	public void HandlePlacementContentDismiss (TJPlacement placement){
		DebugLogger.Log("tapjoy", "Tapjoy : HandlePlacementContentDismiss : " + placement.GetName ());
		_sceneDelegate.HandlePlacementContentDismiss (placement);
	}

	/// <summary>
	/// Completed is called right after the delegate returns, whatever the delegate did, so any work
	/// on the request has to finish inside HandleOnPurchaseRequest.
	/// </summary>
	private void HandleOnPurchaseRequest (TJPlacement placement, TJActionRequest request, string productId){
		DebugLogger.Log("tapjoy", "Tapjoy : HandleOnPurchaseRequest : " + placement.GetName ()  + " : "+productId);
		_sceneDelegate.HandleOnPurchaseRequest (placement, request, productId);
		request.Completed ();
	}

	private void HandleOnRewardRequest (TJPlacement placement, TJActionRequest request, string itemId, int quantity){
		DebugLogger.Log("tapjoy", "Tapjoy : HandleOnPurchaseRequest : " + placement.GetName ()  + "  itemId: " + itemId  + " quantity:" + quantity.ToString());
		_sceneDelegate.HandleOnRewardRequest (placement, request, itemId, quantity);
		// As with purchases, the reward request is completed as soon as the delegate returns.
		request.Completed ();
	}
	#endregion

	#region Currency -------------------------------
	// call this method to receive notification when currency is awarded to user
	public void HandleAwardCurrencyResponse (string currencyName, int balance){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleAwardCurrencySucceeded: currencyName: " + currencyName + ", balance: " + balance);
		_sceneDelegate.HandleAwardCurrencyResponse (currencyName, balance);
	}

	// call this method to retrieve notification of AwardCurrency request failure.
	public void HandleAwardCurrencyResponseFailure(string error){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleAwardCurrencyResponseFailure: " + error);
		_sceneDelegate.HandleAwardCurrencyResponseFailure (error);
	}

	// call this method to receive balance when requesting currency balance
	public void HandleGetCurrencyBalanceResponse (string currencyName, int balance) {
		DebugLogger.Log("tapjoy", "Tapjoy: HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);
		_sceneDelegate.HandleGetCurrencyBalanceResponse (currencyName, balance);
	}

	// call this method to retrieve notification of GetCurrencyBalance request failure.
	public void HandleGetCurrencyBalanceResponseFailure (string error){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleGetCurrencyBalanceResponseFailure: " + error);
		_sceneDelegate.HandleGetCurrencyBalanceResponseFailure (error);
	}

	// call this method to receive balance when currency is spent from user
	public void HandleSpendCurrencyResponse (string currencyName, int balance){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);
		_sceneDelegate.HandleSpendCurrencyResponse (currencyName, balance);
	}

	//retrieve notification of SpendCurrency request failure.
	public void HandleSpendCurrencyResponseFailure (string error){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleSpendCurrencyResponseFailure: " + error);
		_sceneDelegate.HandleSpendCurrencyResponseFailure (error);
	}

	public void HandleEarnedCurrency (string currencyName, int amount){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount );
		_sceneDelegate.HandleEarnedCurrency (currencyName, amount);
		Tapjoy.ShowDefaultEarnedCurrencyAlert ();
	}
	#endregion


	#region Video ----------------------------------
	public void HandleVideoStart () {
		DebugLogger.Log("tapjoy", "Tapjoy: HandleVideoStarted");
		_sceneDelegate.HandleVideoStart ();
	}

	public void HandleVideoError (string status){
		DebugLogger.Log("tapjoy", "Tapjoy: HandleVideoError, status: " + status);
		_sceneDelegate.HandleVideoError (status);
	}

	public void HandleVideoComplete () {
		DebugLogger.Log("tapjoy", "Tapjoy: HandleVideoComplete");
        // TapjoyClearBonusDelegate relies on this call to learn that the video was watched to the
        // end before dismissal.
        _sceneDelegate.HandleVideoComplete ();
	}
	#endregion
}
