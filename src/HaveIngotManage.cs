/*
 * Drives loading of the held-gold screen. Start gathers the singleton services, sets them up with
 * this component and asks the local database to check its version. The callback either reports a
 * load error or starts a coroutine chain: wait for user data, save text data, request one sprite
 * and one texture from the image server, then poll the loader each frame until loading ends or
 * fails. On completion it caches the loaded sprite and texture dictionaries, builds the navigation
 * bar arc and window slices, starts and pushes HaveIngotView, styles the back button and ends the
 * loading screen. LoadSpriteList, LoadTextureList and WindowBack stay null until that point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;

public class HaveIngotManage : MonoBehaviourCustom {
	[SerializeField]
	private GameObject _navigationControllerObj;

	[SerializeField]
	private Camera _mainCamera;

	[SerializeField]
	private HaveIngotNavigationViewController _navigationController;

	[SerializeField]
	private HaveIngotView _haveIngotView;

	private LoadScene _loadScene = null;
	private DataLoaderMgr _dataLoaderMgr = null;
	private LocalFileManage _localFileMgr = null;
	private LocalDataBase _localDataBase = null;
	private StockImageData _stockImageData = null;
	private TextData _textData = null;
	private UserData _userData = null;

	private Dictionary<string, object> _loadSpriteList = null;
	private Dictionary<string, object> _loadTextureList = null;

	private List<Sprite> _windowBack = null;

	/*! Getter */
	public DataLoaderMgr DataLoaderMgr
	{
		get { return _dataLoaderMgr; }
	}

	public LocalFileManage LocalFileMgr
	{
		get { return _localFileMgr; }
	}

	public TextData TextData
	{
		get { return _textData; }
	}

	public UserData UserData
	{
		get { return _userData; }
	}

	public Dictionary<string, object> LoadSpriteList
	{
		get { return _loadSpriteList; }
	}

	public Dictionary<string, object> LoadTextureList
	{
		get { return _loadTextureList; }
	}

	public List<Sprite> WindowBack
	{
		get { return _windowBack; }
		set { _windowBack = value; }
	}

	// Use this for initialization
	void Start () {
		this.startSetting();
		// This replaces the serialized _navigationController with the component found on
		// _navigationControllerObj, so the object reference is the one that takes effect.
		_navigationController = _navigationControllerObj.GetComponent<HaveIngotNavigationViewController>();

		_loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance ();
		_dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance ();
		_localFileMgr = Singleton<LocalFileManage>.GetInstance ();
		_localDataBase = Singleton<LocalDataBase>.GetInstance ();
		_stockImageData = Singleton<StockImageData>.GetInstance ();
		_textData = Singleton<TextData>.GetInstance ();
		_userData = Singleton<UserData> .GetInstance();

		// These services receive this component before checkVersionAndUpdate runs on
		// _localDataBase just below.
		_dataLoaderMgr.setup (this);
		_localFileMgr.setup (this);
		_localDataBase.setup (this);

		//ローカルデータベースのチェックを行う
		_localDataBase.checkVersionAndUpdate (this.checkEndCb);
	}

	/**
     * @brief ローカルデータベースチェック終了後に呼ばれるコールバック
     */
	private void checkEndCb(LocalDataBase.ResultCode code) {
		Debug.Log("ローカルデータベースチェック終了。\n" + "code：" + code);

		// Only a hash match or a successful download lets loading continue; any other result logs
		// an error and reports it as a load error.
		if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess) {
			//ローカルデータベースの取得
			StartCoroutine (this.getSceneData());
		} else {
			Debug.LogError ("ローカルデータベースのダウンロードに失敗");
			_loadScene.loadError (null);
		}
	}

	/**
	 * @brief 必要なデータを設定
	 */
	private IEnumerator getSceneData() {

		//設定データ取得
		_userData.checkGetUserData (this);
		// getSceneData does not continue past this loop until isGetData returns true; it checks
		// once per frame.
		while (!_userData.isGetData ()) {
			yield return null;
		}

		//ローカルデータベース読み込み
		this.accessLocalDb ();

		//画像データ読み込み
		this.requestImageLoad ();

		//データロードの全完了チェック
		StartCoroutine (checkLoadAllEnd ());
	}

	/**
	 * @brief データロードの全完了チェック
	 */
	private IEnumerator checkLoadAllEnd() {
		// Each frame, success is checked before failure. On failure, yield break skips
		// loadAllEndSetting and endLoading and leaves the screen to loadError. On success, the
		// loop still waits one more frame before it exits.
		bool load_end = false;
		do {
			//画像データ
			if (_dataLoaderMgr.isLoadingEnd ()) {
				load_end = true;
			} else if (_dataLoaderMgr.isFailedLoading ()) {
				_loadScene.loadError (null);
				yield break;
			}
			yield return null;
		} while(load_end == false);

		Debug.Log ("全ての読み込みが完了！");
		//ロード完了後の画面設定
		this.loadAllEndSetting ();

		_loadScene.endLoading ();
	}

	/**
	 * @brief 画像データの全ロード完了後の処理
	 */
	private void loadAllEndSetting() {
		//画像

		Dictionary<string, object> sprite_list = _dataLoaderMgr.getDataStock (DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
		Dictionary<string, object> texture_list = _dataLoaderMgr.getDataStock (DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

		// settingImage later reads the texture cache by the key it was requested under,
		// "haveingot_ui_window_ui_arc".
		_loadSpriteList = _stockImageData.setLoadSpriteData (sprite_list);
		_loadTextureList = _stockImageData.setLoadTextureData (texture_list);

		this.settingImage ();
	}

	/**
	 * @brief ローカルDB、およびそこから繋がるデータにアクセスする
	 */
	private void accessLocalDb() {
		_textData.saveTextData ();
	}

	/**
	 * @brief 画像読み込みのリクエスト
	 */
	private void requestImageLoad() {
		// Keys name each asset in the loader's stock; values are paths that GetDataImgServerURL
		// turns into request URLs.
		Dictionary<string, string> img_list = new Dictionary<string, string> {
			{"haveingot_ui_button_btn_back", "common/button/btn_back"},
		};
		Dictionary<string, string> texture_url_list = new Dictionary<string, string> {
			{"haveingot_ui_window_ui_arc", "common/window/ui_arc00"}
		};

		//Sprite画像のリクエスト
		foreach (KeyValuePair<string, string> pair in img_list) {
			string url = Common.GetDataImgServerURL (pair.Value);
			Dictionary<string, object> add_data = this.setRequestSpriteAddData (pair.Key);

			// setRequestSpriteAddData returns null, so sprite requests carry no extra data, just
			// like the texture requests below.
			_dataLoaderMgr.requestLoad (DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, pair.Key, url, add_data, onEndLoadImage);
		}

		//Textureのリクエスト
		foreach (KeyValuePair<string, string> pair in texture_url_list) {
			string url = Common.GetDataImgServerURL (pair.Value);

			_dataLoaderMgr.requestLoad (DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, pair.Key, url, null, onEndLoadImage);
		}
	}

	/**
	 * @brief 画像リクエスト用の追加データ設定
	 */ 
	private Dictionary<string, object> setRequestSpriteAddData(string image_name) {
		return null;
	}

	/**
	 * @brief 画像読み込み終了後のコールバック
	 */
	private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam) {
		// Failures need no action here because checkLoadAllEnd detects them through
		// isFailedLoading.
		if (isSuccess) {
			//読み込み成功
			Debug.Log("request Success : " + url);
		}
	}

	/**
	 * @brief 画像を読み込んだ後の配置処理
	 */ 
	private void settingImage() {
		//NavigationBarの矢羽
		Texture2D ImageArcTextyure = _loadTextureList["haveingot_ui_window_ui_arc"] as Texture2D;
		// The arc is drawn 450 by 152 under the NavigationBar child, with its pivot at bottom
		// centre, placed 100 units down and flipped vertically by the -1 y scale.
		UIImageFactory.setImageUI(
			Common.getChildGameObject(_navigationControllerObj, "NavigationBar"),
			"ImageArc",
			ImageArcTextyure,
			Color.white,
			new Rect(0f, 0f, 450f, 152f),
			new Vector2(0.5f, 0f),
			new Vector3(0, -100, 0),
			new Vector3(1, -1, 1)
		);

		//ウィンドウ
		WindowBack = Common.sliceTexture2D(Resources.Load<Texture2D>("Image/UI/Window/slice_window001"),16, 16, new Vector2(0.5f, 0.5f));

		_haveIngotView.Startup();

		// The view is pushed only after Startup has built its windows and labels.
		_navigationController.Push(_haveIngotView);
		_navigationController.IsUpdateBackButtonLabel = false;

		Sprite backButtonSprite = Resources.Load<Sprite>("Image/UI/Button/btn_back");

		_navigationController.SetBackButton(backButtonSprite, _textData.getTextData("SIDEMENU_LABEL_HAVE_GOLD"), 18, Color.black);
		// The navigation object and back button are shown last, once the view, image and button
		// appearance are all in place.
		_navigationControllerObj.SetActive(true);
		_navigationController.BackButtonObj.SetActive(true);
	}
}
