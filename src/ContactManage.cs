/*
 * Drives the contact scene's startup. Start gathers the shared singletons, hands this component to
 * the loader, file and database managers, and asks the local database to check its version. Only a
 * hash match or a finished download lets getSceneData run. That coroutine waits for user data,
 * saves text data, queues one sprite and one texture request and starts checkLoadAllEnd.
 * checkLoadAllEnd polls the loader every frame: on failure it reports a load error, and on success
 * it stores the loaded images, builds the navigation bar and contact view in settingImage, and
 * ends loading. The loaders and text data are exposed so ContactView and
 * ContactNavigationViewController can use them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UI;

/// <summary>
/// お問い合わせ管理クラス
/// </summary>
public class ContactManage : MonoBehaviourCustom
{
    /// <summary>
    /// Start fetches the ContactNavigationViewController from this object, settingImage puts the
    /// arc image on its NavigationBar child, and the object is activated only at the end of
    /// settingImage.
    /// </summary>
    [SerializeField]
    private GameObject _navigationControllerObj;

    /// <summary>
    /// Start overwrites this with the component found on _navigationControllerObj, so any value set
    /// in the inspector is not kept.
    /// </summary>
    [SerializeField]
    private ContactNavigationViewController _navigationController;

    [SerializeField]
    private ContactView _contactView;

    /// <summary>
    /// Receives loadError on either failure path and endLoading once the scene is built.
    /// </summary>
    private LoadScene _loadScene;

    private DataLoaderMgr _dataLoaderMgr;
    /// <summary>
    /// Exposed so the navigation controller can free the loader when the scene is left.
    /// </summary>
    public DataLoaderMgr DataLoaderMgr { get { return _dataLoaderMgr; } }

    private LocalFileManage _localFileMgr;
    public LocalFileManage LocalFileMgr { get { return _localFileMgr; } }

    private LocalDataBase _localDataBase;

    private StockImageData _stockImageData;

    private TextData _textData;
    /// <summary>
    /// ContactView.Startup reads its four button labels from this, so it must be set before
    /// settingImage runs.
    /// </summary>
    public TextData TextData { get { return _textData; } }

    private UserData _userData;
    public UserData UserData { get { return _userData; } }

    private Dictionary<string, object> _loadSpriteList;
    /// <summary>
    /// Both lists stay null until loadAllEndSetting fills them from the loader's stocks.
    /// </summary>
    public Dictionary<string, object> LoadSpriteList { get { return _loadSpriteList; } }
    private Dictionary<string, object> _loadTextureList;
    public Dictionary<string, object> LoadTextureList { get { return _loadTextureList; } }

    //--------------------------------------------------------
    // ↓↓↓初期化処理系↓↓↓
    //--------------------------------------------------------

    void Start()
    {
        this.startSetting();

        _navigationController = _navigationControllerObj.GetComponent<ContactNavigationViewController>();

        _loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();

        _dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();
        _localFileMgr = Singleton<LocalFileManage>.GetInstance();
        _localDataBase = Singleton<LocalDataBase>.GetInstance();
        _stockImageData = Singleton<StockImageData>.GetInstance();

        _textData = Singleton<TextData>.GetInstance();
        _userData = Singleton<UserData>.GetInstance();

        // Each manager receives this component before the database check and before any load
        // request is issued.
        _dataLoaderMgr.setup(this);
        _localFileMgr.setup(this);
        _localDataBase.setup(this);

        //localDatabaseチェック
        _localDataBase.checkVersionAndUpdate(this.checkEndCb);
    }

    /// <summary>
    /// 念のためのデータベースのアップデート済みチェック用コールバック。
    /// </summary>
    private void checkEndCb(LocalDataBase.ResultCode code)
    {
        Debug.Log("ローカルデータベースチェック終了。\n" + "code：" + code);
        // Only a hash match or a finished download lets the scene load; any other code is
        // reported as a load error.
        if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            //画面データの取得開始
            StartCoroutine(this.getSceneData());
        }
        else
        {
            Debug.LogError("ローカルデータベースのダウンロードに失敗");
            _loadScene.loadError(null);
        }
    }

    /// <summary>
    /// 画面を生成するためのデータ取得系処理
    /// </summary>
    /// <returns>The scene data.</returns>
    private IEnumerator getSceneData()
    {
        // Starts the user data request. The loop below polls isGetData once per frame and waits
        // until it reports true, so the text save and image requests never begin before user data
        // has arrived.
        _userData.checkGetUserData(this);

        //ユーザーデータ取得終了待ち。
        while (_userData.isGetData() == false)
        {
            yield return null;
        }

        //load DB
        accessLocalDb();

        //load Image
        requestImageLoad();

        //ロード処理で必要なフレーム待ちのためコルーチンで待機
        StartCoroutine(this.checkLoadAllEnd());
    }

    /// <summary>
    /// Polls the loader once per frame and checks for a finished load first, so if end and failure
    /// are both reported in the same frame the scene still builds. The yield sits before the loop
    /// test, so setup runs one frame after the loader reports the end.
    /// </summary>
    private IEnumerator checkLoadAllEnd()
    {
        bool load_end = false;

        //Image,DBロード終了待ち
        do
        {
            if (_dataLoaderMgr.isLoadingEnd())
            {
                load_end = true;
            }
            else
            {
                // On failure the load error is raised and the coroutine stops, so neither
                // loadAllEndSetting nor endLoading runs.
                if (_dataLoaderMgr.isFailedLoading())
                {
                    //ローディング失敗時の処理
                    _loadScene.loadError(null);

                    yield break;
                }
            }
            yield return null;
        } while (load_end == false);

        //全ロード終了時の処理
        Debug.Log("全ての読み込みが完了！");

        // endLoading is called only after the images are stored and the view has been built and
        // pushed.
        this.loadAllEndSetting();
        _loadScene.endLoading();
    }

    /// <summary>
    /// 全てのロードが終了後の、このシーンをセッティングする処理。
    /// </summary>
    private void loadAllEndSetting()
    {
        // Both stocks are keyed by the request keys used in requestImageLoad. StockImageData turns
        // them into the lists that settingImage reads by those same keys.
        Dictionary<string, object> sprite_data = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
        Dictionary<string, object> texture_data = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

        _loadSpriteList = _stockImageData.setLoadSpriteData(sprite_data);
        _loadTextureList = _stockImageData.setLoadTextureData(texture_data);

        //Image設定
        this.settingImage();
    }

    //--------------------------------------------------------
    // ↓↓↓各シーン毎に使い分け必須の処理系↓↓↓
    //--------------------------------------------------------

    /// <summary>
    /// データロード＠ローカルデータベース
    /// </summary>
    private void accessLocalDb()
    {
        // テキストデータ。
        _textData.saveTextData();

    }

    /// <summary>
    /// 画像リクエストロード＠サーバー
    /// </summary>
    private void requestImageLoad()
    {
        //request image
        //loadするシートのリストと画像名を指定。
        Dictionary<string, string> _requestSpriteAssetList = new Dictionary<string, string>()
        {
            //ボタン
            {"contact_ui_button_btn_back", "common/button/btn_back"}
        };
        //テクスチャ
        Dictionary<string, string> _requestTextureAssetList = new Dictionary<string, string>()
        {
            //ウインドウ
            {"contact_ui_window_ui_arc", "common/window/ui_arc00"}
        };

        //スプライトロード
        foreach (KeyValuePair<string, string> data in _requestSpriteAssetList)
        {
            // The value is a server path turned into a URL. The key is what the loaded image is
            // later looked up by, for example contact_ui_window_ui_arc in settingImage, so keys
            // and lookups must match.
            string url = Common.GetDataImgServerURL(data.Value);

            //アドデータを生成。
            Dictionary<string, object> add_data = this.setRequestSpriteAddData(data.Key);

            _dataLoaderMgr.requestLoad(
                DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE,
                data.Key,
                url,
                add_data,
                this.onEndLoadImage);
        }

        //テクスチャロード
        foreach (KeyValuePair<string, string> data in _requestTextureAssetList)
        {
            string url = Common.GetDataImgServerURL(data.Value);
            // Texture requests pass no add data. Both kinds report to onEndLoadImage, which only
            // logs successes, so a failed load is noticed only through isFailedLoading in
            // checkLoadAllEnd.
            _dataLoaderMgr.requestLoad(
                DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE,
                data.Key,
                url,
                null,
                this.onEndLoadImage);
        }
    }

    /// <summary>
    /// スプライト生成時に渡すアドデータのセット
    /// </summary>
    /// <returns>The request sprite add data.</returns>
    /// <param name="image_name">Image_name.</param>
    private Dictionary<string, object> setRequestSpriteAddData(string image_name)
    {
        //pivotを指定しないとデフォルトで0.5になる。
        // Always null, so sprites are built with the loader's default pivot.
        return null;
    }

    /// <summary>
    /// 画像ロード終了時コールバック
    /// </summary>
    /// <param name="isSuccess">If set to <c>true</c> is success.</param>
    /// <param name="type">Type.</param>
    /// <param name="url">URL.</param>
    /// <param name="loadingData">Loading data.</param>
    /// <param name="cbParam">Cb parameter.</param>
    private void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
    {
        // リクエスト成功
        if (isSuccess)
        {
            Debug.Log("request Success : " + url);
        }
    }

    /// <summary>
    /// 画像を設置する処理
    /// </summary>
    private void settingImage()
    {
        // 作成したViewをNavigationControllerに設置
        UIImageFactory.setImageUI(
            Common.getChildGameObject(_navigationControllerObj, "NavigationBar"),
            "ImageArc",
            _loadTextureList["contact_ui_window_ui_arc"] as Texture2D,
            Color.white,
            new Rect(0, 0, 450, 152),
            new Vector2(0.5f, 0),
            new Vector3(0, -100, 0),
            new Vector3(1, -1, 1));

        // 配置objをセッティング
        _contactView.Startup();

        //画面(View)をスタックへ格納
        _navigationController.Push(_contactView);

        // return利用時(具体的にはPopup側)にbackButtonLabelを書き換えないように修正
        _navigationController.IsUpdateBackButtonLabel = false;

        //戻るボタン
        Sprite sprite = Resources.Load<Sprite>("Image/UI/Button/btn_back");
        // The back button sprite comes from Resources rather than the image server, and its label
        // comes from TextData at size 18 in black. The arc texture above is read from
        // _loadTextureList, so settingImage must run after loadAllEndSetting or that lookup fails.
        _navigationController.SetBackButton(
            sprite, 
            _textData.getTextData("CONTACT_LABEL_CONTACT"),
            18,
            Color.black);

        // The navigation object is switched on only after the view is pushed and the back button
        // is styled, and the back button object is switched on after that.
        _navigationControllerObj.SetActive(true);

        _navigationController.BackButtonObj.SetActive(true);
    }
}
