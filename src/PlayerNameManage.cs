/*
 * Drives the player-name scene. Start gets the shared singletons, hands this component to the
 * loader, file and database managers, and asks the local database to check its version. Only a
 * hash match or a finished download goes on to getSceneData, which waits for user data, reads text
 * data, requests the scene images and then polls the loader in checkLoadAllEnd until everything
 * has loaded or something has failed. When loading ends, the loaded sprite and texture
 * dictionaries are stored, two bundled button sprites are added, and settingImage builds the
 * navigation bar and pushes the name view. Renaming checks the typed name, calls the rename API in
 * a coroutine and then re-enables the view's OK button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤー名メインクラス
/// </summary>
public partial class PlayerNameManage : MonoBehaviourCustom
{
    /// <summary>
    /// Root of the navigation bar. It is searched for the NavigationBar child, and it is activated
    /// only after the name view has been pushed.
    /// </summary>
    [SerializeField]
    private GameObject _navigationControllerObj;
    [SerializeField]
    private Camera _mainCamera;
    /// <summary>
    /// Assigned in the inspector, but Start replaces it with the component found on
    /// _navigationControllerObj.
    /// </summary>
    [SerializeField]
    private PlayerNameNavigationViewController _navigationController;
    [SerializeField]
    private PlayerNameView _playerNameView;
    private LoadScene _loadScene;
    private DataLoaderMgr _dataLoaderMgr;
    private LocalFileManage _localFileMgr;
    private LocalDataBase _localDataBase;
    private StockImageData _stockImageData;
    private TextData _textData;
    private UserData _userData;
    /// <summary>
    /// These two dictionaries stay null until loadAllEndSetting runs, so the public getters below
    /// return null before loading has finished.
    /// </summary>
    private Dictionary<string, object> _loadSpriteList;
    private Dictionary<string, object> _loadTextureList;

    public DataLoaderMgr DataLoaderMgr { get { return _dataLoaderMgr; } }

    public LocalFileManage LocalFileMgr { get { return _localFileMgr; } }

    public TextData TextData { get { return _textData; } }

    public UserData UserData { get { return _userData; } }

    public Dictionary<string, object> LoadSpriteList { get { return _loadSpriteList; } }

    public Dictionary<string, object> LoadTextureList { get { return _loadTextureList; } }

    /// <summary>
    /// 初期化処理
    /// </summary>
    void Start()
    {
        // 共通処理の呼び出し.この処理は一番最初に呼び出してください
        startSetting();

        // NavigationControllerの取得
        _navigationController = _navigationControllerObj.GetComponent<PlayerNameNavigationViewController>();

        // ロードシーンのインスタンスの取得(非破棄)
        _loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();

        // 読み込みデータマネージャーの取得(非破棄)
        _dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();

        // ローカルファイルマネージャーの取得(非破棄)
        _localFileMgr = Singleton<LocalFileManage>.GetInstance();

        // ローカルデータベースの取得(非破棄)
        _localDataBase = Singleton<LocalDataBase>.GetInstance();

        // 描画用のデータを格納するクラス
        _stockImageData = Singleton<StockImageData>.GetInstance();

        // テキストデータを格納するクラス
        _textData = Singleton<TextData>.GetInstance();

        // ユーザ情報を格納するクラス
        _userData = Singleton<UserData>.GetInstance();

        //各マネージャーのセットアップ
        _dataLoaderMgr.setup(this);
        // Each manager receives this component through setup before checkVersionAndUpdate or any
        // coroutine below uses it.
        _localFileMgr.setup(this);
        _localDataBase.setup(this);

        // ローカルデータベースのバージョンチェック&DL処理
        _localDataBase.checkVersionAndUpdate(checkEndCb);
    }

    /// <summary>
    /// ローカルデータベースのチェック終了時
    /// </summary>
    /// <param name="code"></param>
    private void checkEndCb(LocalDataBase.ResultCode code)
    {
        // Runs as the callback of checkVersionAndUpdate, so getSceneData can start only after the
        // version check has reported a result.
        UnityEngine.Debug.Log("ローカルデータベースチェック終了。\ncode：" + code);

        // データベースの最新バージョンチェック後しか設定しないものはここで記述
        if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            // 各DBの情報取得
            StartCoroutine (getSceneData());
        }
        else
        {
            // Any other result is reported as a load error.
            UnityEngine.Debug.LogError("ローカルデータベースのダウンロードに失敗");
            // loadError is given null. No coroutine starts on this branch, so no user data or
            // images are requested.
            _loadScene.loadError(null);
        }
    }

    /// <summary>
    /// シーンに必要なデータの取得処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator getSceneData()
    {
        // ユーザ情報取得（中でAPI取りに行くので、完了したか毎回確認している）
        _userData.checkGetUserData(this);

        // checkGetUserData may issue an API request, so the coroutine yields one frame at a time.
        // The loop has no frame limit and ends only when isGetData returns true.
        while (!_userData.isGetData()) { yield return null; }

        // ローカルデータベースへのアクセス
        accessLocalDb();

        // 画像の取得リクエスト
        requestImageLoad();

        // 読み込みの終了を待つ
        StartCoroutine( checkLoadAllEnd() );
    }

    /// <summary>
    /// 画像読み込み終了待ち
    /// </summary>
    /// <returns></returns>
    private IEnumerator checkLoadAllEnd()
    {
        // isLoadingEnd is checked before isFailedLoading, so if both are true in the same frame
        // the load counts as finished. On failure the coroutine stops without calling
        // loadAllEndSetting or endLoading.
        bool load_end = false;

        do
        {
            if ( _dataLoaderMgr.isLoadingEnd() ) { 
                  load_end = true;
            }else if ( _dataLoaderMgr.isFailedLoading() ) {
                //読み込み失敗した時の処理
                _loadScene.loadError(null);
                yield break;
            }
           
            // The yield also runs after load_end has been set, so loadAllEndSetting runs one frame
            // after the loader reports completion.
            yield return null;
        }while (!load_end);

        UnityEngine.Debug.Log ("全ての読み込みが完了！");

        // 読み込み完了時の後処理
        loadAllEndSetting();

        // 読み込み演出(あれば)が終了したらendLoadingを呼ぶ
        _loadScene.endLoading();
    }

    /// <summary>
    /// 全ての読み込みが終わったあとの必要な後処理
    /// </summary>
    private void loadAllEndSetting()
    {
        // 読み込んだ画像データを管理クラスの方に記録
        Dictionary<string, object> load_sprite_images = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
        Dictionary<string, object> load_texture_images = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);
        // The dictionaries returned by setLoadSpriteData and setLoadTextureData become the lists
        // exposed by the getters, and the scene-only entries below are added to the returned
        // sprite dictionary.
        _loadSpriteList = _stockImageData.setLoadSpriteData(load_sprite_images);
        _loadTextureList = _stockImageData.setLoadTextureData(load_texture_images);

        //このシーンだけのデータはここで設定
        _loadSpriteList.Add ("playername_ui_button_common_button000", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button000")));
        // Dictionary.Add throws ArgumentException if the key already exists, so these two keys
        // must not also be delivered by the loader.
        _loadSpriteList.Add ("playername_ui_button_common_button001", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")));

        // 全ての必要な準備の終了タイミングをつくる
        settingImage();
    }

    /// <summary>
    /// ローカルデータベースへアクセス
    /// </summary>
    private void accessLocalDb()
    {
        // テキストデータをデータベースから取得
        _textData.saveTextData();
    }

    /// <summary>
    /// このシーンで必要な画像へのリクエスト
    /// </summary>
    private void requestImageLoad()
    {
        // このシーンで使うsprite画像の取得
        Dictionary<string, string> images = new Dictionary<string, string>
        {
            { "playername_ui_button_btn_back", "common/button/btn_back" },
        };

        // このシーンで使うtexture画像の取得リスト
        Dictionary<string, string> texs = new Dictionary<string, string>
        {
            { "playername_ui_window_ui_arc", "common/window/ui_arc00" },
        };

        // Each request uses its key as the loader id, and Common.GetDataImgServerURL turns the
        // relative path into the request URL. For example, "playername_ui_button_btn_back" is
        // fetched from the URL built from "common/button/btn_back".
        foreach( KeyValuePair<string, string> data in images )
        {
            string url = Common.GetDataImgServerURL(data.Value);
            // setRequestSpriteAddData returns null, so sprite requests carry no extra display
            // data, the same as the texture requests below.
            Dictionary<string,object> impData = setRequestSpriteAddData(data.Key);

            _dataLoaderMgr.requestLoad (DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, data.Key, url, impData, onEndLoadImage);
        }

        foreach( KeyValuePair<string, string> data in texs )
        {
            string url = Common.GetDataImgServerURL(data.Value);
            _dataLoaderMgr.requestLoad (DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, data.Key, url, null, onEndLoadImage);
        }
    }

    /// <summary>
    /// 読み込む画像のsprite表示設定情報を作って返す
    /// </summary>
    /// <param name="image_name"></param>
    /// <returns></returns>
    private Dictionary<string,object> setRequestSpriteAddData( string image_name )
    {
        return null;
    }

    /// <summary>
    /// 画像読み込み完了
    /// </summary>
    /// <param name="isSuccess">Is success.</param>
    /// <param name="type">Type.</param>
    /// <param name="url">URL.</param>
    /// <param name="loadingData">Loading data.</param>
    /// <param name="cbParam">Cb param.</param>
    private void onEndLoadImage( bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam ){
        // Only successes are logged here. Failures are detected by checkLoadAllEnd through
        // isFailedLoading.
        if( isSuccess ){
            UnityEngine.Debug.Log ("request Success : " + url);
        }
    }

    /// <summary>
    /// 画像類の更新
    /// </summary>
    private void settingImage()
    {
        // NavigationBarImageArc
        UIImageFactory.setImageUI(Common.getChildGameObject(_navigationControllerObj, "NavigationBar"), "ImageArc", _loadTextureList["playername_ui_window_ui_arc"] as Texture2D, Color.white, new Rect(0f,0f,450f,152f), new Vector2(0.5f,0f),new Vector3(0f,-100f,0f), new Vector3(1f,-1f,1f));

        // Startup fills the view's labels from _textData and registers its listeners, so it runs
        // before the view is pushed.
        _playerNameView.Startup ();

        // Navigationにビューをセット
        _navigationController.Push(_playerNameView);
        //UpdateBackButtonLabelプロパティを更新防止用にfalseに変更
        _navigationController.IsUpdateBackButtonLabel = false;

        // This back-button sprite is loaded from Resources, not from the btn_back sprite requested
        // from the image server.
        Sprite backButton = Resources.Load<Sprite>("Image/UI/Button/btn_back");
        _navigationController.SetBackButton(backButton, _textData.getTextData("PLAYERNAME_LABEL_PLAYERNAME"), 18, Color.black);

        // NavigationBarの戻るボタンをアクティブに
        _navigationControllerObj.SetActive( true );
        // The back button is enabled only after its image and label have been set.
        _navigationController.BackButtonObj.SetActive( true );
    }

    /// <summary>
    /// プレイヤー名変更実行
    /// </summary>
    /// <param name="playerName"></param>
    public void exeUserRename(string playerName)
    {
        // Empty or null input shows the can-not-use alert and re-enables OK at once, without
        // waiting for the alert's callback.
        if (string.IsNullOrEmpty(playerName))
        {
            exeUserRenameNg(playerName);

            _playerNameView.ButtonOk.interactable = true;
        }
        else
        {
            // A name must pass two limits: its character count against INPUT_USER_NAME_STRING_MAX
            // and its UTF-8 byte length against INPUT_USER_NAME_BYTE_MAX. For example, six kana
            // are 6 characters but 18 UTF-8 bytes, so such a name can pass the first check and
            // still fail the second.
            if (playerName.Length <= GameLib.Def.INPUT_USER_NAME_STRING_MAX)
            {
                byte[] byteUserName = System.Text.Encoding.UTF8.GetBytes(playerName);

                if (byteUserName.Length <= GameLib.Def.INPUT_USER_NAME_BYTE_MAX)
                {
                    // Only this path calls the API. The return skips the alert below, and
                    // OnPressOkButton re-enables OK when the request ends.
                    StartCoroutine(OnPressOkButton(playerName));

                    return;
                }
            }

            // Names over either limit reach this alert, and its callback is what re-enables the OK
            // button.
            Singleton<SceneAlertManager>.GetInstance().show(
                string.Empty,
                this.TextData.getTextData("PLAYERNAME_LABEL_CAN_NOT_USE"),
                null,
                this.TextData.getTextData("PLAYERNAME_BUTTON_CAN_NOT_USE_OK"),
                null,
                () => {
                    _playerNameView.ButtonOk.interactable = true;
                },
                null,
                false,
                _mainCamera,
                "UI"
            );
        }
    }

    /// <summary>
    /// Builds a UserRenameApi request holding the name, runs it as a separate coroutine and checks
    /// IsHttpCmp every frame until the HTTP exchange has completed.
    /// </summary>
    public IEnumerator OnPressOkButton(string playerName)
    {
        UserRenameApi api = new UserRenameApi();
        api.Startup();
        api.Request              = new UserRenameApi.UserRenameRequest();
        api.Request.name         = playerName;
        StartCoroutine(api.RequestStart());
        while (!api.IsHttpCmp)
        {
            yield return null;
        }

        // A success value of 1 applies the new name and 0 shows the can-not-use alert. Any other
        // value does neither, but the OK button is still re-enabled below.
        switch (api.Response.success)
        {
        case 1:
            // リネーム成功
            exeUserRenameOk(playerName);
            break;
        case 0:
            // リネーム失敗
            exeUserRenameNg(playerName);
            break;
        }

        _playerNameView.ButtonOk.interactable = true;

        yield break;
    }

    public void exeUserRenameOk(string playerName)
    {
        this.UserData.UserName = playerName;

        // The input is cleared and the new name becomes the placeholder, which is where Startup
        // shows the current name.
        _playerNameView.InputFieldPlayerName.text = string.Empty;

        // プレースホルダー名変更
        Text placeholder = _playerNameView.InputFieldPlayerName.placeholder.GetComponent<Text>();

        placeholder.text = this.UserData.UserName;

        // The rename tracking event is sent only on this success path, after UserData has been
        // updated.
        TapjoyTrackEvent.userRename();
    }

    public void exeUserRenameNg(string playerName)
    {
        // Shows the same alert as the over-length branch of exeUserRename but with an empty
        // callback, so callers re-enable OK themselves. playerName is not read.
        Singleton<SceneAlertManager>.GetInstance().show(
            string.Empty,
            this.TextData.getTextData("PLAYERNAME_LABEL_CAN_NOT_USE"),
            null,
            this.TextData.getTextData("PLAYERNAME_BUTTON_CAN_NOT_USE_OK"),
            null,
            () => {
                // 何もしない
            },
            null,
            false,
            _mainCamera,
            "UI"
        );
    }
}
