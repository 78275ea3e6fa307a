/*
 * Sends one POST request per instance through a coroutine and turns the server's reply into either
 * a success callback or an error dialog loop. Startup creates a system GameObject that hosts the
 * coroutines, then clears the URL, fields, headers and callbacks, so those must be set after it;
 * ConnectionWithRequest then runs RequestMainProc. The static s_is_exec and s_is_error flags are
 * shared by every instance: requests queue behind one another, and once an error ends a request no
 * later one runs until SystemSyncFlagReset clears them. Each reply is decrypted when enabled,
 * parsed and mapped to an ERROR_ID. That ID either finishes the request or opens a dialog, and the
 * button pressed decides whether to send again or leave the current scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using GameLib;

/// <summary>
/// リクエストクラス.
/// </summary>
//---------------------------------------------------------------
public class HttpRequest
{
    //--------------------------------
    // 公開定数
    //--------------------------------

    // エラーID
    protected enum ERROR_ID : int
    {
        /// <summary>
        /// These IDs do not line up numerically with RESPONSE_CODE, and GetErrorIdFromResponseData
        /// translates between them, e.g. RESPONSE_CODE.MAINTE (2) becomes ERROR_ID.MAINTE (5).
        /// </summary>
        NONE = 0,           // エラーなし
        SERVER_ERROR,       // サーバーエラー
        SERVER_TIMEOUT_ERROR, // サーバータイムアウトエラー
        RESPONSE_ERROR,     // レスポンスエラー
        TOKEN_ERROR,        // トークンエラー
        MAINTE,             // メンテナンス
        BIN_VERSION,        // 新バージョンリリース
        SERVER_VERSION,     // サーバーバージョンが一致していない
        ALREADY_TAKEOVER,   // 移行済み
        INVALID_TOKEN,      // トークンエラー
        BAN_USER,           // BANユーザー
        ERROR_AUTH,         // 認証エラー
        HAVE_ERROR,         // 障害発生中
    }

    // レスポンスコード
    public enum RESPONSE_CODE : int
    {
        /// <summary>
        /// Values match the server's integer resCode, which is cast directly; any value outside 0
        /// to 8 ends up as ERROR_ID.HAVE_ERROR.
        /// </summary>
        OK = 0,             // 通信正常
        ERROR,              // サーバーエラー
        MAINTE,             // メンテナンス
        BIN_VERSION,        // 新バージョンリリース
        SERVER_VERSION_DIFF,     // サーバーバージョンが一致していない
        ALREADY_TAKEOVER,   // 移行済み
        INVALID_TOKEN,      // トークンエラー
        BAN_USER,           // BANユーザー
        ERROR_AUTH,         // 認証エラー
    }

    //--------------------------------
    // メンバ変数
    //--------------------------------
    private Camera _mainCamera;
    private GameObject _gameObj;
    private MonoBehaviour _monoBehaviour;
    /// <summary>リクエストID</summary>
    protected int _requestId;
    private string _url;
    private Dictionary<string, object> _field;
    private Dictionary<string, object> _header;
    /// <summary>成功時コールバック</summary>
    private Action<HttpRequest> _connectionSuccess;
    /// <summary>失敗時コールバック</summary>
    private Action<HttpRequest> _connectionFail;
    /// <summary>HTTPリクエストクラス</summary>
    protected WWW _www;
    /// <summary>リクエスト戻り値(生)</summary>
    private string _returnStr;
    /// <summary>リクエスト戻り値(解析後)</summary>
    private ResponseApi _returnData;
    /// <summary>
    /// Holds an ERROR_ID value, or the raw errorId sent by the server for RESPONSE_CODE.ERROR, and
    /// decides which branch RequestMainProc takes after each reply.
    /// </summary>
    protected int _errorId;
    private string _errorMessage;
    /// <summary>エラーダイアログでの操作結果</summary>
    private int _errorPanelResult;
    /// <summary>
    /// Second dialog line; filled from the server's errorMsg only for ERROR and MAINTE responses,
    /// otherwise it keeps its earlier value.
    /// </summary>
    protected string _serverMessage;
    /// <summary>
    /// Gates whether StartErrorPanel shows a dialog at all; when false, the panel coroutine returns
    /// at once with _errorPanelResult still 0.
    /// </summary>
    private bool _loadingErrorPanelFlg = true;
    /// <summary>
    /// True selects the two-button retry dialog, false a single OK dialog that ends the request;
    /// RequestMainProc sets it before each panel.
    /// </summary>
    private bool _loadingErrorRetryFlg = true;
    //--------------------------------
    // 公開静的メンバ変数
    //--------------------------------
    ///<summary>通信中か</summary>
    private static bool s_is_exec = false;
    ///<summary>エラーで落ち着いているか</summary>
    private static bool s_is_error = false;
    //--------------------------------
    // 非公開静的メンバ変数
    //--------------------------------
    /// <summary>リクエストID生成用変数</summary>
    protected static int s_request_id = 0;
    // タイムアウト秒数設定
	private float _time_out_second = 20.0f;

	public float TimeOutSecond {
		get {
			return _time_out_second;
		}
		set {
			_time_out_second = value;
		}
	}

	public static string ServerVersion {
		get;
		set;
	}

	public string Url {
		get {
			return this._url;
		}
		set {
            this._url = value;
		}
	}

	public Dictionary<string, object> Field {
		get {
			return this._field;
		}
		set { 
			this._field = value;
		}
	}

	public Dictionary<string, object> Header {
		get { 
			return this._header;
		}
		set {
            this._header = value;
        }
    }

    public string ReturnStr {
        get {
            return this._returnStr;
        }
        set {
            this._returnStr = value;
        }
    }

    public ResponseApi ReturnData {
        get {
            return this._returnData;
        }
        set {
            this._returnData = value;
        }
    }
    public string ErrorMessage {
        get {
            return this._errorMessage;
        }
        set {
            this._errorMessage = value;
        }
    }
    public JsonData JsonData {
        get;
        private set;
    }

    //--------------------------------
    // 公開静的メソッド
    //--------------------------------
    /// <summary>HTTPリクエスト時の排他処理用フラグのリセット</summary>
    public static void SystemSyncFlagReset()
    {
        // Must be called to allow requests again after OnErrorEnd has set s_is_error.
        s_is_exec = false; s_is_error = false;
    }
    
    //--------------------------------
    // 非公開静的メソッド
    //--------------------------------
    /// <summary>リクエストID生成</summary>
    //---------------------------------------------------------------
    protected int CreateRequestId()
    {
        // Post-increment on a static counter shared by every instance, so IDs run 0, 1, 2 in the
        // order Startup is called.
        return s_request_id++;
    }
    //---------------------------------------------------------------
    protected void DeleteSystemObject()
    {
        // Returns early when Startup never ran or the object was already removed, so repeated
        // calls are harmless.
        if (this._gameObj == null) {
            return;
        }
        GameMgr gm = GameMgr.GetInstance();
        gm.DeleteSysObj(this._gameObj);
        this._gameObj = null;
        this._monoBehaviour = null;
        this._mainCamera = null;
    }

    //--------------------------------
    /// <summary>メンバのクリア</summary>
    public void Clear()
    {
        // Startup calls this, so a URL, fields, headers or callbacks set before Startup are lost;
        // Field and Header get fresh empty dictionaries so the loops in RequestMainProc can
        // iterate them.
        this._url = string.Empty;
        this._field = new Dictionary<string,object>();
        this._header = new Dictionary<string, object>();
        this._errorMessage = string.Empty;
        this._serverMessage = string.Empty;
        this._connectionSuccess = null;
        this._connectionFail = null;
    }
    /// <summary>開始処理</summary>
    //---------------------------------------------------------------
    public void Startup()
    {
        // Without an object named Main Camera, _mainCamera stays null and is passed on as the
        // dialog camera unless the loading camera is active.
        if ( GameObject.Find("Main Camera") != null ) {
            this._mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        }
        GameMgr gm = GameMgr.GetInstance();
        // The MonoBehaviour added to this object hosts every coroutine of the request, so
        // ConnectionWithRequest needs Startup to have run first.
        this._gameObj = gm.CreateSysObj("sys:" + GetType().Name);
        this._monoBehaviour = this._gameObj.AddComponent<MonoBehaviour>();
        this._requestId = this.CreateRequestId();
        this._errorPanelResult = 0; // エラー画面初期化
        this.Clear();
    }
    /// <summary>成功時のコールバック</summary>
    public void SetCallBack( Action<HttpRequest> failMethod = null,
                             Action<HttpRequest> successMethod = null)
    {
        // Failure callback first, success second; both are optional and must be set after Startup
        // because Clear resets them.
        this._connectionFail = failMethod;
        this._connectionSuccess = successMethod;
    }
    /// <summary>通信コルーチン呼び出し開始</summary>
    //---------------------------------------------------------------
    public void ConnectionWithRequest<T>(T postData)
    {
        // Returns immediately; the outcome arrives only through the callbacks or a scene change.
        this._monoBehaviour.StartCoroutine(this.RequestMainProc<T>(postData));
    }
    /// <summary>通信メインコルーチン</summary>
    //---------------------------------------------------------------
    protected IEnumerator RequestMainProc<T>(T postData)
    {
        // 通信中なら待機し、エラーフラグが立っていればコルーチン終了
        while( s_is_exec == true ) { yield return 0; }
        // A request waiting here ends without calling either callback if another request finished
        // in error while it waited.
        if( s_is_error == true ) { yield break; }
		s_is_exec = true;

        // 再接続オプション備え付け
        int retryNum = 2;
		// retryNum starts at 2, so the first failed transport attempt goes straight to the retry
		// dialog; after that it is reset to 0, so the next two failures are resent silently with a
		// one-second pause each before the dialog appears again.
		for(;;)
        {
            // リトライ確認ダイヤログの制御
            if( this._errorPanelResult == 1 || this._errorPanelResult == 2 )
            {
                // エラー処理終了
                this.OnErrorEnd();
                // 初期化
                GameMgr.GetInstance().ResetSystem();

                // リトライ?　リトライならシーン遷移を行わない
                if( this._errorPanelResult == 2 )
                {
                    // システムオブジェクトの削除
                    this.DeleteSystemObject();
                    // Cancel path: both buttons have already run the fail callback and the system
                    // reset, but only cancel removes the host object and leaves here; retry (1)
                    // falls through and sends the request again.
                    this.TransitionErrorEnd();
                    yield break;
                }
            }
            
            // Set from inside the HttpSimple callbacks below; the loop polls isCmp each frame
            // because those callbacks return nothing to this coroutine.
            bool isRetry  = false;
            bool isCmp = false;
            // HttpRequestクラスの初期化
            var http = new HttpSimple( this._monoBehaviour, this._url);
            http.LoadingPanel = true;
			http.Timeout = this.TimeOutSecond;
			// HeaderDataBuild
			foreach( var key in this.Header.Keys ) {
				// Values are sent as their ToString text, so every header and field value must be
				// non-null.
				http.AddHeader( key, this.Header[key].ToString());
			}
			// BodyDataBuild
			foreach (var key in this.Field.Keys)
            {
				http.AddData( key, this.Field[key].ToString() );
			}
			// Delegateレジスト
			http.OnDone = (WWW www) =>
            {
                DebugLogger.Log("RequestMainProc OnDone _url:" + this._url );
                // ParseResponseData returns null for undecodable text or JSON without a common
                // object; that becomes RESPONSE_ERROR and later shows the retry dialog.
                this._returnData = this.ParseResponseData(www);
                if (this._returnData == null) {
                    this._errorId = (int)ERROR_ID.RESPONSE_ERROR;
                    this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE);
                } else {
                    // Updated on every parsed reply, error replies included.
                    Common.DATA_CACHE_VERSION = this._returnData.dataCacheVersion.ToString();
                    this._errorId = this.GetErrorIdFromResponseData( this._returnData );
                }
                DebugLogger.Log("HttpRequest RequestMainProc _error_id = "+this._errorId);
                isCmp = true;
                this._www = www;
            };

            http.OnFail = (WWW www) =>
            {
                DebugLogger.Log("RequestMainProc OnFail _url:" + this._url );
                // Transport failure; isRetry routes it to the retry counter instead of the
                // error-ID switch.
                this._errorId = (int)ERROR_ID.SERVER_ERROR;
                isCmp = true;
                isRetry = true;
                this._www = www;
            };

            http.OnDisposed = () =>
            {
                DebugLogger.Log("RequestMainProc OnDisposed _url:" + this._url );
                // Disposal of the HttpSimple is treated as a timeout and handled like a transport
                // failure.
                this._errorId = (int)ERROR_ID.SERVER_TIMEOUT_ERROR;
                isCmp = true;
                isRetry = true;
            };
            // 実行
            http.Request_PostMethod<T>(postData);
            while (isCmp == false) { yield return 0; }

            //リトライの確認
            if (isRetry == true) {
                if (retryNum < 2) {
                    retryNum++;
                    yield return new WaitForSeconds(1);
                }
                else {
                    this._loadingErrorRetryFlg = true;
                    this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE);
                    // Waits until the dialog is answered; the button result is acted on at the top
                    // of the loop on the next pass.
                    yield return this._monoBehaviour.StartCoroutine(this.StartErrorPanel(0));
                    retryNum = 0;
                }
                isCmp = false;
                continue; // whileの先頭に戻る
            }

            // Server-side errors never retry silently: NONE finishes, BIN_VERSION, MAINTE and
            // BAN_USER show an OK-only dialog that leads to cancel handling, and every other ID,
            // including RESPONSE_ERROR and INVALID_TOKEN, shows the retry dialog.
            switch (this._errorId) {
                case (int)ERROR_ID.NONE: {
                    // インスタンス削除と、リクエスト終了フラグの変更
                    this.OnCmpEnd();
                    yield break;
                }
                case (int)ERROR_ID.BIN_VERSION: {
                    this._loadingErrorRetryFlg = false;
                    yield return this._monoBehaviour.StartCoroutine( this.StartErrorPanel( this._errorId ) );
                    break;
                }
                case (int)ERROR_ID.MAINTE: {
                    this._loadingErrorRetryFlg = false;
                    yield return this._monoBehaviour.StartCoroutine( this.StartErrorPanel( this._errorId ) );
                    break;
                }
                case (int)ERROR_ID.BAN_USER: {
                    this._loadingErrorRetryFlg = false;
                    yield return this._monoBehaviour.StartCoroutine( this.StartErrorPanel( this._errorId ) );
                    break;
                }
                default: {
                    this._loadingErrorRetryFlg = true;
                    yield return this._monoBehaviour.StartCoroutine( this.StartErrorPanel( this._errorId ) );
                    break;
                }
            }
        }
    }
    //---------------------------------------------------------------
    protected ResponseApi ParseResponseData(WWW www)
    {
        string www_text = www.text;

        ResponseApi rtn_data = null;
        try {
            // JSONとしてデータを変換
            this.ReturnStr = www_text;
			// With encryption on, URLs containing domain/get are decrypted by DecryptRJ256 with a
			// fixed key and IV, and every other URL by AES.Decrypt; with it off ReturnStr keeps
			// the raw text.
			if (Common.CryptEnableFlg) {
                this.ReturnStr = this._url.IndexOf("domain/get") >= 0 ? AES.GetInstance().DecryptRJ256(
                    "AES_KEY_PLACEHOLDER", "AES_IV_PLACEHOLDER", www_text) : AES.Decrypt(www_text);
            }
            // JsonData keeps the full reply for callers, while only the common object is turned
            // into ResponseApi.
            this.JsonData = JsonMapper.ToObject(this.ReturnStr);
            if (this.JsonData.Keys.Contains("common")) {
                rtn_data = JsonUtility.FromJson<ResponseApi>(this.JsonData["common"].ToJson());
            }
        } catch ( Exception e ) {
            // Decryption and JSON failures are logged and swallowed, leaving null for the caller
            // to treat as RESPONSE_ERROR.
            DebugLogger.Log( "Exception error = " + e.Message );
        }

        return rtn_data;
    }

    //---------------------------------------------------------------
    protected int GetErrorIdFromResponseData(ResponseApi responseData) {
		// Casts the server's integer directly, e.g. resCode 3 becomes BIN_VERSION and maps to
		// ERROR_ID.BIN_VERSION (6).
		RESPONSE_CODE resultCode = (RESPONSE_CODE)responseData.resCode;
		int error_id = (int)ERROR_ID.HAVE_ERROR;
		switch (resultCode) {
		    case RESPONSE_CODE.OK:                   error_id = (int)ERROR_ID.NONE;                  break;
		    // The server's own errorId is used as the ERROR_ID here, so its numbering must follow
		    // this class's enum for RequestMainProc's switch to recognise it.
		    case RESPONSE_CODE.ERROR:                error_id = responseData.errorId;                break;
		    case RESPONSE_CODE.MAINTE:               error_id = (int)ERROR_ID.MAINTE;                break;
		    case RESPONSE_CODE.BIN_VERSION:          error_id = (int)ERROR_ID.BIN_VERSION;           break;
		    case RESPONSE_CODE.SERVER_VERSION_DIFF:  error_id = (int)ERROR_ID.SERVER_VERSION;        break;
		    case RESPONSE_CODE.INVALID_TOKEN:        error_id = (int)ERROR_ID.INVALID_TOKEN;         break;
		    case RESPONSE_CODE.ERROR_AUTH:           error_id = (int)ERROR_ID.ERROR_AUTH;            break;
		    case RESPONSE_CODE.ALREADY_TAKEOVER:     error_id = (int)ERROR_ID.ALREADY_TAKEOVER;      break;
		    case RESPONSE_CODE.BAN_USER:             error_id = (int)ERROR_ID.BAN_USER;              break;
		    default:								 error_id = (int)ERROR_ID.HAVE_ERROR;			 break;
		}
		// Texts are chosen by response code here, before RequestMainProc chooses a dialog by error
		// ID.
		this.SetErrorMessage(resultCode, error_id, responseData.errorMsg);
		return error_id;
	}

    /// <summary>エラー表示</summary>
    //---------------------------------------------------------------
    protected IEnumerator StartErrorPanel( int errorId )
    {
        bool isPanel = false;

        // エラーパネルのデータ
        string panelMessage1 = this._errorMessage;
        string panelMessage2 = this._serverMessage;

        // With retry enabled the dialog gets cancel and OK labels; otherwise the cancel label is
        // empty and OK uses the error-button text.
        string panelCancelLabel = this._loadingErrorRetryFlg ? InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_BUTTON_CANCEL_LABEL) : string.Empty;
        string panelOkLabel = this._loadingErrorRetryFlg ? InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_BUTTON_OK_LABEL) : InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_ERROR_BUTTON_OK_LABEL);

        // 初期化
        this._errorPanelResult = 0 ;

        GameObject loadSceneObj = GameObject.Find("sys:LoadScene");
        Camera camera = this._mainCamera;
        string layer = "UI";
        int order = 0;
        // When the loading screen's camera is active, the dialog is drawn on it on layer Load with
        // order 10 so it appears over the loading screen; otherwise the main camera, UI layer and
        // order 0 are used.
        if (loadSceneObj != null) {
            DebugLogger.Log("HttpRequest Startup() sys:LoadScene Exists!!!");
            var loadCameraObj = Common.getChildGameObject(loadSceneObj, "LoadCamera");
            if (loadCameraObj.activeSelf) {
                camera = loadCameraObj.GetComponent<Camera>();
                layer = "Load";
                order  = 10;
            }
        } else {
            DebugLogger.Log("HttpRequest Startup() sys:LoadScene Not Exists!!!");
        }

        if ( this._loadingErrorPanelFlg ) {
            if( this._loadingErrorRetryFlg )
            {
                isPanel = true;
                // The first callback (cancel label) sets 2 and the second (OK label) sets 1,
                // matching the checks at the top of RequestMainProc's loop.
                Singleton<SceneAlertManager>.GetInstance().show( panelMessage1, panelMessage2, panelCancelLabel,panelOkLabel, delegate
                    {
                        this.OnClickCancelBtn();
                    }, delegate
                    {
                        this.OnClickRetryBtn();
                    }, null, false, camera, layer, order);
            }
            else
            {
                isPanel = true;
                // The single button calls OnClickCancelBtn, so these errors always end the request
                // and leave the scene.
                Singleton<SceneAlertManager>.GetInstance().show( panelMessage1, panelMessage2, null, panelOkLabel, null, delegate
                    {
                        this.OnClickCancelBtn();
                    }, null, false, camera, layer, order);
            }
        }

        if( isPanel ) {
            // Polls once per frame until a button callback writes 1 or 2.
            while( this._errorPanelResult == 0 ) {
                yield return 0;
            }
            DebugLogger.Log("Panel End errorPanelResult : " + this._errorPanelResult);
        }

    }

    protected void SetErrorMessage(RESPONSE_CODE resCode, int errorId, string errorMessage) {
        // ERROR and MAINTE also copy the server's text into the second line; BIN_VERSION, BAN_USER
        // and the default leave _serverMessage unchanged.
        switch (resCode) {
            case RESPONSE_CODE.ERROR: {
				this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE);
				this._serverMessage = errorMessage;
                break;
            }
            case RESPONSE_CODE.MAINTE: {
                    this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_MAINTE_MESSAGE);
                this._serverMessage = errorMessage;
                break;
            }
			case RESPONSE_CODE.BIN_VERSION: {
                    this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_BINVERSION_MESSAGE);
                break;
            }
			case RESPONSE_CODE.BAN_USER: {
                    this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_BAN_USER_MESSAGE);
                break;
            }
            default: {
					this._errorMessage = InAppliTextData.getInAppliText(InAppliTextData.IN_APPLI_TEXT_KEY.HTTP_RETRY_MESSAGE);
                break;
            }
        }
    }

    /// <summary>正常終了処理</summary>
    //---------------------------------------------------------------
    protected void OnCmpEnd()
    {
        // Clearing s_is_exec before the callback lets the callback start another request without
        // waiting.
        s_is_exec = false;
        this.DeleteSystemObject();
        if (this._connectionSuccess != null) {
            // スクリプトに対してデータ処理は任せる
            this._connectionSuccess( this );
        }
    }
    /// <summary>エラー終了処理</summary>
    //---------------------------------------------------------------
    protected void OnErrorEnd()
    {
        // Setting s_is_error blocks every later request, including ones already waiting, until
        // SystemSyncFlagReset is called.
        s_is_exec  = false;
        s_is_error = true;
        if (this._connectionFail != null) {
            // スクリプトに対してデータ処理は任せる
            this._connectionFail( this );
        }
    }
    /// <summary>エラー表示ダイアログにてリトライボタン</summary>
    //---------------------------------------------------------------
    protected void OnClickRetryBtn()
    {
        this._errorPanelResult = 1;
    }
    /// <summary>エラー表示ダイアログにてキャンセルボタン</summary>
    //---------------------------------------------------------------
    protected void OnClickCancelBtn()
    {
        this._errorPanelResult = 2;
    }

    /// <summary>通信エラー時の遷移先</summary>
    //---------------------------------------------------------------
    protected void TransitionErrorEnd()
    {
        // Releases data loaders and local file caches and forces a collection before leaving.
        Singleton<DataLoaderMgr>.GetInstance().free();
        Singleton<LocalFileManage>.GetInstance().Free();
        System.GC.Collect();
        // Only a BIN_VERSION error opens the app's market page; every other error loads the Title
        // scene through LoadScene's loading screen.
        if (this._errorId == (int)ERROR_ID.BIN_VERSION) {
            Application.OpenURL("market://details?id=example.app.game");
        } else {
            SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Title");
        }
    }
}
