/*
 * Runs the ranking scene. Once the local database check passes, it waits for user data and fetches
 * the first ranking page. It then loads text, game level and car data, queues image downloads and,
 * when the loader reports that all loads have ended, builds the UI and hands off to the list,
 * paging and navigation controllers. Each step is a coroutine or callback that starts the next,
 * and later steps read what earlier ones stored. RankingData holds the current query (game level,
 * car, view type, offset) that every request is built from. After setup, a polling coroutine
 * refetches when the public scroll ids change, and exeRankingListAdd appends further pages.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

/// <summary>
/// Other ranking classes reach the scene's data through this component's properties. Those
/// properties return null until Start and the loading chain have filled the fields behind them.
/// </summary>
public class RankingManage : MonoBehaviourCustom
{
    //=============================================================================
    /*!
     * メンバ変数
     */
    //=============================================================================

    private GameObject _canvasObj;
    [SerializeField]
    private GameObject _navigationControllerObj;
    [SerializeField]
    private GameObject _userRankingObj;
    [SerializeField]
    private GameObject _headerUnderLineObj;
    [SerializeField]
    private GameObject _rankingUnderLineObj;

    [SerializeField]
    private RankingNavigationViewController _navigationController;
    [SerializeField]
    private RankingListController _rankingListController;
    [SerializeField]
    private RankingGameLvPagingScrollViewController _rankingGameLvPagingScrollViewController;
    [SerializeField]
    private RankingCarPagingScrollViewController _rankingCarPagingScrollViewController;

    [SerializeField]
    private Text _rankingNameLabel;
    [SerializeField]
    private Text _difficultyLabel;
    [SerializeField]
    private Text _carNameLabel;
    [SerializeField]
    private Button _switchButton;
    [SerializeField]
    private Text _rankingViewTypeWorldLabel;
    [SerializeField]
    private Text _rankingViewTypeLocalLabel;

    /// <summary>
    /// Singleton handles fetched in Start. They are null before Start runs.
    /// </summary>
    private LoadScene       _loadScene;
    private	DataLoaderMgr	_dataLoaderMgr;
    private LocalFileManage _localFileMgr;
    private LocalDataBase   _localDataBase;
    private StockImageData  _stockImageData;

    /// <summary>
    /// Data singletons. RankingData carries the game level, car, view type and offset that each
    /// ranking request copies into its parameters.
    /// </summary>
    private TextData        _textData;
    private UserData        _userData;
    private GameLvData      _gameLvData;
    private GarageData      _garageData;
    private RankingData     _rankingData;

    /// <summary>
    /// Assigned from TextData.data in accessLocalDb.
    /// </summary>
    private Dictionary<string, string> _useTextList;

    /// <summary>
    /// Keyed by load name. Both stay null until loadAllEndSetting assigns them, so anything reading
    /// LoadSpriteList or LoadTextureList before loading ends gets null.
    /// </summary>
    private Dictionary<string, object> _loadSpriteList;
    private Dictionary<string, object> _loadTextureList;

    /// <summary>
    /// Sliced in settingImage. WindowBack is also read by RankingUserCell to build its frame, which
    /// is why settingImage slices it before calling setUserRanking.
    /// </summary>
    private List<Sprite> _windowRanking;
    private List<Sprite> _windowRankBack;

    //選択中のゲームレベルとカーのID
    public int scrollGameLvId;
    /// <summary>
    /// Target game level and car id, public so they can be set from outside this class.
    /// checkScrollDifficultyOrCar refetches whenever they differ from RankingData.
    /// </summary>
    public int scrollCarId;


    //=============================================================================
    /*!
     * プロパティ定義
     */
    //=============================================================================
    public GameObject CanvasObj{
        get { return _canvasObj; }
    }

    public RankingGameLvPagingScrollViewController RankingGameLvPagingScrollViewController{
        get { return _rankingGameLvPagingScrollViewController; }
    }

    public RankingCarPagingScrollViewController RankingCarPagingScrollViewController{
        get { return _rankingCarPagingScrollViewController; }
    }

    public DataLoaderMgr DataLoaderMgr{
        get { return _dataLoaderMgr; }
    }

    public LocalFileManage LocalFileMgr{
        get { return _localFileMgr; }
    }

    public TextData TextData{
        get { return _textData; }
    }
    
    public UserData UserData{
        get { return _userData; }
    }

    public GameLvData GameLvData{
        get { return _gameLvData; }
    }
    
    public GarageData GarageData{
        get { return _garageData; }
    }

    public RankingData RankingData{
        get { return _rankingData; }
    }

    public Dictionary<string, string> UseTextList{
        get{ return _useTextList; }
        set{ _useTextList = value; }
    }

    public Dictionary<string, object> LoadSpriteList{
        get{ return _loadSpriteList; }
    }

    public Dictionary<string, object> LoadTextureList{
        get{ return _loadTextureList; }
    }

    public List<Sprite> WindowRanking{
        get{ return _windowRanking; }
        set{ _windowRanking = value; }
    }

    public List<Sprite> WindowBack{
        get{ return _windowRankBack; }
        set{ _windowRankBack = value; }
    }

    //=============================================================================
    /*!
     * UnityMessage
     */
    //=============================================================================
    void Start()
    {
        //GC除外設定
        startSetting();

        //----
        // このシーンの初期化
        // 基本的にここでシーンの初期化を行う。負荷のかかる処理はこっそり行う感じで。
        // エラー処理などはこの下に。
        _canvasObj = Common.getGameObject("Canvas");
        // Hides the list's _cellBase object before any data or UI is built.
        _rankingListController.transform.Find("_cellBase").GetComponent<RankingListCell>().gameObject.SetActive(false);

		//各データクラスをシングルトン化
        _loadScene          = SingletonMonoBehaviour<LoadScene>.GetInstance();
        _dataLoaderMgr      = Singleton<DataLoaderMgr>.GetInstance();
        _localFileMgr       = Singleton<LocalFileManage>.GetInstance();
        _localDataBase      = Singleton<LocalDataBase>.GetInstance();
        _stockImageData     = Singleton<StockImageData>.GetInstance();
        _textData           = Singleton<TextData>.GetInstance();
        _userData           = Singleton<UserData>.GetInstance();
		_gameLvData		    = Singleton<GameLvData>.GetInstance();
		_garageData		    = Singleton<GarageData>.GetInstance();
        _rankingData        = Singleton<RankingData>.GetInstance();

		// The three managers get this component before checkVersionAndUpdate or any load request
		// runs through them.
		_dataLoaderMgr.setup(this);
		_localFileMgr.setup(this);
		_localDataBase.setup(this);

        // The rest of the scene setup continues only from checkEndCb, once the check reports a
        // result code.
        _localDataBase.checkVersionAndUpdate(checkEndCb);
    }

    //=============================================================================
    /*!
     * ローカルデータベースチェック終了時
     */
    //=============================================================================
    void checkEndCb(LocalDataBase.ResultCode code)
    {
        // Only HashMatch and DownLoadSuccess let loading go on. Any other code shows the load
        // error, and getSceneData is never started.
        Debug.Log("ローカルデータベースチェック終了。\ncode：" + code);
        //ハッシュが変わっていない or アップデート成功
        if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            //データの取得開始
            StartCoroutine(getSceneData());
        }
        //ハッシュが変わっている or アップデートに失敗
        else
        {
            Debug.LogError("ローカルデータベースのダウンロードに失敗");
            //メッセージとボタン表示する。
            _loadScene.loadError();
        }
    }

    //=============================================================================
    /*!
     * データの取得処理
     */
    //=============================================================================
    private IEnumerator getSceneData()
    {
        //ユーザーデータの取得を待つ
        _userData.checkGetUserData(this);
        // Polls once per frame, with no time limit, until isGetData is true.
        while (!_userData.isGetData())
        {
            yield return null;
        }

        //1.リクエストデータの作成
        RankingListApi request_class = new RankingListApi();
        // Parameters come from RankingData, so the first page uses whatever game level, car, view
        // type and offset it holds on entering the scene.
        request_class.Startup();

        //リクエストパラメータ格納
        request_class.Request = new RankingListApi.RankingListRequest();
        request_class.Request.gameLvId = RankingData.gameLvId;
        request_class.Request.carId = RankingData.carId;
        request_class.Request.viewType = RankingData.viewType;
        request_class.Request.offset = RankingData.offset;
        // RequestStart runs as its own coroutine. The loop below waits by checking IsHttpCmp each
        // frame instead of yielding on that coroutine.
        StartCoroutine(request_class.RequestStart());

        while (true)
        {
            if (request_class.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }
        //テーブル情報の取得
        RankingData.setRankingDataFromRankingListResponse(request_class.Response);




        //2.ローカルデータベースの読み込み
        accessLocalDb();

        //3.画像の読み込み
        requestImageLoad();






        //最後に全部の読み込みが終わったかチェックする処理
        StartCoroutine(checkLoadAllEnd());
    }

    /// <summary>
    /// Polls DataLoaderMgr each frame. When every queued load has ended it finishes the scene; on a
    /// failure it shows the load error and stops. Success is tested before failure, so a frame
    /// reporting both counts as done.
    /// </summary>
    private IEnumerator checkLoadAllEnd()
    {
        bool load_end = false;
        //__DataLoaderMgr Update
        do
        {
            //すべての読み込みができているかを取得
            if (_dataLoaderMgr.isLoadingEnd())
            {
                // The loop still yields once before its while test, so loadAllEndSetting runs one
                // frame after loading ends.
                load_end = true;
            }
            //失敗したか？
            else if (_dataLoaderMgr.isFailedLoading())
            {
                //メッセージとボタン表示する。
                _loadScene.loadError();
                // Leaves the coroutine, so loadAllEndSetting and endLoading never run after a
                // failure.
                yield break;
            }
            yield return null;
        } while (load_end == false);

        Debug.Log("全ての読み込みが完了！");

        //全ての読み込みを終えた時の処理
        loadAllEndSetting();

        // Called only after loadAllEndSetting has built the UI.
        _loadScene.endLoading();
    }

    //全ての読み込みが終わった時の処理
	private void loadAllEndSetting()
	{
        //データをストック。バックアップするために一旦取得する。
        Dictionary<string, object> sprite_data_list = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
        // requestImageLoad queued its images by type: the is_add entries as sprites and the rest
        // as textures.
        Dictionary<string, object> texture_data_list = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

        //イメージデータに保存。読み込んだ画像をstockImageDataにストックする
        _loadSpriteList = _stockImageData.setLoadSpriteData(sprite_data_list);
		// The dictionaries returned here replace the fields. settingImage then reads textures from
		// _loadTextureList by the keys requested in requestImageLoad.
		_loadTextureList = _stockImageData.setLoadTextureData(texture_data_list);

        //ボタン画像はここで読み込み
        _loadSpriteList.Add("main_ui_button_common_button000", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button000")));
        // Dictionary.Add throws on an existing key, so these two names must not also be among the
        // downloaded sprite keys.
        _loadSpriteList.Add("main_ui_button_common_button001", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")));


        //UIの生成を行う
        settingImage();
	}


    //=============================================================================
    /*!
     * ローカルデータベースからのロード処理
     */
    //=============================================================================
    private void accessLocalDb()
	{
		//テキストデータの読み込み
        _textData.saveTextData();
        // saveTextData runs first so that data holds the loaded table when it is assigned.
        UseTextList = _textData.data;

        //ゲームレベルデータの読み込み
        _gameLvData.loadGameLvData();

        //カーデータの読み込み
        _garageData.loadCarData();
    }

    //=============================================================================
    /*!
     * 画像の読み込みのリクエスト
     */
    //=============================================================================
    private void requestImageLoad()
    {
        //手動で入れる画像を追加しておく
        Dictionary<string, string> is_add_single_image = new Dictionary<string, string>(){
            {"ranking_ui_button_btn_back", "common/button/btn_back"},//戻るボタン
            {"ranking_ui_button_yaji_hr", "common/button/yaji_hr"},//矢印
        };
        // The first dictionary is requested as sprites, this one as textures. Its keys are the
        // names settingImage looks up in _loadTextureList.
        Dictionary<string, string> non_add_single_image = new Dictionary<string, string>(){
            {"ranking_ui_window_slice_window003", "common/window/slice_window003"},//スライスウィンドウ
            {"ranking_ui_window_ui_tensen00", "common/window/ui_tensen00"},//線
            {"ranking_ui_window_ui_arc", "common/window/ui_arc00"},//アーチ画像
        };


        //車の画像を追加
        foreach (int key in GarageData.CarDataList.Keys)
        {
            //カーの数だけ読み込みの分岐を増やしておく
            is_add_single_image.Add(string.Format("unit_large_{0:D7}_0", key), string.Format("load_image/unit_large/{0:D7}_0", key));
            // Two images per car, suffixed _0 and _1. D7 pads the id to seven digits, so car 12
            // gives key unit_large_0000012_0 and path load_image/unit_large/0000012_0. CarDataList
            // must already be filled by loadCarData in accessLocalDb.
            is_add_single_image.Add(string.Format("unit_large_{0:D7}_1", key), string.Format("load_image/unit_large/{0:D7}_1", key));
        }


        //several
        foreach (KeyValuePair<string, string> single_image in is_add_single_image)
        {
            //表示したい内容に合わせてパスを変える事
            //サーバ上にあるファイルの場所を指定する
            string img_load_url = Common.GetDataImgServerURL(single_image.Value);
            Dictionary<string, object> sprite_single_add_data = setRequestSpriteAddData(single_image.Key);
            // Every request reports back to onEndLoadImage. Whether loading as a whole succeeded
            // is decided later by checkLoadAllEnd from the loader's state.
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, single_image.Key, img_load_url, sprite_single_add_data, onEndLoadImage);
        }
        //several
        foreach (KeyValuePair<string, string> single_image in non_add_single_image)
        {
            //表示したい内容に合わせてパスを変える事
            //サーバ上にあるファイルの場所を指定する
            string img_load_url = Common.GetDataImgServerURL(single_image.Value);
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, single_image.Key, img_load_url, null, onEndLoadImage);
        }
    }

    //Sprite用のサブデータを作る
    private Dictionary<string, object> setRequestSpriteAddData(string image_name)
    {
        return null;
    }

    //=============================================================================
    /*!
     * 画像読み込み完了時の処理
     */
    //=============================================================================
    private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
    {
        // Only successes are logged; a failed load passes through silently here.
        if (isSuccess)
        {
            Debug.Log("request Success : " + url);
        }
    }

    //=============================================================================
    /*!
     * 画像の設定
     */
    //=============================================================================
	private void settingImage()
	{
        //各画像の場所を事前に決定しておく
        //スライス画像の場合
        WindowRanking = Common.sliceTexture2D(_loadTextureList["ranking_ui_window_slice_window003"] as Texture2D, 16, 16, new Vector2(0.5f, 0.5f));
        // Unlike WindowRanking, this window texture comes from Resources, not from the downloads.
        WindowBack = Common.sliceTexture2D(Resources.Load<Texture2D>("Image/UI/Window/slice_window001"), 16, 16, new Vector2(0.5f, 0.5f));

        //UIイメージ作成
        UIImageFactory.setImageUI(
            _canvasObj,
            "ImageArc",
            _loadTextureList["ranking_ui_window_ui_arc"] as Texture2D,
            Color.white,
            new Rect(0,0,450,152),
            new Vector2(0.5f, 0.0f),
            new Vector3(0, 300, 0),
            new Vector3(1, -1, 1)
        );

        //各画像の設定を行う
        UISliceWindowFactory.create(
            WindowRanking,
            "UI",
            (int)Layer.UI,
            new Vector2(400, 560),
            string.Empty,
            14,
            TextAnchor.MiddleCenter,
            Color.black,
            Color.white,
            Vector3.zero,
            new Vector2(0.5f, 0.5f),
            new Vector2(0.5f, 0.5f),
            new Vector2(0.5f, 0.5f),
            Vector3.one,
            Common.getChildGameObject(_navigationControllerObj, "WindowObj").transform
        );

        // Only the first sprite of the sliced line texture is used, for both underlines.
        List<Sprite> lineSpriteList = Common.sliceTexture2D(LoadTextureList["ranking_ui_window_ui_tensen00"] as Texture2D, 360, 8, new Vector2(0.5f, 0.5f));
        //説明エリアの線
        UIImageFactory.setImageUI(
            Common.getChildGameObject(_headerUnderLineObj, "UnderLineImage"),
            lineSpriteList[0]
        );
        //ランキングエリアの線
        UIImageFactory.setImageUI(
            Common.getChildGameObject(_rankingUnderLineObj, "UnderLineImage"),
            lineSpriteList[0]
        );

        //UIのテキスト設定
        setRankingViewTypeLabel(RankingData.viewType);
        _switchButton.gameObject.SetActive(false);

        // The label lookups need the game level and car data loaded in accessLocalDb.
        // setUserRanking needs WindowBack, which is sliced above.
        setRankingConditionLabel(RankingData.gameLvId, RankingData.carId);
        setUserRanking();


        //ゲームレベルのページング選択画面の作成
        _rankingGameLvPagingScrollViewController.createGameLvSelectView();

        //カー選択画面の作成
        _rankingCarPagingScrollViewController.createCarSelectView();


        //ランキングのリスト作成
        _rankingListController.LoadData();

        //TableViewのセット
        _navigationController.Push(_rankingListController);
        _navigationController.IsUpdateBackButtonLabel = false;

        //ナビゲーションコントローラの設定
        Sprite button_back = Resources.Load<Sprite>("Image/UI/Button/btn_back");
        _navigationController.SetBackButton(button_back, _textData.getTextData("RANKING_LABEL_SCORE_RANKING"), 18, Color.black);

        // The navigation object is activated only after the list has been pushed and the back
        // button styled.
        _navigationControllerObj.SetActive(true);
        _navigationController.BackButton.gameObject.SetActive(true);

        //選択中ゲームとカーの設定
        scrollGameLvId = RankingData.gameLvId;
        // Syncing these before the watcher starts keeps it from refetching at once. Left at their
        // default 0, a RankingData.gameLvId of 3 would differ on the first frame and trigger a
        // request.
        scrollCarId = RankingData.carId;

        StartCoroutine(checkScrollDifficultyOrCar());
    }


    //=============================================================================
    /*!
     * ゲームレベルかカーの選択が変更されたかをチェック
     */
    //=============================================================================
    public IEnumerator checkScrollDifficultyOrCar()
    {
        // Loops until the coroutine is stopped or this component is destroyed.
        while (true)
        {
            if (RankingData.gameLvId != scrollGameLvId || RankingData.carId != scrollCarId)
            {
                // Waiting on the refetch means no second request starts meanwhile. The refetch
                // writes the passed ids into RankingData, so the check stays false until they
                // change again. If they change during the request, the next frame's check sees the
                // new difference.
                yield return StartCoroutine(actionScrollDifficultyORCar(scrollGameLvId, scrollCarId));
            }
            yield return null;
        }
    }

    /// <summary>
    /// スクロールしたゲームレベルとカーの情報からランキングを更新する
    /// </summary>
    /// <param name="gameLv"></param>
    /// <param name="carId"></param>
    public IEnumerator actionScrollDifficultyORCar(int gameLv, int carId)
    {
        RankingData.gameLvId = gameLv;
        RankingData.carId = carId;
        // Resetting the offset to 0 makes the new game level and car query start from the first
        // entry.
        RankingData.offset = 0;

        //リクエストデータの作成
        RankingListApi request_class = new RankingListApi();
        request_class.Startup();

        //リクエストパラメータ格納
        request_class.Request = new RankingListApi.RankingListRequest();
        request_class.Request.gameLvId = RankingData.gameLvId;
        request_class.Request.carId = RankingData.carId;
        request_class.Request.viewType = RankingData.viewType;
        request_class.Request.offset = RankingData.offset;
        StartCoroutine(request_class.RequestStart());

        while (true)
        {
            if (request_class.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }
        //テーブル情報の取得
        RankingData.setRankingDataFromRankingListResponse(request_class.Response);
        
        // Uses LoadData, whereas actionRankingListAdd calls LoadDataAdd for appended pages.
        _rankingListController.LoadData();

        if (request_class.Response.rankingList.Count == GameLib.Def.RANKING_LIST_GET_NUM_ONCE)
        {
            _rankingListController.isListAdd = false;
        }

        // Labels and the user row are refreshed from RankingData, which
        // setRankingDataFromRankingListResponse has just filled.
        setRankingConditionLabel(RankingData.gameLvId, RankingData.carId);
        setUserRanking();
    }

    /// <summary>
    /// ランキングリストを更新する
    /// </summary>
    /// <param name="offset"></param>
    public void exeRankingListAdd(int offset)
    {
        // Starts the append on this component, so callers need not run a coroutine themselves.
        StartCoroutine(actionRankingListAdd(offset));
    }

    public IEnumerator actionRankingListAdd(int offset)
    {
        // Only the offset changes here. Game level, car and view type stay as RankingData holds
        // them, and the response goes to the list through LoadDataAdd.
        RankingData.offset = offset;

        //リクエストデータの作成
        RankingListApi request_class = new RankingListApi();
        request_class.Startup();

        //リクエストパラメータ格納
        request_class.Request = new RankingListApi.RankingListRequest();
        request_class.Request.gameLvId = RankingData.gameLvId;
        request_class.Request.carId = RankingData.carId;
        request_class.Request.viewType = RankingData.viewType;
        request_class.Request.offset = RankingData.offset;
        StartCoroutine(request_class.RequestStart());

        while (true)
        {
            if (request_class.IsHttpCmp)
            {
                break;
            }
            yield return null;
        }
        //テーブル情報の取得
        RankingData.setRankingDataFromRankingListResponse(request_class.Response);

        _rankingListController.LoadDataAdd();

        if (request_class.Response.rankingList.Count == GameLib.Def.RANKING_LIST_GET_NUM_ONCE)
        {
            _rankingListController.isListAdd = false;
        }
    }

    //=============================================================================
    /*!
     * ランキングabel
     */
    //=============================================================================
    public void setRankingViewTypeLabel(int viewType)
    {
        _rankingNameLabel.text = TextData.getTextData("RANKING_LABEL_WORLD_RANKING");
    }

    //=============================================================================
    /*!
     * ランキング条件ラベル
     */
    //=============================================================================
    public void setRankingConditionLabel(int gameLvId, int carId)
    {
        //表示ラベルの更新
        _difficultyLabel.text = _gameLvData.getGameLvData(gameLvId).name;
        // Both names come from the data loaded in accessLocalDb.
        _carNameLabel.text = _garageData.getCarData(carId, 1).carData.name;
    }

    public void setUserRanking()
    {
        // The cell reads RankingData.UserRankingData, so this is called only after a response has
        // been stored.
        RankingUserCell userRankingCell = _userRankingObj.GetComponent<RankingUserCell>();
        userRankingCell.UpdateContent();        
    }

}
