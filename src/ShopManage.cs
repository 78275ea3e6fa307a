/*
 * Drives the shop scene from startup to display. Start gathers the shared singletons, hands this
 * component to the loaders and asks the local database to check its version. The check's callback
 * starts getSceneData, which waits for user data, fetches the shop list and store connection
 * unless the user must still confirm their age, loads text and queues the scene images.
 * checkLoadAllEnd polls the loader each frame until every image is in, prepares banners, merges
 * downloaded and bundled sprites, slices the window textures and opens either the age confirmation
 * view or the shop list. Purchase results and balance changes come back through OnPurchase and the
 * update methods, which rebuild the gold and ingot labels.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;
using GameLib;
using UI;

public class ShopManage : MonoBehaviourCustom {
	/// <summary>
	/// Found by name in Start; it is the parent of the gold and ingot group that startShopItemView
	/// creates.
	/// </summary>
	private GameObject _canvasObj;
	/// <summary>
	/// The inspector object whose ShopNavigationViewController replaces the serialized
	/// _navigationController in Start; it is only activated once the shop list is shown.
	/// </summary>
	[SerializeField]
	private GameObject _navigationControllerObj;
	public Camera mainCamera; // UIカメラ

	[SerializeField]
	private ShopAgeConfirmView _shopAgeConfirmView;	// ショップ年齢確認画面
	[SerializeField]
	private ShopNavigationViewController _navigationController;
	[SerializeField]
	private ShopItemView _shopItemView;
	/// <summary>
	/// Scene loader used both to report load errors and to end the loading screen.
	/// </summary>
	private LoadScene _loadScene;

	// データ制御
	private DataLoaderMgr _dataLoaderMgr;   							// データ取得管理
	private LocalFileManage _localFileMgr;  							// ローカルデータ管理
	private LocalDataBase _localDataBase;	 							// ローカルデータベース管理
	private StockImageData _stockImageData; 							// ダウンロードしたイメージ保持データ
	private TextData _textData;											// テキストデータ
	private UserData _userData;											// ユーザデータ
	private ShopData _shopData;											// ショップデータ

	// プレファブ参照用
	public GameObject goldControlPrefab = null;		// 発掘ゴールド・インゴッドアイコン群プレファブ

	// ロード管理
	private Dictionary<string, object>	_loadSpriteList = null; // スプライトデータ保持用のリスト
	/// <summary>
	/// Both lists stay null until loadAllEndSetting runs, so the sprite and texture lookups in this
	/// class only work after every image has loaded.
	/// </summary>
	private Dictionary<string, object>	_loadTextureList = null; // テクスチャデータ保持用のリスト

	// ウィンドウ用のスライス画像
	private List<Sprite> _windowBack;
	/// <summary>
	/// Filled by settingImage. The age window parts come from a bundled texture and the others from
	/// downloaded textures.
	/// </summary>
	private List<Sprite> _windowAgeBack;
	private List<Sprite> _windowCell;
	private List<Sprite> _windowPrice;

	public GameObject CanvasObj { get { return _canvasObj; } }
	public ShopItemView ShopItemView { get { return _shopItemView; } }
	public DataLoaderMgr DataLoaderMgr { get { return _dataLoaderMgr; } }
	public LocalFileManage LocalFileMgr { get { return _localFileMgr; } }
	public TextData TextData { get { return _textData; } }
	public UserData UserData { get { return _userData; } }
	public ShopData ShopData { get { return _shopData; } }
	public Dictionary<string, object> LoadSpriteList { get { return _loadSpriteList; } }
	public Dictionary<string, object> LoadTextureList { get { return _loadTextureList; } }
	public List<Sprite> WindowBack { get { return _windowBack; } set { _windowBack = value; } }
	public List<Sprite> WindowAgeBack { get { return _windowAgeBack; } set { _windowAgeBack = value; } }
	public List<Sprite> WindowCell { get { return _windowCell; } set { _windowCell = value; } }
	public List<Sprite> WindowPrice { get { return _windowPrice; } set { _windowPrice = value; } }

	/// <summary>
	/// Set from the shop list response: true only when displayTapjoy equals FreeDisplay.
	/// </summary>
	private bool _isFreeGoldGet = false;
	/// <summary>
	/// Holds the integer isBoost value from the shop list response and is passed on with the ingot
	/// total after each purchase.
	/// </summary>
	private int _isBoost = 0;

	public bool IsFreeGoldGet { get { return _isFreeGoldGet; } }
	public int IsBoost { get { return _isBoost; } set { _isBoost = value; } }

	// ゴールドとインゴッドのデータ表示のためのアイコンラベル
	private Text _goldLabel;
	/// <summary>
	/// References captured by setGoldAndIngotControlData each time the group is rebuilt;
	/// changeGoldLabelMainAndSub moves text between the main and sub labels.
	/// </summary>
	private Text _goldSubLabel;
	private Text _ingotLabel;
	private Text _ingotSubLabel;

	/// <summary>
	/// startSetting runs first. The age view is then hidden so it cannot appear before the age
	/// check decides which view to open. The loaders receive this component through setup before
	/// the database check starts.
	/// </summary>
	void Start() {
		startSetting ();

		_canvasObj = Common.getGameObject("Canvas");
		_navigationController = _navigationControllerObj.GetComponent<ShopNavigationViewController>();
		_shopAgeConfirmView.gameObject.SetActive(false);	// hidden in the scene until startShopAgeConfirmView
		_loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();

		// データ制御
		_dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();
		_localFileMgr = Singleton<LocalFileManage>.GetInstance();
		_localDataBase = Singleton<LocalDataBase>.GetInstance();
		_stockImageData = Singleton<StockImageData>.GetInstance();
		_textData = Singleton<TextData>.GetInstance();
		_userData = Singleton<UserData>.GetInstance();
		_shopData = Singleton<ShopData>.GetInstance();

		_dataLoaderMgr.setup(this);
		_localFileMgr.setup(this);

		// ローカルデータベースチェック
		_localDataBase.setup(this);
		// The rest of loading continues in checkEndCb once the check reports its result.
		_localDataBase.checkVersionAndUpdate(checkEndCb);
	}

	// ローカルベースチェック終了
	private void checkEndCb(LocalDataBase.ResultCode code)
	{
		Debug.Log("ローカルデータベースチェック終了。\ncode：" + code);
		// Only a matching hash or a fresh download counts as usable. Any other result is reported
		// as a load error.
		if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
		{
			// Only this branch continues loading; a failed check never reaches getSceneData.
			StartCoroutine(getSceneData());
		}
		else
		{
			Debug.LogError("ローカルデータベースのダウンロードに失敗");
			// The error is reported with a null argument and nothing further is loaded.
			_loadScene.loadError(null);
		}
	}

	/// <summary>
	/// Waits frame by frame for user data, because the shop list request and the choice of view
	/// both depend on AgeType. A user at CONFIRM_AGE skips the shop list and store setup here, and
	/// settingImage later opens the age confirmation view for them.
	/// </summary>
	private IEnumerator getSceneData()
	{
		// ユーザデータ取得
		_userData.checkGetUserData(this);
		while (!_userData.isGetData())
		{
			yield return null;
		}

		if (_userData.AgeType != (int)CommonDefine.EShopAgeType.CONFIRM_AGE)
		{
			// Runs getShopList to completion before any image is requested, so the shop data,
			// purchaser and boost value are set before a view is built.
			yield return getShopList();
		}

		// ローカルデータベースから使用するデータを取得
		accessLocalDb();

		// 使用するイメージのリクエスト送信
		requestImageLoad();

		// Runs as its own coroutine; getSceneData ends as soon as it is started.
		StartCoroutine(checkLoadAllEnd());
	}

	// 全てのイメージデータのロード終了チェック
	IEnumerator checkLoadAllEnd() {
		// Each frame the loader is asked first whether loading ended and only then whether any
		// load failed. A frame where loading has ended therefore counts as success. On failure the
		// coroutine stops without building the scene.
		bool load_end = false;

		do {
			if (_dataLoaderMgr.isLoadingEnd()) {
				load_end = true;
			} else if (_dataLoaderMgr.isFailedLoading()) {
				// 読み込み失敗時のエラー処理
				_loadScene.loadError(null);
				yield break;
			}

			yield return null;
		}
		while (!load_end);

		Debug.Log("全ての読み込みが完了！");

		// バナー表示準備
		var bannerManager = BannerManager.GetInstance();
		// Banner setup finishes before the lists are filled, so startShopItemView can ask whether
		// a banner may be displayed.
		yield return bannerManager.Init();

		// リストにデータをセット
		loadAllEndSetting();

		// ロードシーン終了
		_loadScene.endLoading();
	}

	/// <summary>
	/// 全てのイメージデータのロードが終わった後の設定
	/// </summary>
	private void loadAllEndSetting()
	{   
		// 各スプライトデータを取り出し
		Dictionary<string, object> spriteDataStock = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
		// Both stocks are read only after checkLoadAllEnd has seen loading end. Their keys are the
		// ones given in requestImageLoad.
		Dictionary<string, object> textureDataStock = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

		// リストにセット
		_loadSpriteList = _stockImageData.setLoadSpriteData(spriteDataStock);
		_loadTextureList = _stockImageData.setLoadTextureData(textureDataStock);

		// ローカルで使用するイメージを登録
		_loadSpriteList.Add("shop_ui_button_common_button000", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button000")));
		// Dictionary.Add throws if a key is already present, so these bundled keys must differ
		// from every downloaded sprite key.
		_loadSpriteList.Add("shop_ui_button_common_button001", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")));
		_loadSpriteList.Add("shop_ui_button_common_button002", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button002")));
		// money_bar is the background that setGoldAndIngotControlData reads.
		_loadSpriteList.Add("shop_ui_window_money_bar", Resources.Load<Sprite>(Common.GetResourcesUiWindowPath("money_bar")));

		// 画像設定
		settingImage();
	}

	/// <summary>
	/// ローカルデータベースにアクセスしてデータを取得
	/// </summary>
	private void accessLocalDb()
	{
		// テキストデータを取得
		_textData.saveTextData();
	}

	/// <summary>
	/// 画像付きデータのリクエストを送信
	/// </summary>
	private void requestImageLoad()
	{
		// SpriteType
		Dictionary<string, string> typeSprite = new Dictionary<string, string>{
			{"shop_ui_button_btn_back", "common/button/btn_back"},
			{"shop_ui_button_btn_buy", "common/button/btn_buy"},
			{"shop_ui_button_btn_menu", "common/button/btn_menu"},
			{"shop_ui_button_yaji_hr", "common/button/yaji_hr"},
			{"shop_ui_icon_btn_garge", "common/icon/btn_garge"},
			{"shop_ui_icon_btn_play", "common/icon/btn_play"},
			{"shop_ui_icon_btn_rec00", "common/icon/btn_rec00"},
			{"shop_ui_icon_gold_pay0", "common/icon/shopgold00"},
			{"shop_ui_icon_gold_pay1", "common/icon/shopgold01"},
			{"shop_ui_icon_gold_pay2", "common/icon/shopgold02"},
			{"shop_ui_icon_gold_pay3", "common/icon/shopgold03"},
			{"shop_ui_icon_gold_pay4", "common/icon/shopgold04"},
			{"shop_ui_icon_gold_pay5", "common/icon/shopgold05"},
			{"shop_ui_icon_gold_free1", "common/icon/freegold01"},
			{"shop_ui_icon_coin", "battle/ui/icon/icon_coin00"},
			{"shop_ui_icon_ingot", "common/icon/icon_ingot01"},
		};


		// TextureType
		Dictionary<string, string> typeTexture = new Dictionary<string, string> {
			{"shop_ui_button_9pachi_Button", "common/button/9pachi_Button"},
			{"shop_ui_window_slice_window000", "common/window/slice_window000"},
			{"shop_ui_window_slice_window002", "common/window/slice_window002"},
			{"shop_ui_window_ui_tensen00", "common/window/ui_tensen00"},
			{"shop_ui_window_ui_arc", "common/window/ui_arc00"},
		};

		// Each key names the image in the loader's stock and in later lookups, and its value is
		// turned into a full URL on the image server. Both loops only queue requests;
		// checkLoadAllEnd waits for them.
		foreach (KeyValuePair<string, string> item in typeSprite)
		{
			string url = Common.GetDataImgServerURL(item.Value);
			Dictionary<string, object> addData = setRequestSpriteAddData(item.Key);
			// setRequestSpriteAddData returns null, so every sprite is requested with no extra
			// data.
			_dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, item.Key, url, addData, onEndLoadImage);
		}

		foreach (KeyValuePair<string, string> item in typeTexture)
		{
			string url = Common.GetDataImgServerURL(item.Value);
			// Textures are queued with no extra data and are sliced into window parts after
			// loading.
			_dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, item.Key, url, null, onEndLoadImage);
		}
	}

	/// <summary>
	/// 画像毎に書き出し時の設定を追加する(暫定)
	/// </summary>
	/// <param name="image_name">リクエスト送信する画像の名前.</param>
	private Dictionary<string, object> setRequestSpriteAddData(string image_name)
	{
		// Returns null for every name.
		return null;
	}

	/// <summary>
	/// リクエスト送信したイメージを読み込み終わった際のコールバック
	/// </summary>
	/// <param name="isSuccess">読み込み結果（成功 := true, 失敗 := false).</param>
	/// <param name="type">タイプ.</param>
	/// <param name="url">URL.</param>
	/// <param name="loadingData">読み込んだデータ.</param>
	/// <param name="cbParam">コールバック用パラメータ.</param>
	private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
	{
		// Only successes are logged. Failures are picked up by checkLoadAllEnd through
		// isFailedLoading.
		if (isSuccess)
		{
			Debug.Log("request Success : " + url);
		}
	}

	/// <summary>
	/// シーン内のイメージを設定
	/// </summary>
	private void settingImage()
	{
		// Each lookup expects its key in the texture list, and the indexer throws if it is
		// missing. A stored object that is not a Texture2D becomes null.
		WindowBack = Common.sliceTexture2D(_loadTextureList["shop_ui_window_slice_window000"] as Texture2D, 16, 16, new Vector2(0.5f, 0.5f));
		WindowAgeBack = Common.sliceTexture2D(Resources.Load<Texture2D>("Image/UI/Window/slice_window001"), 16, 16, new Vector2(0.5f, 0.5f));
		WindowCell = Common.sliceTexture2D(_loadTextureList["shop_ui_button_9pachi_Button"] as Texture2D, 18, 32, new Vector2(0.5f,0.5f));
		WindowPrice = Common.sliceTexture2D(_loadTextureList["shop_ui_window_slice_window002"] as Texture2D, 16, 16,  new Vector2(0.5f,0.5f));
		// Same age check as in getSceneData: users who must confirm their age see the confirmation
		// view, and everyone else sees the shop.
		if (_userData.AgeType == (int)CommonDefine.EShopAgeType.CONFIRM_AGE) {
			startShopAgeConfirmView ();
		} else {
			startShopItemView();
		}
	}

	/// <summary>
	/// Does nothing until startShopItemView has created the group. Each call rewrites the
	/// background, icons and values and re-captures the four label references, so the main labels
	/// show the values again and the sub labels are empty.
	/// </summary>
	private void setGoldAndIngotControlData() {
		if (goldControlPrefab == null) return;
		GameObject backObj = Common.getFindGameObject (goldControlPrefab, "Back");
		UIImageFactory.setImageUI (backObj, _loadSpriteList ["shop_ui_window_money_bar"] as Sprite, true);
		// ゴールドラベル
		setGoldAndIngotControlData("Gold",_loadSpriteList["shop_ui_icon_coin"] as Sprite, this.UserData.getGoldSum(),
								   ref _goldLabel, ref _goldSubLabel);
		// インゴット（無料もあり）ラベル
		setGoldAndIngotControlData("Ingot",_loadSpriteList["shop_ui_icon_ingot"] as Sprite, this.UserData.getIngotSum(),
								   ref _ingotLabel, ref _ingotSubLabel);
	}
	
	/// <summary>
	/// Children are found by names built from objectName. For example, "Gold" gives GoldGroup, and
	/// inside it GoldIcon, GoldLabel and GoldSubLabel. The value goes to the main label and the sub
	/// label is cleared. Both references are returned through ref so changeGoldLabelMainAndSub can
	/// swap them.
	/// </summary>
	private void setGoldAndIngotControlData(string objectName, Sprite iconSprite, long objectValue,
											ref Text labelRef, ref Text subLabelRef) {
		GameObject grpObj = Common.getChildGameObject (goldControlPrefab, objectName + "Group");
		GameObject iconObj = Common.getFindGameObject (grpObj, objectName + "Icon");
		GameObject labelObj = Common.getFindGameObject (grpObj, objectName + "Label");
		GameObject labelSubObj = Common.getFindGameObject (grpObj, objectName + "SubLabel");
		// アイコン
		UIImageFactory.setImageUI (iconObj, iconSprite, true);

		// ラベル
		UITextFactory.setTextUI (labelObj, Common.getValueCommaStr(objectValue));
		labelRef = labelObj.GetComponent <Text> ();
		labelRef.font = Common.DEFAULT_FONT;

		// 減らした時のために、どちらも設定しておく
		subLabelRef = labelSubObj.GetComponent <Text> ();
		subLabelRef.font = Common.DEFAULT_FONT;
		subLabelRef.text = string.Empty;
	}
	/// <summary>
	/// Each update writes the new totals into UserData and redraws from getGoldSum and getIngotSum,
	/// not from the arguments directly.
	/// </summary>
	public void updateGoldControlData(long gold) {
		this.UserData.Gold = gold;
		setGoldAndIngotControlData ();
	}
	public void updateIngotControlData(long freeIngot, long ingot) {
		this.UserData.FreeIngot = freeIngot;
		this.UserData.Ingot = ingot;
		setGoldAndIngotControlData ();
	}
	public void updateIngotAndGoldControlData(long freeIngot, long ingot, long gold) {
		this.UserData.FreeIngot = freeIngot;
		this.UserData.Ingot = ingot;
		this.UserData.Gold = gold;
		setGoldAndIngotControlData ();
	}

	/// <summary>
	/// Only the confirmation view is shown; the gold group, navigation bar and banner stay off on
	/// this path.
	/// </summary>
	public void startShopAgeConfirmView()
	{
		_shopAgeConfirmView.Startup();
		_shopAgeConfirmView.gameObject.SetActive(true);
	}

	// ショップ表示
	public void startShopItemView()
	{
		// Creates a single GoldControl instance under the canvas at a fixed position. It must
		// exist before setGoldAndIngotControlData runs, because that method does nothing while
		// goldControlPrefab is null.
		GameObject[] obj = GameObjectFactory.createFromPrefab("GoldControl", "ObjGoldControl", 1, "UI", (int)Layer.UI, _canvasObj.transform, new Vector3(84f, 288f, 0f));
		goldControlPrefab = obj [0];
		setGoldAndIngotControlData ();

		_shopItemView.startup();
		// The item view is pushed as the first stacked view, and the back button gets a bundled
		// image with the SHOP_LABEL_SHOP text.
		_navigationController.Push(_shopItemView);
		_navigationController.IsUpdateBackButtonLabel = false;
		Sprite backButtonSprite = Resources.Load<Sprite>("Image/UI/Button/btn_back");	
		_navigationController.SetBackButton(backButtonSprite, _textData.getTextData("SHOP_LABEL_SHOP"), 18, Color.black);
		_navigationControllerObj.SetActive(true);
		_navigationController.BackButtonObj.SetActive(true);

		// バナー表示
		BannerManager bannerManager = BannerManager.GetInstance ();
		if (bannerManager.CanDisplayBanner ()) {
			bannerManager.DisplayBanner ();
		}

		//アイコンラベルの位置を変更する
		changeGoldLabelMainAndSub();
	}

	// ショップリスト取得処理
	public IEnumerator getShopList() {
		// ショップリスト取得
		ShopListApi shopListApi = new ShopListApi();
		// The request carries the user's AgeType. The loop below polls IsHttpCmp once per frame,
		// with no time limit, until the HTTP call completes.
		shopListApi.Startup();
		shopListApi.Request = new ShopListApi.ShopListRequest();
		shopListApi.Request.ageType = _userData.AgeType;
		StartCoroutine(shopListApi.RequestStart());
		while (true) {
			if (shopListApi.IsHttpCmp) {
				break;
			}
			yield return null;
		}

		// ストアコネクション取得
		GameMgr gameMgr = GameMgr.GetInstance();
		// The purchaser is built from the shop list response. It must finish before its callbacks
		// are set and before ShopData reads the product collection.
		yield return StartCoroutine(gameMgr.InitPurchaserCoroutine(shopListApi.Response, null));

		gameMgr.Purchaser.SetCallbackProcessPurchase(_shopItemView.exeProcessPurchase);	// プロセス購入時のコールバックの設定
		gameMgr.Purchaser.SetShopManage(gameObject.GetComponent<ShopManage>());		// ゲームマネージャに自クラスをセットしておく

		// Shop data combines the server list with the store's products; the free gold and boost
		// values come from the same response.
		_shopData.setShopDataFromShopListResponse(shopListApi.Response, gameMgr.ProductCollection);
		_isFreeGoldGet = shopListApi.Response.displayTapjoy == (int)ShopListApi.ShopListResponse.DisplayTapjoyValue.FreeDisplay ? true : false;
		_shopItemView.purchaseLimitMessage = shopListApi.Response.purchaseLimitMessage;
		_isBoost = shopListApi.Response.isBoost;	//無料特訓の追加
	}

	// プロセス購入終了時
	public IEnumerator OnPurchase(PurchaseEventArgs e) {
		// Sends the purchased product's receipt, ids and AgeType to the server, then waits for the
		// reply the same way getShopList does, polling IsHttpCmp each frame.
		DebugLogger.Log("receipt: " + e.purchasedProduct.receipt);

		// サーバに支払い完了を送る
		StorePurchaseApi api = new StorePurchaseApi();
		api.Startup();
		api.Request = new StorePurchaseApi.StorePurchaseRequest();
		api.Request.receipt = e.purchasedProduct.receipt;
		api.Request.productId = e.purchasedProduct.definition.id;
		api.Request.storeProductId = e.purchasedProduct.definition.storeSpecificId;
		api.Request.ageType = _userData.AgeType;

		StartCoroutine(api.RequestStart());
		while (true) {
			if (api.IsHttpCmp) {
				break;
			}
			yield return null;
		}

		// ボタンの有効化とゴールド数の更新
		_shopItemView.updateActiveShopItemList(api.Response.canPurchaseFlags);
		// The ingot total is free plus paid. For example, freeIngot 30 and ingot 70 give 100,
		// which is passed with IsBoost to refresh which items are active. The labels are then
		// rebuilt from the same two values.
		_shopItemView.UpdateActiveShopItemListFromIngot(api.Response.freeIngot + api.Response.ingot, IsBoost);
		updateIngotControlData(api.Response.freeIngot, api.Response.ingot);

		// 制限メッセージの更新.
		_shopItemView.setPurchaseLimitMessageLabel(api.Response.purchaseLimitMessage);

		// 購入不可ダイアログ表示のため、購入済みフラグをここで格納
		this.ShopData.purchaseNum = api.Response.purchaseNum;

		DebugLogger.Log("PurchaseCoroutine");
	}

	/// <summary>
	/// メイン画面への遷移
	/// </summary>
	public void transitionMainScene()
	{
		// データリセット
		this.DataLoaderMgr.free();
		// Frees the loader and local file data, then requests a collection before the scene
		// change, the same steps the side menu's NextScene takes.
		LocalFileMgr.Free();

		//読込済みのAssetBundle解放
		GC.Collect();

		var loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();
		loadScene.nextScene("Main");
	}

	/// <summary>
	/// GameMgrでの処理を呼ぶ
	/// </summary>
	public void startLoadingPanel()
	{
		GameMgr mgr = GameMgr.GetInstance();
		mgr.StartLoadingPanel();
	}

	/// <summary>
	/// GameMgrでの処理を呼ぶ
	/// </summary>
	public void endLoadingPanel()
	{
		GameMgr mgr = GameMgr.GetInstance();
		// Always passes false to EndLoadingPanel.
		mgr.EndLoadingPanel(false);
	}

	/// <summary>
	/// GameMgrでの処理を呼ぶ
	/// </summary>
	public void isLoadingPanel()
	{
		GameMgr mgr = GameMgr.GetInstance();
		mgr.IsLoadingPanel();
	}

	/// <summary>
	/// アイコンラベル（現在、減少後）の位置をずらす
	/// </summary>
	public void changeGoldLabelMainAndSub() {
		// Whichever of the main or sub label holds text hands it to the other and is then cleared.
		// The gold main label decides for both pairs, so the ingot pair is swapped the same way.
		// Right after a rebuild the main label holds the value, so one call moves it into the sub
		// label and empties the main label.
		if (_goldLabel.text == string.Empty) {
			_goldLabel.text = _goldSubLabel.text;
			_goldSubLabel.text = string.Empty;
			_ingotLabel.text = _ingotSubLabel.text;
			_ingotSubLabel.text = string.Empty;
		} else {
			_goldSubLabel.text = _goldLabel.text;
			_goldLabel.text = string.Empty;
			_ingotSubLabel.text = _ingotLabel.text;
			_ingotLabel.text = string.Empty;
		}
	}
}
