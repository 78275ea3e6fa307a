/*
 * Runs the main menu scene from the first frame until it hands off to another scene. Start calls
 * startSetting and then the StartScene coroutine, which caches the singletons, pushes the
 * level-select view and asks the local database to check its version. On success, checkEndCb
 * continues to getSceneData: it waits for user data and the garage list response, reads local DB
 * data, then queues image and sound loads. checkLoadAllEnd polls until both kinds of load finish,
 * then loadAllEndSetting builds the window sprites, currency display, particles, views and boost
 * countdown. Later public calls fade the background, swap the currency labels, record boost
 * purchases and free the loaders before a scene change.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TapjoyUnity;

/// <summary>
/// メインの処理クラス
/// </summary>
public class MainManage : MonoBehaviourCustom
{

    // 1.Canvasオブジェクト
    private GameObject _canvasObj;

    // 2.BGオブジェクト
    [SerializeField]
    private GameObject _bgObj;

    // 3.NavigationControllerオブジェクト
    [SerializeField]
    private GameObject _navigationControllerObj;

    /// <summary>
    /// 4.カメラ
    /// </summary>
    [SerializeField]
    public Camera mainCamera;

    // 5.MainNavigationViewController
    [SerializeField]
    private MainNavigationViewController _navigationController;

    // 6.GameLvSelectController
    [SerializeField]
    private GameLvSelectController _gameLvSelectController;

    // 7.CarSelectController
    [SerializeField]
    private CarSelectController _carSelectController;

    // 8.BoostManage
    [SerializeField]
    private BoostManage _boostManage;

    // 9.LoadScene
    private LoadScene _loadScene;

    // 10.DataLoader
    private DataLoaderMgr _dataLoaderMgr;

    // 11.LocalFileManage
    private LocalFileManage _localFileMgr;

    // 12.LocalDataBase
    private LocalDataBase _localDataBase;

    // 13.StockImageData
    private StockImageData _stockImageData;

    // 14.TextData
    private TextData _textData;

    // 15.UserData
    private UserData _userData;

    // 16.RecordingData
    private RecordingData _recordingData;

    // 17.GameLvData
    private GameLvData _gameLvData;

    // 18.GarageData
    private GarageData _garageData;

    /// <summary>
    /// 19.Gold&Ingot表示用オブジェクト
    /// </summary>
    public GameObject goldControlPrefab;

    /// <summary>
    /// 21.Textデータリスト
    /// </summary>
    private Dictionary<string, string> _useTextList;

    /// <summary>
    /// 22.Spriteデータリスト
    /// </summary>
    private Dictionary<string, object> _loadSpriteList;

    /// <summary>
    /// 23.Textureデータリスト
    /// </summary>
    private Dictionary<string, object> _loadTextureList;

    /// <summary>
    /// 24.WindowHeader
    /// </summary>
    private List<Sprite> _windowHeader;

    /// <summary>
    /// 25.WindowBack
    /// </summary>
    private List<Sprite> _windowBack;

    /// <summary>
    /// 26.WindowBody
    /// </summary>
    private List<Sprite> _windowBody;

    /// <summary>
    /// 27.WindowButton
    /// </summary>
    private List<Sprite> _windowButton;

    /// <summary>
    /// 28.ユニット選択Sprite
    /// </summary>
    public List<Sprite> selectUnit;

    /// <summary>
    /// 29.レベルアップオブジェクト
    /// </summary>
    public GameObject lvupPrefab;

    /// <summary>
    /// 30.レベルアップ用パーティクル
    /// </summary>
    public ParticleSystem lvupParticle;

    /// <summary>
    /// 31.coinパーティクル
    /// </summary>
    private ParticleSystem _coinParticle;

    /// <summary>
    /// 32.新規ｹﾞｰﾑﾚﾍﾞﾙ解禁処理中ﾌﾗｸﾞ
    /// </summary>
    private bool _unlockGameLvWindowFlg;

    /// <summary>
    /// 33.アンロックgame_lv_id
    /// </summary>
    private int _unlockGameLvId = -1;

    /// <summary>
    /// 34.ゲーム内金額ラベル
    /// </summary>
    private Text _goldLabel;
    /// <summary>
    /// Each currency has a main and a sub label. After setGoldAndIngotControlData one label of the
    /// pair holds the comma-formatted amount and the other is empty, and changeGoldLabelMainAndSub
    /// moves the text from one to the other. The out parameters of setGoldAndIngotControlData fill
    /// all four fields.
    /// </summary>
    private Text _goldSubLabel;
    private Text _ingotLabel;
    private Text _ingotSubLabel;

    /// <summary>
    /// 1.Canvasアクセサ
    /// </summary>
    public GameObject CanvasObj { get { return _canvasObj; } }
    /// <summary>
    /// 2.GameLvSelectControllerアクセサ
    /// </summary>
    public GameLvSelectController GameLvSelectController { get { return _gameLvSelectController; } }
    /// <summary>
    /// 3.CarSelectControllerアクセサ
    /// </summary>
    public CarSelectController CarSelectController { get { return _carSelectController; } }
    /// <summary>
    /// 1.TextDataアクセサ
    /// </summary>
    public TextData TextData { get { return _textData; } }

    /// <summary>
    /// 2.Userデータアクセサ
    /// </summary>
    public UserData UserData { get { return _userData; } }

    /// <summary>
    /// 3.Recordingデータアクセサ
    /// </summary>
    public RecordingData RecordingData { get { return _recordingData; } }

    /// <summary>
    /// 4.GameLvデータアクセサ
    /// </summary>
    public GameLvData GameLvData { get { return _gameLvData; } }

    /// <summary>
    /// 5.Garageデータアクセサ
    /// </summary>
    public GarageData GarageData { get { return _garageData; } }

    /// <summary>
    /// 1.使用テキストリストアクセサ
    /// </summary>
    public Dictionary<string, string> UseTextList
    {
        get
        {
            return _useTextList;
        }
        set
        {
            _useTextList = value;
        }
    }
    /// <summary>
    /// 2.SpriteリストアクセサC
    /// </summary>
    public Dictionary<string, object> LoadSpriteList { get { return _loadSpriteList; } }
    /// <summary>
    /// 3.TextureリストアクセサC
    /// </summary>
    public Dictionary<string, object> LoadTextureList { get { return _loadTextureList; } }   

    /// <summary>
    /// 4.WindowHeaderアクセサ
    /// </summary>
    public List<Sprite> WindowHeader
    {
        get
        {
            return _windowHeader;
        }
        set
        {
            _windowHeader = value;
        }
    }

    /// <summary>
    /// 5.WindowBackアクセサ
    /// </summary>
    public List<Sprite> WindowBack
    {
        get
        {
            return _windowBack;
        }
        set
        {
            _windowBack = value;
        }
    }

    /// <summary>
    /// 6.WindowBodyアクセサ
    /// </summary>
    public List<Sprite> WindowBody
    {
        get
        {
            return _windowBody;
        }
        set
        {
            _windowBody = value;
        }
    }

    /// <summary>
    /// 7.WindowButtonアクセサ
    /// </summary>
    public List<Sprite> WindowButton
    {
        get
        {
            return _windowButton;
        }
        set
        {
            _windowButton = value;
        }
    }

    #region Unity関数

    // 開始関数
    void Start()
    {
        // startSetting finishes before the coroutine starts, and StartScene runs up to its first
        // yield within this same call.
        startSetting();
        StartCoroutine(StartScene());
    }
    #endregion

    #region Original関数

    /// <summary>
    /// 1.開始エフェクト
    /// </summary>
    public IEnumerator StartScene()
    {
        // Found by name. The currency display and both cut-in windows are parented under this
        // Canvas.
        _canvasObj = Common.getGameObject("Canvas");
        // Replaces the serialized reference with the component read from _navigationControllerObj,
        // so after this the serialized value is never used.
        _navigationController = _navigationControllerObj.GetComponent<MainNavigationViewController>();
        // The garage view sits beside the level view (not inside it) and stays hidden until the garage is pushed.
        _carSelectController.transform.SetParent(_gameLvSelectController.transform.parent, false);
        _carSelectController.gameObject.SetActive(false);

        // 各パーツの読み込み
        _loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();
        // These instances are kept in fields for the life of the scene; the scene transitions
        // later free the data loader, the local file manager and the garage data.
        _dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();
        _localFileMgr = Singleton<LocalFileManage>.GetInstance();
        _localDataBase = Singleton<LocalDataBase>.GetInstance();
        _stockImageData = Singleton<StockImageData>.GetInstance();
        _textData = Singleton<TextData>.GetInstance();
        _userData = Singleton<UserData>.GetInstance();
        _recordingData = Singleton<RecordingData>.GetInstance();
        _gameLvData = Singleton<GameLvData>.GetInstance();
        _garageData = Singleton<GarageData>.GetInstance();

        // 起動時のセッティング
        _navigationController.Push(_gameLvSelectController);
        // The level view is pushed in this frame, and the loaders are set up in the next one.
        yield return null; // 1フレ遅延
        _dataLoaderMgr.setup(this);
        _localFileMgr.setup(this);
        _localDataBase.setup(this);
        // Everything after this runs from checkEndCb; on any result other than HashMatch or
        // DownLoadSuccess an error is logged and reported as a load error.
        _localDataBase.checkVersionAndUpdate(this.checkEndCb);
    }

    /// <summary>
    /// 2.localDBCheck終了時Callback
    /// </summary>
    /// <param name="code"></param>
    private void checkEndCb(LocalDataBase.ResultCode code)
    {
        Debug.Log("ローカルデータベースチェック終了。\n" + "code：" + code);
        if (code == LocalDataBase.ResultCode.HashMatch
            || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            StartCoroutine(getSceneData());
        }
        else
        {
            Debug.LogError("ローカルデータベースのダウンロードに失敗");
            _loadScene.loadError(null);
        }
    }

    /// <summary>
    /// 3.各SceneのAPI終了＆DB取得処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator getSceneData()
    {

        // Starts the user data fetch, which is then polled once per frame with no time limit. The
        // garage request below is not sent until the data has arrived.
        _userData.checkGetUserData(this);

        // プレイヤーデータが取得されるまで待機
        while (false == _userData.isGetData())
        {
            yield return null;
        }

        // Garage一覧取得処理
        GarageListApi garageListApi = new GarageListApi();
        // Startup runs before the request object is assigned, and the request coroutine runs on
        // this MonoBehaviour.
        garageListApi.Startup();
        garageListApi.Request = new GarageListApi.GarageListRequest();
        StartCoroutine(garageListApi.RequestStart());

        // 通信が終わるまでループしてAPIの返答を待つ
        while (true)
        {
            // Completion is the only exit, checked once per frame.
            if (garageListApi.IsHttpCmp)
            {
                break;
            }

            yield return null;
        }

        // GarageData is filled from the response first. accessLocalDb then loads the text, level
        // and car data, and only after that are image requests built, because requestImageLoad
        // enumerates GameLvDataList and CarDataList to add the per-level and per-car images.
        _garageData.setGarageDataFromGarageListResponse(garageListApi.Response);

        // ローカルDBから使用データの抽出
        this.accessLocalDb();

        // ローディング画像の管理画面から
        requestImageLoad();
        // Image and sound loading run at the same time; checkLoadAllEnd waits for both.
        requestSoundLoad();

        //ローディング画像,サウンドの取得状態が完了するのかループ
        StartCoroutine(checkLoadAllEnd());
    }

    /// <summary>
    /// 3-1.全Load状況の確認・反映
    /// </summary>
    /// <returns></returns>
    IEnumerator checkLoadAllEnd()
    {
        // Each frame the loop ends only when the data loader reports it has finished and every
        // audio clip has been created. When the loader has not finished and reports a failure, a
        // load error is shown and the coroutine exits without running loadAllEndSetting.
        bool load_end = false;
        do
        {
            if (_dataLoaderMgr.isLoadingEnd())
            {
                var audioClipMakeManage = Singleton<AudioClipMakeManage>.GetInstance();

                if (audioClipMakeManage.isAllEndCreat())
                {
                    load_end = true;
                }
            }
            else if (_dataLoaderMgr.isFailedLoading())
            {
                _loadScene.loadError(null);
                yield break;
            }

            yield return null;
        } while (!load_end);

        Debug.Log("全ての読み込みが完了！");

        // Runs synchronously, so the scene is fully built before the banner is initialised.
        this.loadAllEndSetting();


        BannerManager bannerManager = SingletonMonoBehaviour<BannerManager>.GetInstance();
        // The loading screen stays up until the banner Init coroutine finishes; the banner is
        // shown only when CanDisplayBanner allows it.
        yield return bannerManager.Init();
        if (bannerManager.CanDisplayBanner())
        {
            bannerManager.DisplayBanner();
        }
        _loadScene.endLoading();
    }

    /// <summary>
    /// 3-2.読み込み終了時の処理
    /// </summary>
    /// <returns></returns>
    private void loadAllEndSetting()
    {

        // The loader's stocks are passed through StockImageData, and what it returns becomes the
        // sprite and texture dictionaries the rest of this class indexes by key.
        Dictionary<string, object> loadSpriteList = this._dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
        Dictionary<string, object> loadTextureList = this._dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

        // Stock画像取得
        _loadSpriteList = this._stockImageData.setLoadSpriteData(loadSpriteList);
        _loadTextureList = this._stockImageData.setLoadTextureData(loadTextureList);

        // 直リプラ画像の取得
        _loadSpriteList.Add("main_ui_button_common_button000", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button000")));
        // These four entries, this one and the one above it included, come from bundled Resources
        // rather than from the server. Dictionary.Add throws if the key is already present, so
        // these names must stay out of requestImageLoad's lists.
        _loadSpriteList.Add("main_ui_button_common_button001", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")));
        _loadSpriteList.Add("main_ui_button_common_button002", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button002")));
        _loadSpriteList.Add("main_ui_window_money_bar", Resources.Load<Sprite>(Common.GetResourcesUiWindowPath("money_bar")));

        // Sprite & Textureの切り取り&設定
        this.settingImage();

        // ループ音の再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(0);

        // The title particle is instantiated under this object at local origin. Its ParticleSystem
        // becomes _coinParticle, which fadeInBG plays and fadeOutBG stops and clears.
        GameObject particlePrefab = PjCommon.loadParticle("title", "Image", "UI");

        GameObject particleTitle = Instantiate(particlePrefab);
        // Assigning transform.parent keeps the world position, so the local position is reset
        // right after.
        particleTitle.transform.parent = this.transform;
        particleTitle.name = "ParticleTitle";
        particleTitle.transform.localPosition = Vector3.zero;

        this._coinParticle = particleTitle.GetComponent<ParticleSystem>();



        // The flag is set by accessLocalDb only when a stored unlock id above 1 was found. It is
        // cleared before the window is created, so the unlock message appears once.
        if (_unlockGameLvWindowFlg)
        {
            // 新規game_lv解禁の場合
            _unlockGameLvWindowFlg = false;
            this.createUnlockGameLvWindow();
        }

        // 車のアップグレードがあるか判定する
        isBuyOrUpgreadCar();
    }

    /// <summary>
    /// 3-3.ローカルデータベースより取得するデータの確認・反映
    /// </summary>
    /// <returns></returns>
    private void accessLocalDb()
    {

        // テキストデータをセーブデータに保存してデータアクセスしやすいように。
        this._textData.saveTextData();
        // Text lookups elsewhere in this class go through TextData.getTextData; UseTextList
        // exposes the same data dictionary.
        UseTextList = this._textData.data;

        // 新規ｹﾞｰﾑﾚﾍﾞﾙ解禁ﾌﾗｸﾞ確認
        if (PlayerPrefs.HasKey("UNLOCK_GAME_LV_ID"))
        {
            // Only ids above 1 count. For example, a stored 3 unlocks level 3 in UserData, removes
            // the key, saves PlayerPrefs and sets the flag, so the next start does not repeat it.
            // A stored 1 or -1 changes nothing and leaves the key in place.
            this._unlockGameLvId = PlayerPrefs.GetInt("UNLOCK_GAME_LV_ID");
            if (this._unlockGameLvId > 1)
            {
                this._userData.unlockGameLvData(this._unlockGameLvId);
                PlayerPrefs.SetInt("UNLOCK_GAME_LV_ID", -1);
                PlayerPrefs.DeleteKey("UNLOCK_GAME_LV_ID");
                PlayerPrefs.Save();
                this._unlockGameLvWindowFlg = true;
            }
        }

        // gameLvデータを読み込む
        this._gameLvData.loadGameLvData();

        // carデータを読み込む
        this._garageData.loadCarData(false);
    }

    /// <summary>
    /// 3-4.データ読み込み処理のリクエスト
    /// </summary>
    private void requestImageLoad()
    {
        // 通常のSprite画像
        Dictionary<string, string> normalSpriteImageKeyList = new Dictionary<string, string>
        {
            { "main_ui_button_btn_back"  ,"common/button/btn_back" },
            { "main_ui_button_btn_menu"  ,"common/button/btn_menu" },
            { "main_ui_button_yaji_hr"   ,"common/button/yaji_hr" },
            { "main_ui_button_boost"     ,"common/button/btn_boost" },
            { "main_ui_button_common_button003"  ,"common/button/common_button003" },
            { "main_ui_icon_btn_garge"   ,"common/icon/btn_garge" },
            { "main_ui_icon_btn_garge_new"   ,"common/icon/btn_garge_new" },
            { "main_ui_icon_btn_shop"     ,"common/icon/btn_shop" },
            { "main_ui_icon_btn_play"     ,"common/icon/btn_play" },
            { "main_ui_icon_btn_rec00"   ,"common/icon/btn_rec00" },
            { "main_ui_icon_coin"        ,"battle/ui/icon/icon_coin00" },
            { "main_ui_icon_ingot"        ,"common/icon/icon_ingot01" },
            { "main_ui_icon_boost"        ,"common/icon/doubleboost01" },
            { "main_ui_window_boost"        ,"common/window/boost_bar" },
            { "menu_01"                 ,"load_image/menu/menu01" },
            { "menu_02"                 ,"load_image/menu/menu02" },
            { "menu_03"                 ,"load_image/menu/menu03" },
            { "menu_04"                 ,"load_image/menu/menu04" },
            { "menu_05"                 ,"load_image/menu/menu05" },
            { "menu_06"                 ,"load_image/menu/menu06" },
            { "menu_07"                 ,"load_image/menu/menu07" },
            { "menu_08"                 ,"load_image/menu/menu08" },
            { "main_ui_game_lv_00"       ,"load_image/main_ui_game_lv/level00" },

        };

        // 切り取って使用する画像
        Dictionary<string, string> cutImageKeyList = new Dictionary<string, string>
        {
            { "main_ui_button_9pachi_Button",   "common/button/9pachi_Button" },
            { "main_ui_window_slice_window000",   "common/window/slice_window000" },
            { "main_ui_window_slice_window002",   "common/window/slice_window002" },

            { "main_ui_window_ui_tensen00", "common/window/ui_tensen00" },
			
			// ｽﾃｰｼﾞﾃﾞｰﾀよりﾘｸｴｽﾄで読ませるもの
			// 金ｺﾝ(打てるやつ)
			{ "texture_coin00",               "load_image/texture/coin00" },
			// 金庫(打てるやつ)
            { "texture_krkr00",               "load_image/texture/krkr00" },
			// 光(打てるやつ)
			{ "texture_flash00",               "load_image/texture/flash00" },
			// ヤジ
			{ "texture_yaji00",               "load_image/texture/yaji00" },
        };

        // ﾛｰﾄﾞﾃﾞｰﾀよりﾘｸｴｽﾄで読ませるものはToolとは別管理
        {
            //  ｹﾞｰﾑﾚﾍﾞﾙ 個数の取得
            foreach (int game_lv_id in GameLvData.GameLvDataList.Keys)
            {
                // Level id 5 gives the key "main_ui_game_lv_05" and the path
                // "load_image/main_ui_game_lv/level05". Add throws on duplicate keys, so a level
                // id of 0 would collide with the fixed "main_ui_game_lv_00" entry above.
                normalSpriteImageKeyList.Add(string.Format("main_ui_game_lv_{0:D2}", game_lv_id),
            				             	 string.Format("load_image/main_ui_game_lv/level{0:D2}",game_lv_id )); // game_lv
            }
        
            //  車ﾘｽﾄ 存在分の取得
            foreach (int car_id in GarageData.CarDataList.Keys)
            {
                // Car id 12 gives the texture key "unit_0000012_0" from
                // "load_image/unit/0000012_0". setSelectUnitSpriteList later slices this texture
                // for the selected car. Each car also gets a barrel sprite and two large sprites
                // below.
                cutImageKeyList.Add(string.Format("unit_{0:D7}_0"                       	   ,car_id),
                            	     string.Format("load_image/unit/{0:D7}_0"                 ,car_id)); // unit
                normalSpriteImageKeyList.Add(string.Format("barrel_{0:D7}"                  ,car_id),
                            	             string.Format("load_image/unit_barrel/barrel{0:D7}",car_id)); // barrel
                normalSpriteImageKeyList.Add(string.Format("unit_large_{0:D7}_0"            ,car_id),
                                             string.Format("load_image/unit_large/{0:D7}_0"   ,car_id)); // unit_large
                normalSpriteImageKeyList.Add(string.Format("unit_large_{0:D7}_1"            ,car_id),
                                             string.Format("load_image/unit_large/{0:D7}_1"   ,car_id)); // unit_large
            }
        }

        // Sprite画像の設定
        foreach (KeyValuePair<string, string> spriteEntry in normalSpriteImageKeyList)
        {
            // Each key becomes the stock key under which the sprite appears in the loader's sprite
            // stock. The completion callback only logs successes; failures surface through
            // isFailedLoading in checkLoadAllEnd.
            string url = Common.GetDataImgServerURL(spriteEntry.Value);
            Dictionary<string, object> additonalData = setRequestSpriteAddData(spriteEntry.Key);
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, spriteEntry.Key, url, additonalData, this.onEndLoadImage);
        }
        // Texture画像の設定
        foreach (KeyValuePair<string, string> textureEntry in cutImageKeyList)
        {
            string url = Common.GetDataImgServerURL(textureEntry.Value);
            // Textures are requested with no additional data; settingImage and
            // setSelectUnitSpriteList slice them later.
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, textureEntry.Key, url, null, this.onEndLoadImage);
        }
    }

    /// <summary>
    /// 3-4-1.Sprite読み込み処理のリクエスト付加データ作成
    /// </summary>
    /// <returns></returns>
    private Dictionary<string, object> setRequestSpriteAddData(string image_name)
    {

        // Returns null for every name, so every sprite request carries no additional data.
        return null;
    }

    /// <summary>
    /// 3-5.soundデータ読み込み
    /// </summary>
    private void requestSoundLoad()
    {

        // "AudioStock"Sprite一覧
        Dictionary<int, Dictionary<int, string>> seAudioList = new Dictionary<int, Dictionary<int, string>>() {
            {
                AudioSeType.UI,
                new Dictionary<int, string>
                {
                    { AudioSeType.BUTTON_NO, "se_ui_" + AudioSeType.BUTTON_NO},
                    { AudioSeType.LVUP_NO, "se_ui_" + AudioSeType.LVUP_NO}
                }
            }
        };

        // SE情報を取得に使うサウンドリスト
        Singleton<AudioClipMakeManage>.GetInstance().Create(seAudioList, this.entrySeClip, this);
    }

    /// <summary>
    /// サウンドリスト読み込み
    /// </summary>
    /// <param name="audio_type"></param>
    /// <param name="no"></param>
    /// <param name="clip"></param>
    public void entrySeClip(int audio_type, int no, AudioClip clip)
    {
        // This is the callback passed to AudioClipMakeManage.Create in requestSoundLoad. Each
        // created clip is logged and registered with AudioManage under its type and number,
        // including the UI/BUTTON_NO pair that transitionBattleScene plays.
        DebugLogger.Log("entrySeClip[" + audio_type + "][" + no + "]");
        SingletonMonoBehaviour<AudioManage>.GetInstance().entrySeClip(audio_type, no, clip);
    }

    /// <summary>
    /// 3-6.画像Loadコールバック
    /// </summary>
    /// <param name="isSuccess"> 成否 </param>
    /// <param name="type"> LoadするAssetのタイプ </param>
    /// <param name="url"> URL </param>
    /// <param name="loadingData"> 対象となるLoadデータの情報 </param>
    /// <param name="cbParam"> モデルロード時のコールバックで渡されるパラメータ </param>
    private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
    {
        // Only successful loads are logged here; nothing is stored or retried in this callback.
        if (isSuccess)
        {
            // 読み込み成功時の処理を書く
            Debug.Log("request Success : " + url);
        }
    }

    /// <summary>
    /// 4.Imageの切り取り関数
    /// </summary>
    private void settingImage()
    {

        // ウィンドウの設定
        WindowHeader = Common.sliceTexture2D(_loadTextureList["main_ui_window_slice_window002"] as Texture2D, 16, 16, new Vector2(0.5f, 0.5f));
        // These keys must be among the cut-image requests: the indexer throws KeyNotFoundException
        // for a missing key, and "as Texture2D" yields null if the stored object is not a
        // Texture2D. WindowHeader is sliced from slice_window002 on the line above.
        WindowBody = Common.sliceTexture2D(_loadTextureList["main_ui_window_slice_window000"] as Texture2D, 16, 16, new Vector2(0.5f, 0.5f));
        WindowButton = Common.sliceTexture2D(_loadTextureList["main_ui_button_9pachi_Button"] as Texture2D, 18, 32, new Vector2(0.5f, 0.5f));

        // ﾕﾆｯﾄ選択ﾘｽﾄ
        this.setSelectUnitSpriteList();

        // ParticleLvUp
        {
            string[] pnl = { "lvup" };
            List<GameObject> particleList = PjCommon.loadParticle(pnl, "UI", "UI", 200);
            // lvupPrefab first holds the loaded prefab and is then replaced by its instance. After
            // this block it refers to the scene object, and lvupParticle is that object's
            // ParticleSystem.
            this.lvupPrefab = particleList[0];

            this.lvupPrefab = Instantiate(lvupPrefab);

            Vector3 lvupPosition = new Vector3(0.0f, 2.0f, -70.0f);
            this.lvupPrefab.transform.localPosition = lvupPosition;


            Transform[] transformArr = this.lvupPrefab.transform.GetComponentsInChildren<Transform>();
            foreach (Transform trans in transformArr)
            {
                // Every transform under the instance, the root included, is moved to the UI layer.
                trans.gameObject.layer = LayerMask.NameToLayer("UI");
            }

            this.lvupPrefab.name = "ParticleLvup";
            this.lvupParticle = this.lvupPrefab.GetComponent<ParticleSystem>();
        }




        // One GoldControl instance is created under the Canvas. It must exist before
        // setGoldAndIngotControlData, which returns early when goldControlPrefab is null.
        GameObject[] goldControlArr = GameObjectFactory.createFromPrefab("GoldControl", "ObjGoldControl", 1, "UI", (int)Layer.UI, _canvasObj.transform, new Vector3(84.0f, 288.0f, 0.0f));
        goldControlPrefab = goldControlArr[0];
        setGoldAndIngotControlData();

        // Both scroll views are built here, but only the level view is activated; the car view
        // stays hidden until the garage is pushed.
        _gameLvSelectController.GameLvScrollController.createGameLvSelectView();
        _gameLvSelectController.gameObject.SetActive(true);
        _carSelectController.CarScrollController.createCarSelectView();
        this._navigationController.SetBackButton(
            this._loadSpriteList["main_ui_button_btn_back"] as Sprite,
            this._textData.getTextData("GARAGE_LABEL_GARAGE"),
            18,
            Color.black
            );
        _navigationControllerObj.SetActive(true);

        // The boost shows as active when an end time is stored, and the second argument tells
        // whether the user holds any ingots. The countdown coroutine starts only when the boost
        // manager reports boost time.
        _boostManage.setBoost(_garageData.boostEndTime > 0, _userData.getIngotSum() > 0);
        if (_boostManage.isBoostTime())
        {
            StartCoroutine(boostTimeCount());
        }
    }

    public void setSelectUnitSpriteList()
    {
        int carID = this.UserData.getSelectCarID();
        // The key is built from the selected car id, so car 12 reads "unit_0000012_0". The texture
        // exists only if that car was in CarDataList when the image requests were built; otherwise
        // the indexer throws.
        selectUnit = Common.sliceTexture2D(_loadTextureList[string.Format("unit_{0:D7}_0", carID)] as Texture2D, 72, 96, new Vector2(0.5f, 0.5f));
    }

    public void exeUpgradeCars(System.Action beginAction = null, System.Action endAction = null)
    {
        // The upgrade coroutine runs on this MonoBehaviour, and both callbacks are optional. The
        // back button of the navigation controller calls this with none.
        StartCoroutine(_carSelectController.CarScrollController.actionUpgradeButton(beginAction, endAction));
    }

    /// <summary>
    /// 5.通貨の設定処理
    /// </summary>
    private void setGoldAndIngotControlData()
    {
        if (goldControlPrefab == null)
        {
            return;
        }

        GameObject goldControlBg = Common.getFindGameObject(goldControlPrefab, "Back");
        UIImageFactory.setImageUI(goldControlBg, this._loadSpriteList["main_ui_window_money_bar"] as Sprite);
        // Gold and ingot share one layout and differ only in child-name prefix, icon and amount.
        // The ingot amount is the sum that getIngotSum returns.
        setGoldAndIngotControlData("Gold", this._loadSpriteList["main_ui_icon_coin"] as Sprite, this.UserData.getGoldSum(), out _goldLabel, out _goldSubLabel);
        setGoldAndIngotControlData("Ingot", this._loadSpriteList["main_ui_icon_ingot"] as Sprite, this.UserData.getIngotSum(), out _ingotLabel, out _ingotSubLabel);
    }

    private void setGoldAndIngotControlData(
        string objectName,
        Sprite iconSprite,
        long objectValue,
        out Text labelRef,
        out Text subLabelRef
        )
    {
        // For "Gold" the children are GoldGroup, then GoldIcon, GoldLabel and GoldSubLabel inside
        // it. The amount always goes to the main label and the sub label is cleared, so any
        // earlier swap state is reset by this call.
        GameObject goldControlGroup = Common.getChildGameObject(goldControlPrefab, objectName + "Group");

        GameObject goldControlIcon = Common.getFindGameObject(goldControlGroup, objectName + "Icon");
        GameObject goldControlLabel = Common.getFindGameObject(goldControlGroup, objectName + "Label");
        GameObject goldControlSubLabel = Common.getFindGameObject(goldControlGroup, objectName + "SubLabel");

        UIImageFactory.setImageUI(goldControlIcon, iconSprite);
        UITextFactory.setTextUI(goldControlLabel, Common.getValueCommaStr(objectValue));

        labelRef = goldControlLabel.GetComponent<Text>();
        labelRef.font = Common.DEFAULT_FONT;

        subLabelRef = goldControlSubLabel.GetComponent<Text>();
        subLabelRef.font = Common.DEFAULT_FONT;
        subLabelRef.text = string.Empty;
    }

    public void changeGoldLabelMainAndSub()
    {
        // The gold main label decides the direction for both currencies. An empty main label means
        // the amounts sit in the sub labels and move back; otherwise they move to the sub labels.
        // The ingot pair is assumed to be in the same state.
        if (_goldLabel.text == string.Empty)
        {
            _goldLabel.text = _goldSubLabel.text;
            _goldSubLabel.text = string.Empty;

            _ingotLabel.text = _ingotSubLabel.text;
            _ingotSubLabel.text = string.Empty;
        }
        else
        {
            _goldSubLabel.text = _goldLabel.text;
            _goldLabel.text = string.Empty;

            _ingotSubLabel.text = _ingotLabel.text;
            _ingotLabel.text = string.Empty;
        }
    }

    public void transitionBattleScene()
    {
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO
            );

        // The loaders and garage data are freed and a collection is forced before the Battle scene
        // is requested. transitionShopScene does the same without the button sound.
        _dataLoaderMgr.free();
        _localFileMgr.Free();
        _garageData.Free();
        System.GC.Collect();

        SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Battle");
    }

    public void transitionShopScene()
    {
        _dataLoaderMgr.free();
        _localFileMgr.Free();
        _garageData.Free();
        System.GC.Collect();

        SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Shop");
    }

    public void updateGoldControlData(long gold)
    {
        // Stores the new gold amount and then redraws both currencies, which puts both amounts
        // back on their main labels.
        this.UserData.Gold = gold;
        setGoldAndIngotControlData();
    }

    public void exeFadeInBG()
    {
        StartCoroutine(fadeInBG());
    }

    /// <summary>
    /// Alpha goes from 0 to 1 over 0.3 seconds of frame time; at time 0.15 it is Lerp(0, 1, 0.5) =
    /// 0.5. The loop can end before time reaches exactly 0.3, so alpha is set to 1 afterwards. The
    /// label swap at the end runs once per fade.
    /// </summary>
    public IEnumerator fadeInBG()
    {
        this._coinParticle.Play();

        CanvasGroup canvasGroup = this._bgObj.GetComponent<CanvasGroup>();
        float fadeAlpha = 0.0f;

        float interval = 0.3f;
        float time = 0.0f;
        while (time <= interval)
        {
            fadeAlpha = Mathf.Lerp(0.0f, 1.0f, time / interval);
            canvasGroup.alpha = fadeAlpha;
            time += Time.deltaTime;
            yield return 0;
        }
        canvasGroup.alpha = 1.0f;

        changeGoldLabelMainAndSub();
    }

    public void exeFadeOutBG()
    {
        StartCoroutine(fadeOutBG());
    }

    public IEnumerator fadeOutBG()
    {
        // Stop alone would let live particles finish; Clear removes them at once.
        this._coinParticle.Stop();
        this._coinParticle.Clear();

        CanvasGroup canvasGroup = this._bgObj.GetComponent<CanvasGroup>();
        float fadeAlpha = 1.0f;
        
        float interval = 0.3f;
        float time = 0.0f;
        while (time <= interval)
        {
            // This is the mirror of fadeInBG, going from 1 to 0 over 0.3 seconds, with alpha set
            // to 0 afterwards because the loop can stop short of the full interval.
            fadeAlpha = Mathf.Lerp(1.0f, 0.0f, time / interval);
            canvasGroup.alpha = fadeAlpha;
            time += Time.deltaTime;
            yield return 0;
        }
        canvasGroup.alpha = 0.0f;

        changeGoldLabelMainAndSub();
    }

    public void createUnlockGameLvWindow()
    {
        // When a car unlocks with this level, createNewCarWindow is passed to the unlock cut-in
        // window as its action; otherwise the action is null.
        bool existsUnlockCar = Singleton<lm_car_data>.GetInstance().isExistsUnlockCar((byte) this._unlockGameLvId);

        UnityEngine.Events.UnityAction showNewCarWindowAction = null;
        if (existsUnlockCar)
        {
            showNewCarWindowAction = this.createNewCarWindow;
        }

        UISliceWindowFactory.createSliceCutInWindow(
            this.WindowBody, "UI", (int)EBattleUILayer.EFFECT,
            this.TextData.getTextData("MAIN_LABEL_UNLOCK_TEXT"),
            20, TextAnchor.MiddleCenter, Color.white, new Color(0.0f, 0.0f, 0.0f, 0.75f), 1.8f,
            this.CanvasObj.transform,
            showNewCarWindowAction
            );
    }

    public void createNewCarWindow()
    {
        UISliceWindowFactory.createSliceCutInWindow(
            this.WindowBody, "UI", (int)EBattleUILayer.EFFECT,
            this.TextData.getTextData("MAIN_LABEL_CAN_BUY_NEW_CAR"),
            20, TextAnchor.MiddleCenter, Color.white, new Color(0.0f, 0.0f, 0.0f, 0.75f), 1.8f,
            this.CanvasObj.transform
            );
    }

    public void isBuyOrUpgreadCar()
    {
        // The result turns the "new" badge on the level view's garage button on or off.
        bool carBuyOrUpgrade = this._carSelectController.CarScrollController.isBuyOrUpgreadCar();
        DebugLogger.Log("isBuyOrUpgreadCar : " + carBuyOrUpgrade);
        this._gameLvSelectController.GameLvScrollController.setActiveGarageNewImageObj(carBuyOrUpgrade);
    }

    public void purchasedBoostByIngot(long boostEndTime, long freeIngot, long ingot)
    {
        // Only the ingot display is rebuilt here, which puts the ingot amount on its main label
        // before the check below.
        _garageData.boostEndTime = boostEndTime;
        _userData.FreeIngot = freeIngot;
        _userData.Ingot = ingot;
        setGoldAndIngotControlData(
                "Ingot",
                this._loadSpriteList["main_ui_icon_ingot"] as Sprite,
                this.UserData.getIngotSum(),
                out _ingotLabel,
                out _ingotSubLabel
                );
        // The ingot amount goes to the slot the gold amount shows in, so both keep switching together.
        if (_goldLabel.text == string.Empty)
        {
            _ingotSubLabel.text = _ingotLabel.text;
            _ingotLabel.text = string.Empty;
        }
        // The countdown reads the new boostEndTime.
        StartCoroutine(boostTimeCount());
    }

    private IEnumerator boostTimeCount()
    {
        int minute = 0;
        int second = 0;

        do
        {
            // boostEndTime is read on every pass, so a later change takes effect on the next
            // 0.1-second tick.
            DateTime dt = MathUtil.conversionUnixTimeToDateTime(_garageData.boostEndTime).ToUniversalTime();
            DateTime now = DateTime.Now.ToUniversalTime();

            TimeSpan remainingTime = (dt - now);

            // Whole minutes, hours included, so with 1h 05m left this shows 65:00.
            minute = (int)remainingTime.TotalMinutes;
            // With 1 minute 30.5 seconds left, minute is 1 and second is 30. With the boost
            // already 5 seconds past, minute is 0 and second is -5: the break is skipped, the text
            // is set once, and the loop condition (minute > 0 or second >= 0) then fails.
            second = remainingTime.Seconds;

            // Ends when the boost ends (less than a second left).
            if (minute == 0 && second == 0)
            {
                break;
            }

            _boostManage.boostTextTime.text = Common.fillZero(minute,0) + ":" + Common.fillZero(second,2);

            yield return new WaitForSeconds(0.1f);

        } while (minute > 0 || second >= 0);

        // On either exit the boost display is switched off and the stored end time is reset to 0,
        // so settingImage treats the boost as inactive afterwards.
        _boostManage.setBoost(false, _userData.getIngotSum() > 0);
        _garageData.boostEndTime = 0;
    }

    #endregion

    /// <summary>
    /// TapJoyテスト用デリゲートクラス
    /// </summary>
    public class TestTapjoyDelegate : AdvertiseTapjoy.AdvertiseTapjoySceneDelegate
    {
        /// <summary>
        /// 広告コンテンツ表示可能が通知
        /// </summary>
        /// <param name="placement"></param>
        public override void HandlePlacementContentReady(TJPlacement placement)
        {
            // When a placement reports its content is ready, the content is shown through the
            // AdvertiseTapjoy singleton.
            AdvertiseTapjoy tapjoyManager = AdvertiseTapjoy.GetInstance();
            tapjoyManager.ShowContents();
        }
    }
}
