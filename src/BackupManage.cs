/*
 * Scene controller for the backup screen. Start runs the shared setup, caches singletons,
 * registers itself with the loader, file and database managers, and then asks the local database
 * to check its version. On success, getSceneData waits for user data, stores text data and
 * requests the arc texture. checkLoadAllEnd then polls the loader each frame until all loads
 * finish or one fails. When loading is done it collects the loaded sprites and textures, adds two
 * button sprites from Resources, draws the arc, sets up the back button and pushes the backup
 * view.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackupManage : MonoBehaviourCustom
{
	private GameObject _canvasObj;
	[SerializeField] private GameObject _navigationControllerObj;
	/// <summary>
	/// The backup views pass this camera to every alert they show.
	/// </summary>
	public Camera mainCamera;

    // キャッシュ用
    [SerializeField] BackupNavigationViewController _navigationController; // バックアップ NavigationController キャッシュ用
    [SerializeField] BackupView _backupView;                               // バックアップ画面

    private LoadScene _loadScene;
    private DataLoaderMgr _dataLoaderMgr;
    private LocalFileManage _localFileMgr;
    private LocalDataBase _localDataBase;
    private StockImageData _stockImageData;
    private TextData _textData;
    private UserData _userData;
    private Dictionary<string, object> _loadSpriteList;
    private Dictionary<string, object> _loadTextureList;

    public BackupView BackupView { get { return _backupView; } }
    public DataLoaderMgr DataLoaderMgr { get { return _dataLoaderMgr; } }
    public LocalFileManage LocalFileMgr { get { return _localFileMgr; } }
    public TextData TextData { get { return _textData; } }
    public UserData UserData { get { return _userData; } }
    /// <summary>
    /// This stays null until loadAllEndSetting runs. BackupView.Startup reads its button sprites
    /// from it, so that view can only start after loading ends.
    /// </summary>
    public Dictionary<string, object> LoadSpriteList { get { return _loadSpriteList; } }
    public Dictionary<string, object> LoadTextureList { get { return _loadTextureList; } }

    // Use this for initialization
    void Start ()
	{
        // 共通設定
        startSetting();

        // キャッシュ
        _canvasObj = Common.getGameObject("Canvas");
        _navigationController = _navigationControllerObj.GetComponent<BackupNavigationViewController>();
        // The create and input views sit hidden beside the backup view in the scene; Push shows them.
        foreach (string view in new[] { "_backupCreateView", "_backupInputView" })
        {
            // Find searches only direct children for this exact name; if the child is missing, t
            // is null and the next line throws.
            Transform t = _backupView.transform.Find(view);
            // Once they are siblings of the backup view, their active state no longer follows the
            // backup view's.
            t.SetParent(_backupView.transform.parent);
            t.gameObject.SetActive(false);
        }
        
        _loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();
        _dataLoaderMgr = Singleton<DataLoaderMgr>.GetInstance();
        _localFileMgr = Singleton<LocalFileManage>.GetInstance();
        _localDataBase = Singleton<LocalDataBase>.GetInstance();
        _stockImageData = Singleton<StockImageData>.GetInstance();
        _textData = Singleton<TextData>.GetInstance();
        _userData = Singleton<UserData>.GetInstance();

        // インスタンスを登録
        _dataLoaderMgr.setup(this);
        _localFileMgr.setup(this);
        _localDataBase.setup(this);

        // ローカルデータベースのチェック
        _localDataBase.checkVersionAndUpdate(checkEndCb);
    }

    // ローカルデータベースのチェック終了コールバック
    void checkEndCb(LocalDataBase.ResultCode code)
    {
        Debug.Log("ローカルデータベースチェック終了。\ncode：" + code);
        // Only a matching hash or a successful download continues; any other result logs an error
        // and reports it as a load error.
        if (code == LocalDataBase.ResultCode.HashMatch || code == LocalDataBase.ResultCode.DownLoadSuccess)
        {
            StartCoroutine(getSceneData());
        }
        else
        {
            Debug.LogError("ローカルデータベースのダウンロードに失敗");
            _loadScene.loadError();
        }
    }

    IEnumerator getSceneData()
    {
        // ユーザーデータを初期化チェック
        _userData.checkGetUserData(this);
        // Text data and images are requested only after user data reports that it is ready.
        while (_userData.isGetData() == false) { yield return null; }

        // ローカルデータベースから必要なデータを読み出し
        accessLocalDb();

        // 初期読み込み対象の画像ロード
        requestImageLoad();

        // 全ての読み込みを待つ
        StartCoroutine(checkLoadAllEnd());
    }

    // 全ての画像をロードするまで待つ
    IEnumerator checkLoadAllEnd()
    {
        bool load_end = false;
        do
        {
            // ロード完了なら終了
            if (_dataLoaderMgr.isLoadingEnd())
            {
                load_end = true;
            }
            
            // エラーが一個でもあったらエラー表示をしてトップに戻す
            else if (_dataLoaderMgr.isFailedLoading())
            {
                _loadScene.loadError();
                // Stopping here skips loadAllEndSetting and endLoading.
                yield break;
            }
			yield return null;
        } while (load_end == false);

        Debug.Log("全ての読み込みが完了！");

        // ロード終了時の設定
        loadAllEndSetting();

        // ロード完了時の処理
        _loadScene.endLoading();
    }

    // ロード終了時の設定
    void loadAllEndSetting()
    {
        // ロードしたデータを取得
        Dictionary<string, object> loadSpriteData = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE);
        Dictionary<string, object> loadTextureData = _dataLoaderMgr.getDataStock(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE);

        // ロードした画像をStockImage関連に格納
        _loadSpriteList = _stockImageData.setLoadSpriteData(loadSpriteData);
        _loadTextureList = _stockImageData.setLoadTextureData(loadTextureData);

        // リソースから読み出す場合
        _loadSpriteList.Add("backup_ui_button_common_button000", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button000")));
        _loadSpriteList.Add("backup_ui_button_common_button001", Resources.Load<Sprite>(Common.GetResourcesUiButtonPath("common_button001")));
        // ロードした画像を配置
        settingImage();
    }

    // ローカルデータベースから取得
    void accessLocalDb()
    {
        // テキストデータ設定
        _textData.saveTextData();
    }

    // 初期ロードが必要な画像
    void requestImageLoad()
    {
        // spriteで扱うロードしたい画像(resourcesになるときは、ロードする必要ない)
        Dictionary<string, string> sprite_dic = new Dictionary<string, string>() { };

        // textureで扱いロードしたい画像
        Dictionary<string, string> texture_dic = new Dictionary<string, string>()
        {
            {"backup_ui_window_ui_arc","common/window/ui_arc00"}
        };
        
        // spriteのロード
        foreach(KeyValuePair<string, string> unit in sprite_dic)
        {
            string url = Common.GetDataImgServerURL(unit.Value);
            Dictionary<string, object> addData = setRequestSpriteAddData(unit.Key);
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, unit.Key, url, addData, onEndLoadImage);
        }
        
        // textureのロード
        foreach (KeyValuePair<string, string> unit in texture_dic)
        {
            string url = Common.GetDataImgServerURL(unit.Value);
            _dataLoaderMgr.requestLoad(DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, unit.Key, url, null, onEndLoadImage);
        }
    }

    // Spriteリクエスト情報として追加したい引数を追加
    Dictionary<string, object> setRequestSpriteAddData(string image_name)
    {
        // Returning null means no extra parameters are attached to sprite requests.
        return null;
    }

    // 画像ロード終了時のコールバック
    void onEndLoadImage(bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam)
    {
        // Only success is logged here; a failed load ends the scene through the polling in
        // checkLoadAllEnd.
        if (isSuccess)
        {
            Debug.Log("request Success : " + url);
        }
    }

    // 画像を配置
    void settingImage()
    {
        // ui_windowテクスチャをナビゲーションバーの下に敷くarcとして使用
        UIImageFactory.setImageUI(
            Common.getChildGameObject(_navigationControllerObj, "NavigationBar"),
            "ImageArc",
            _loadTextureList["backup_ui_window_ui_arc"] as Texture2D,
            Color.white,
            new Rect(0f, 0f, 450f, 152f),
            new Vector2(0.5f, 0f),
            new Vector3(0f, -100f, 0f),
            new Vector3(1f, -1f, 1f)
        );

        // NavigationController のバックボタンラベル更新を停止（ラベルの更新が必要な場合は、適宜 _navigationController.SetBackButtonLabel で変更）
        _navigationController.IsUpdateBackButtonLabel = false;
        // NavigationController のバックボタンテキスト、バックボタン画像の設定
        Sprite spriteBackButton = Resources.Load<Sprite>("Image/UI/Button/btn_back");
        _navigationController.SetBackButton(spriteBackButton, _textData.getTextData("BACKUP_LABEL_BACKUP"), 18, Color.black);
        // NavigationController のシーン起動時の表示設定
        _navigationControllerObj.SetActive(true);
        _navigationController.BackButtonObj.SetActive(true);

        // バックアップ画面を表示
        _backupView.Startup();
        // Startup runs before Push so the buttons already have their sprites, labels and listeners
        // when the view appears.
        _navigationController.Push(_backupView);
    }
}
