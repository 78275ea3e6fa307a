/*
 * Screen for entering a takeover code. Startup fills the labels from text data and wires the input
 * field and the OK button, and it must run before the view is shown. Pressing OK disables the
 * button; a non-empty code is then sent with TakeoverSubmitApi in a coroutine that polls until the
 * request completes. A success status shows an alert whose confirmation stores the returned user
 * id, key and iv, frees loaded data and moves to the Title scene. The two failure statuses show a
 * message alert.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UI;

public class BackupInputView : ViewController
{
    [SerializeField] private BackupManage _backupMgr;
    [SerializeField] private BackupNavigationViewController _navigationView;
    [SerializeField] private Text _labelInputMessage;
    [SerializeField] private InputField _inputFieldCode;
    [SerializeField] private Button _buttonOk;

    public InputField InputFieldCode { get { return _inputFieldCode; } }

    public void Startup()
    {
        // ナビゲーションのバーボタンのテキスト変更
        _navigationView.SetBackButtonLabel(_backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_CODE"), 18, Color.black);

        // 入力用テキストを設定
        UITextFactory.setTextUI(_labelInputMessage.gameObject, _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_MESSAGE"));
        _inputFieldCode.placeholder.GetComponent<Text>().text = _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_CODE");

        // InputField のイベントを登録
        _inputFieldCode.onValueChanged.AddListener(OnChangedCode);
        _inputFieldCode.onEndEdit.AddListener(OnEndCode);
        _inputFieldCode.onValidateInput = OnValidateCode;

        UITextFactory.setTextUI(_buttonOk.gameObject, "Text", _backupMgr.TextData.getTextData("BACKUP_BUTTON_INPUT_OK"));
        // Clearing the listeners first keeps a single click handler even if Startup runs again.
        _buttonOk.onClick.RemoveAllListeners();
        _buttonOk.onClick.AddListener(() => {
            // The button is disabled at once so a second press cannot start another submit. Both
            // the empty-code path and the end of the submit coroutine turn it back on.
            _buttonOk.interactable = false;
            OnPressOkButton(_inputFieldCode.text);
        });
    }

    public void OnChangedCode(string inputCode)
    {
    }

    public void OnEndCode(string inputCode)
    {
    }

    /// <summary>
    /// The typed character is returned unchanged, so no input is filtered.
    /// </summary>
    public char OnValidateCode(string inputCode, int indexChar, char addedChar)
    {
        return addedChar;
    }

    //入力されたコードをチェック
    public void OnPressOkButton(string code)
    {
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI);
        // Null or empty input never reaches the server; only the empty-code alert is shown.
        if (string.IsNullOrEmpty(code))
        {
            exeTakeoverSubmitNg(code, _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_EMPTY_MESSAGE"));
            _buttonOk.interactable = true;
        }
        else
        {
            StartCoroutine(exeTakeoverSubmit(code));
        }
    }

    public IEnumerator exeTakeoverSubmit(string code)
    {
        TakeoverSubmitApi api = new TakeoverSubmitApi();
        api.Startup();
        api.Request = new TakeoverSubmitApi.TakeoverSubmitRequest();
        api.Request.code = code;
        StartCoroutine(api.RequestStart());

        // APIの結果を待つ
        while (true)
        {
            // This is checked once per frame, so the response is read only after the HTTP exchange
            // has completed.
            if (api.IsHttpCmp == true)
            {
                break;
            }
            yield return null;
        }

        // A status that matches none of the three cases shows no alert, but the button is still
        // re-enabled below.
        switch (api.Response.status)
        {
            case TakeoverSubmitApi.TAKEOVER_SUBMIT_API_RESPONSE_SUCCESS:
                // 復元完了画面表示
                exeTakeoverSubmitOk(code, api.Response);
                break;
            case TakeoverSubmitApi.TAKEOVER_SUBMIT_API_RESPONSE_FAILED_CODE:
                // コード不正のダイアログ表示
                exeTakeoverSubmitNg(code, _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_NOT_EXIST_MESSAGE"));
                break;
            case TakeoverSubmitApi.TAKEOVER_SUBMIT_API_RESPONSE_FAILED_VALID_TIME:
                // 有効時間オーバーのダイアログ表示
                exeTakeoverSubmitNg(code, _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_VALID_TIME_MESSAGE"));
                break;
        }
        _buttonOk.interactable = true;
    }

    public void exeTakeoverSubmitOk(string code, TakeoverSubmitApi.TakeoverSubmitResponse response)
    {
        // The restore runs only when the alert's OK callback fires, not when the alert appears.
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, _backupMgr.TextData.getTextData("BACKUP_LABEL_INPUT_OK_MESSAGE"), null, _backupMgr.TextData.getTextData("BACKUP_BUTTON_INPUT_OK"), null, () =>
        {
            // REST API で返却されたデータをセット
            _backupMgr.UserData.UserId = response.userId;
            _backupMgr.UserData.CryptKey = response.key;
            _backupMgr.UserData.CryptIv = response.iv;

            // id と key、iv をセットし直す
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("USER_ID", response.userId);
            PlayerPrefs.SetString("CRYPT_KEY", response.key);
            PlayerPrefs.SetString("CRYPT_IV", response.iv);
            PlayerPrefs.SetString("FIRST_PLAY_END", "true");

            // タイトルシーン new と同じ
            GameLib.GameMgr.GetInstance().ResetSystem();
            _backupMgr.DataLoaderMgr.free();
            _backupMgr.LocalFileMgr.Free();
            _backupMgr.UserData.Free();
            Singleton<GameLvData>.GetInstance().Free();
            Singleton<GarageData>.GetInstance().Free();
            Singleton<CarData>.GetInstance().Free();
            System.GC.Collect();

            // シーン移動
            SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Title");
        }, null,
        false, _backupMgr.mainCamera);
    }

    public void exeTakeoverSubmitNg(string code, string message)
    {
        Singleton<SceneAlertManager>.GetInstance().show(string.Empty, message, null, _backupMgr.TextData.getTextData("BACKUP_BUTTON_ALERT_OK"), null, () =>
        {
        }, null,
        false, _backupMgr.mainCamera);
    }
}
