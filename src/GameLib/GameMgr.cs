/*
 * Holds the single process-wide game manager, created lazily by GetInstance, which owns a
 * persistent system GameObject carrying the coroutine host, memory allocator and purchaser
 * components. StartupGame drives boot: it starts the install step once, waits for Tapjoy to finish
 * initialising, then runs ExeLogin, which creates or fetches the user over HTTP and fills the
 * UserData singleton. GameMgr is not a MonoBehaviour, so the coroutines it starts itself run on
 * GameMgrMonoBehaviour. A reference-counted loading panel is shown and hidden through
 * LoadingPanelMgr. InitPurchaserCoroutine registers shop items with Unity IAP and waits for the
 * store callback before finishing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using GameLib;
using UnityEngine.Purchasing;

namespace GameLib
{
	/// <summary>
	/// ゲームオブジェクトを管理するシステム
	/// </summary>
	internal class GameMgr
	{
		const string PANEL_KEY_LOADING = "loading";

		/// <summary>
		/// Null until the first GetInstance call and not cleared anywhere in this class, so one
		/// instance and one system GameObject live for the whole run.
		/// </summary>
		protected static GameMgr    s_instance = null;                      //!< シングルトン

		protected GameObject            _sys_game_obj;                      //!< システム用ゲームオブジェクト（音やUIの管理を行う）

		/// <summary>
		/// Hosts the coroutines GameMgr starts itself, such as the login HTTP requests, because a
		/// plain class cannot call StartCoroutine.
		/// </summary>
		protected GameMgrMonoBehaviour  _sys_mono_behaviour;                //!< 自分がMonoBehaviourを継承しないので、代理でコルーチンを走らせる本体

		protected AllocMem              _sys_alloc_mem;                     //!< メモリ確保システム

		private Purchaser _purchaser;

		/// <summary>
		/// Null until the store reports initialisation through callbackPurchaserOnInitialized.
		/// </summary>
		private ProductCollection		_productCollection;     //! 課金タイプを取得してくる

		public AllocMem SysAllocMem { get { return _sys_alloc_mem; } }
		public Purchaser Purchaser {
			get {
				return _purchaser;
			}
		}

		public ProductCollection	ProductCollection {
			get {
				return _productCollection;
			}
		}
		/// <summary>
		/// Set only by callbackPurchaserOnInitialized; InitPurchaserCoroutine polls it each frame
		/// and skips all setup once it is true.
		/// </summary>
		private bool				_isPurchaserInitialized;

		LoadingPanelMgr _loadingPanelMgr = new LoadingPanelMgr();

		/// <summary>
		/// HTTP通信再開フラグのプロパティ
		/// </summary>
		public bool IsAllowResumeHttpRequest
		{
			get {
				// Reads false until GameMgrMonoBehaviour.Start has run, because the auto-property
				// starts at its default value.
				return _sys_mono_behaviour.IsAllowResumeHttpRequest;
			}
			set {
				_sys_mono_behaviour.IsAllowResumeHttpRequest = value;
			}
		}

		/**
		 * @fn		GameMgr GetInstance()
		 * @brief	インスタンス取得
		 * @ret		GameMgr		自分のインスタンス
		 */
		static public GameMgr GetInstance()
		{
			// The first call builds the instance and runs Startup on it, so every caller gets a
			// manager whose system object and components already exist.
			if (s_instance == null) {

				s_instance = new GameMgr();
				s_instance.Startup();
			}

			return s_instance;
		}

		protected bool				_is_startup_ok;

		protected bool				_is_install_end_func_ok;

		protected bool				_is_user_check_cmp;

		/**
		 * @fn		void Startup()
		 * @brief	起動
		 * @ret		void		
		 */
		protected void Startup()
		{
			// ゲームオブジェクトの用意
			if (_sys_game_obj == null) {

				// The null check means a repeated Startup only re-registers the loading prefab,
				// which addOriginalObject ignores for a key it already holds.
				_sys_game_obj = new GameObject("sys:" + typeof(GameMgr).Name);

				// Keeps the system object, and every child attached through AddChildGameObj, alive
				// across scene loads.
				GameObject.DontDestroyOnLoad(_sys_game_obj);

				_sys_mono_behaviour		= _sys_game_obj.AddComponent<GameMgrMonoBehaviour>();
				_sys_alloc_mem			= _sys_game_obj.AddComponent<AllocMem>();
				_purchaser = _sys_game_obj.AddComponent<Purchaser>();
			}

			// Registers the prefab under the loading key only; nothing is instantiated until
			// StartLoadingPanel.
			_loadingPanelMgr.addOriginalObject(PANEL_KEY_LOADING, Resources.Load<GameObject>("Prefabs/LoadHttp"));
		}

		public bool IsLoadingPanel() {
			// True only while a panel instance exists, that is from the first StartLoadingPanel
			// until a release brings its count to zero.
			if (_loadingPanelMgr.getInstanceObject(PANEL_KEY_LOADING) != null) {
				return true;
			}
			return false;
		}

		public void StartLoadingPanel() {
			// Reference-counted: each call adds one user of the same panel instance. For example,
			// two starts and one normal EndLoadingPanel leave the panel up with a count of 1; the
			// second end destroys it.
			_loadingPanelMgr.createObj(PANEL_KEY_LOADING);
		}

		public void EndLoadingPanel(bool forceFlg = false) {
			if (forceFlg) {
				// Destroys the panel no matter how many starts are outstanding and resets its
				// count to zero.
				_loadingPanelMgr.releaseObjFromKeyForce(PANEL_KEY_LOADING);
			} else {
				_loadingPanelMgr.releaseObjFromKey(PANEL_KEY_LOADING);
			}
		}

		/// <summary>
		/// Does nothing until the caller runs it with StartCoroutine; it then hides the panel after
		/// wait seconds of scaled game time.
		/// </summary>
		public IEnumerator EndLoadingPanel(float wait, bool forceFlg = false) {
			yield return new WaitForSeconds(wait);
			EndLoadingPanel(forceFlg);
		}

	
		/// <summary>
		/// システムオブジェクト下にゲームオブジェクトを追加する
		/// </summary>
		/// <param name="obj">追加するゲームオブジェクトのインスタンス</param>
		protected void AddChildGameObj(GameObject obj)
		{
			// Called while obj is still a scene root, because Unity applies DontDestroyOnLoad only
			// to root objects; after reparenting it persists along with the system object.
			GameObject.DontDestroyOnLoad(obj);

			obj.transform.SetParent(_sys_game_obj.transform);
		}

		/// <summary>
		/// 変数上管理するゲームオブジェクトを作成
		/// </summary>
		/// <param name="org_obj">INSTANCEのもとになるゲームオブジェクト</param>
		/// <returns>作成されたゲームオブジェクト</returns>
		public GameObject CreateSysObj(GameObject org_obj)
		{
			GameObject obj = GameObject.Instantiate(org_obj);

			AddChildGameObj(obj);

			return obj;
		}

		/// <summary>
		/// 変数上管理するゲームオブジェクトを作成
		/// </summary>
		/// <param name="obj_name">ゲームオブジェクトの名前</param>
		/// <returns>作成されたゲームオブジェクト</returns>
		public GameObject CreateSysObj(string obj_name)
		{
			GameObject obj = new GameObject(obj_name);

			AddChildGameObj(obj);

			return obj;
		}

		/// <summary>
		/// 変数上管理するゲームオブジェクトを削除
		/// </summary>
		/// <param name="obj">INSTANCEのもとになるゲームオブジェクト</param>
		public void DeleteSysObj(GameObject obj)
		{
			// Unity destroys the object at the end of the current frame, not immediately.
			GameObject.Destroy(obj);
		}


		/// <summary>
		/// Defaults to 0, so IsUnitTestStart reports true until SetUnitTestState(1) is called.
		/// </summary>
		private static				int _unitTestStartState;

		/// <summary>
		/// 初期化が完了したか、テストだったらしないかを渡す
		/// </summary>
		/// <param name="state">1:テスト 0:製品</param>
		public static void SetUnitTestState( int state )
		{
			_unitTestStartState = state;
		}

		/// <summary>
		/// シングルトンを使用する際はこれを通して判定をする
		/// </summary>
		/// <returns>true:SetUnitTestStateで1以外が入っている場合</returns>
		public static bool IsUnitTestStart()
		{
			// Any value other than 1 counts as product mode; for example, both 0 and 2 return
			// true.
			if (_unitTestStartState != 1) {
				return true;
			}
			return false;
		}

		public IEnumerator StartupGame()
		{
			// インストール検査
			InstallMgr	inst_mgr	= SingletonMonoBehaviour<InstallMgr>.GetInstance();

			// Runs only on the first boot of the process: StartInstall moves InstallMgr out of
			// NONE, and ResetSystem does not touch InstallMgr, so later restarts go straight to
			// the login check.
			if (!inst_mgr.IsInstallStart()) {
				// Cleared before StartInstall; ExeInstall has no yield before its assignment, so
				// it sets the version again within the StartInstall call.
				HttpRequest.ServerVersion = string.Empty;
				inst_mgr.StartInstall();

				AdvertiseTapjoy tapjoyObj = AdvertiseTapjoy.GetInstance();
				// Polls once per frame with no timeout, logging each time, so boot stalls here
				// until Tapjoy reports IsEndInit.
				while (!tapjoyObj.IsEndInit) {
					DebugLogger.Log("tapjoyObj isEndInit:" + (tapjoyObj.IsEndInit ? 1 : 0));
					yield return null;
				}
				DebugLogger.Log("tapjoyObj isEndInit:" + (tapjoyObj.IsEndInit ? 1 : 0));
			}

			// Yielding the started coroutine suspends StartupGame until ExeLogin has finished, so
			// user data is filled in before startup is marked done.
			if (!_is_user_check_cmp) {

				// ユーザチェック起動
				yield return _sys_mono_behaviour.StartCoroutine(ExeLogin());
			}

			// 初期化終了チェック
			while (!_is_user_check_cmp) {

				// Ends without setting _is_startup_ok while the login flag is still false, so
				// IsStartupGame keeps returning false.
				yield break;
			}

			// IsStartupGame reports true from here until ResetSystem.
			_is_startup_ok	= true;
			yield return null;
		}
	
		protected IEnumerator ExeLogin()
		{
			// Cleared first, so during a re-run the login reads as incomplete until the new
			// response has been applied.
			_is_user_check_cmp = false;
			UserData userData = Singleton<UserData>.GetInstance();
			// A UserId of -1 means there is no account yet: the create API registers one and also
			// returns the encryption key and IV. Otherwise the info API refreshes the existing
			// user and leaves the stored key and IV as they are.
			if (userData.UserId == -1) {
				UserCreateApi userCreateApi = new UserCreateApi();
				userCreateApi.Startup();
				userCreateApi.Request = new UserCreateApi.UserCreateRequest();
				userCreateApi.Request.systemLanguage = (int)Application.systemLanguage;

				// The request runs on the host MonoBehaviour; the loop below polls IsHttpCmp once
				// per frame, with no timeout, before Response is read.
				_sys_mono_behaviour.StartCoroutine(userCreateApi.RequestStart());

				while (true) {
					if (userCreateApi.IsHttpCmp == true) {
						break;
					}
					yield return null;
				}
				userData.UserId = userCreateApi.Response.userId;
				userData.UserName = userCreateApi.Response.userName;
				userData.CryptKey = userCreateApi.Response.key;
				userData.CryptIv = userCreateApi.Response.iv;
				userData.Gold = userCreateApi.Response.gold;
				userData.FreeIngot = userCreateApi.Response.freeIngot;
				userData.Ingot = userCreateApi.Response.ingot;
				userData.AgeType = userCreateApi.Response.ageType;
				userData.setGameLvData(userCreateApi.Response.selectGameLv, userCreateApi.Response.gameLvs);
				userData.setCarData(userCreateApi.Response.selectCarId, userCreateApi.Response.cars);

				BannerManager banner_manager = SingletonMonoBehaviour<BannerManager>.GetInstance();
				banner_manager.SetBannerResponse(userCreateApi.Response.banners);
			} else {
				UserInfoApi userInfoApi = new UserInfoApi();
				userInfoApi.Startup();
				userInfoApi.Request = new UserInfoApi.UserInfoRequest();
				userInfoApi.Request.systemLanguage = (int)Application.systemLanguage;

				_sys_mono_behaviour.StartCoroutine(userInfoApi.RequestStart());
				
				while (true) {
					if (userInfoApi.IsHttpCmp == true) {
						break;
					}
					yield return null;
				}
				userData.UserId = userInfoApi.Response.userId;
				userData.UserName = userInfoApi.Response.userName;
				userData.Gold = userInfoApi.Response.gold;
				userData.FreeIngot = userInfoApi.Response.freeIngot;
				userData.Ingot = userInfoApi.Response.ingot;
				userData.AgeType = userInfoApi.Response.ageType;
				userData.setGameLvData(userInfoApi.Response.selectGameLv, userInfoApi.Response.gameLvs);
				userData.setCarData(userInfoApi.Response.selectCarId, userInfoApi.Response.cars);

				BannerManager banner_manager = SingletonMonoBehaviour<BannerManager>.GetInstance();
				banner_manager.SetBannerResponse(userInfoApi.Response.banners);
			}

			// Runs after either branch, so Tapjoy is given the user id just stored, whether the
			// user is new or existing.
			AdvertiseTapjoy tapjoyObj = AdvertiseTapjoy.GetInstance();
			tapjoyObj.SetAPPDataVersion();
			tapjoyObj.SetUserID(userData.UserId.ToString());
			tapjoyObj.SetUserDataLv(14);
			// Set last, after all user fields and Tapjoy calls, so the check in StartupGame passes
			// only once everything above is done.
			_is_user_check_cmp = true;
			yield break;
		}

		public IEnumerator InitPurchaserCoroutine(ShopListApi.ShopListResponse response, PurchaserListener.CallbackProcessPurchase callback = null) {

			// Products are registered and InitIAP is called only once per process; later calls end
			// at once and ignore the new response and callback.
			if (!_isPurchaserInitialized) {
				_purchaser.SetGooglePublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");
				string storeName = "GooglePlay";
				foreach (ShopListApi.ShopListResponse.ItemInfo item in response.items) {
					// Items without a store product id are skipped, so they never reach the store
					// catalogue.
					if (item.storeProductId == string.Empty) { continue; }
					// Each item maps its store product id to the GooglePlay store only and is
					// registered as a consumable under its own productId.
					IDs ids = new IDs
					{
						{ item.storeProductId, new string[] { storeName } },
					};
					ProductData productData = new ProductData(item.productId, ProductType.Consumable, ids);
					_purchaser.AddProduct(productData);
				}
				// The initialise callback is set before InitIAP so that the flag polled below gets
				// raised.
				_purchaser.SetCallbackOnInitialized(callbackPurchaserOnInitialized);
				if (callback != null) {
					_purchaser.SetCallbackProcessPurchase(callback);
				}
				// The payload is the user id read from UserData, so this relies on ExeLogin having
				// already stored the logged-in id.
				_purchaser.SetPayload(Singleton<UserData>.GetInstance().UserId.ToString());
				_purchaser.InitIAP();

				// Waits one frame at a time until callbackPurchaserOnInitialized runs; no other
				// path ends this loop.
				while (!_isPurchaserInitialized) {
					yield return null;
				}
			} else {
				yield break;
			}

		}

		private void callbackPurchaserOnInitialized(IStoreController controller, IExtensionProvider extensions) {

			// 課金タイプを取得

			_productCollection = controller.products;
			// Logs each product's availability, ids, type, receipt and localised store metadata;
			// only the flag set after the loop changes state.
			int num = _productCollection.all.Length;
			for (int i = 0; i < num; i++) {
				Product product = _productCollection.all[i];
				StringBuilder builder = new StringBuilder();
				builder.Append("availableToPurchase=" + product.availableToPurchase);
				builder.Append("\ndefinition.id=" + product.definition.id);
				builder.Append("\ndefinition.storeSpecificId=" + product.definition.storeSpecificId);
				builder.Append("\ndefinition.type=" + product.definition.type);
				builder.Append("\nhasReceipt=" + product.hasReceipt);
				builder.Append("\nmetadata.isoCurrencyCode=" + product.metadata.isoCurrencyCode);
				builder.Append("\nmetadata.localizedDescription=" + product.metadata.localizedDescription);
				builder.Append("\nmetadata.localizedPrice=" + product.metadata.localizedPrice);
				builder.Append("\nmetadata.localizedPriceString=" + product.metadata.localizedPriceString);
				builder.Append("\nmetadata.localizedTitle=" + product.metadata.localizedTitle);
				builder.Append("\nreceipt=" + product.receipt);
				builder.Append("\ntransactionID=" + product.transactionID);
				DebugLogger.Log("ProductCollection:\n" + builder.ToString());
			}

			// Raised last, after _productCollection is stored, so code released by this flag sees
			// the collection.
			_isPurchaserInitialized = true;
		}

		public bool IsStartupGame()
		{
			if (!_is_startup_ok) {
				return false;
			}
			return true;
		}

		public void ResetSystem()
		{
			// Clearing these makes the next StartupGame run ExeLogin again and keeps IsStartupGame
			// false until it finishes.
			_is_startup_ok	= false;
			_is_install_end_func_ok	= false;
			_is_user_check_cmp	= false;
			// Also clears the HTTP sync state and the server version, which the install step sets
			// again only on a first boot.
			HttpRequest.SystemSyncFlagReset();
			HttpRequest.ServerVersion = string.Empty;
		}
	}

	/// <summary>
	/// Component added to the system GameObject so that GameMgr has a MonoBehaviour to run
	/// coroutines on and to hold the HTTP resume flag.
	/// </summary>
	public class GameMgrMonoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// HTTP通信再開フラグのプロパティ
		/// </summary>
		public bool IsAllowResumeHttpRequest
		{
			get;
			set;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			// Resume is allowed by default once the component starts; before that, the flag reads
			// false.
			IsAllowResumeHttpRequest = true;
			// The System tag must be defined in the project's tag list, or Unity throws on this
			// assignment.
			this.gameObject.tag = "System";
		}
		/// <summary>
		/// ポーズ状態が切り替わるときに呼ばれます
		/// </summary>
		/// <param name="pauseStatus">Pause status.</param>
		public void OnApplicationpause(bool pauseStatus)
		{
		}
	}
}
