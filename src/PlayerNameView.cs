/*
 * Name-entry view pushed by PlayerNameManage. Startup fills the labels from the manager's text
 * data, shows the current user name as the input placeholder, and wires up the input field and the
 * OK button. The OK button disables itself and passes the typed text to exeUserRename, which
 * re-enables it. The input callbacks leave the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// Player名変更ビューコントローラー
/// </summary>
public class PlayerNameView : ViewController
{
    [SerializeField]
    private PlayerNameManage _playerNameMgr;
    [SerializeField]
    private PlayerNameNavigationViewController _navigationView;

    // ラベル
    [SerializeField]
    private Text _labelInputMessage;
    [SerializeField]
    private Text _labelInputLimit;

    [SerializeField]
    private InputField _inputFieldPlayerName;

    // ボタン
    [SerializeField]
    private Button _buttonOk;

    public InputField InputFieldPlayerName { get { return _inputFieldPlayerName; } }

    public Button ButtonOk { get { return _buttonOk; } }

    /// <summary>
    /// 初期化処理
    /// </summary>
    public void Startup()
    {
        // 説明テキスト
        UITextFactory.setTextUI(_labelInputMessage.gameObject, _playerNameMgr.TextData.getTextData("PLAYERNAME_LABEL_INPUT_MESSAGE"));

        // キャラ名入力補助
        UITextFactory.setTextUI(_labelInputLimit.gameObject, _playerNameMgr.TextData.getTextData("PLAYERNAME_LABEL_INPUT_LIMIT"));

        // プレースホルダー（予想表示テキスト
        Text placeholder = _inputFieldPlayerName.placeholder.GetComponent<Text>();

        // Startup must run after PlayerNameManage has loaded user data and text data, because both
        // are read here.
        placeholder.text = _playerNameMgr.UserData.UserName;

        // キャラ名入力フィールド
        _inputFieldPlayerName.onValueChanged.AddListener(OnChangedPlayerName);
        _inputFieldPlayerName.onEndEdit.AddListener(OnEndPlayerName);
        // onValidateInput is called for each typed character. OnValidatePlayerName returns the
        // character unchanged, so length limits are checked only when OK is pressed.
        _inputFieldPlayerName.onValidateInput = OnValidatePlayerName;

        // 決定ボタン
        UITextFactory.setTextUI(_buttonOk.gameObject, "Text", _playerNameMgr.TextData.getTextData("PLAYERNAME_BUTTON_CAN_NOT_USE_OK"));
        // AddListener adds one more handler on each call, so calling Startup again would make a
        // single click rename twice.
        _buttonOk.onClick.AddListener(() => {
            DebugLogger.Log("Rename Button Clicked!!!");

            // 音を鳴らす
            SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);

            // ボタン（決定）を無効化
            _buttonOk.interactable = false;
            // The field's text is passed as typed; empty text is handled in exeUserRename.
            _playerNameMgr.exeUserRename(_inputFieldPlayerName.text);
        });
    }

    /// <summary>
    /// プレイヤー名入力
    /// </summary>
    public void OnChangedPlayerName(string inputPlayerName)
    {
    }

    /// <summary>
    /// プレイヤー名変更終了イベント処理
    /// </summary>
    /// <param name="inputPlayerName"></param>
    public void OnEndPlayerName(string inputPlayerName)
    {
    }

    /// <summary>
    /// プレイヤー名入力チェック時
    /// </summary>
    public char OnValidatePlayerName(string inputPlayerName, int indexChar, char addedChar)
    {
        return addedChar;
    }
}
