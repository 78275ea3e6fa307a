/*
 * Displays a created backup code. The caller sets Code and ValidTime and then calls Startup.
 * Startup fills the navigation back label and the code, validity and message labels from the
 * backup manager's text data, styles the copy button, and wires the button to OnPressCopyButton.
 */
using UnityEngine;
using UI;


/// <summary>
/// バックアップ作成ビューコントローラー
/// </summary>
public class BackupCreateView : ViewController
{

    [SerializeField]
    private BackupManage _backupMgr;
    [SerializeField]
    private BackupNavigationViewController _navigationView;
    [SerializeField]
    private UnityEngine.UI.Text _labelCode;
    [SerializeField]
    private UnityEngine.UI.Text _labelActiveTime;
    [SerializeField]
    private UnityEngine.UI.Text _labelCreateMessage;
    [SerializeField]
    private UnityEngine.UI.Button _buttonCopy;

    public string Code
    {
        get;
        set;
    }

    public string ValidTime
    {
        get;
        set;
    }
    
    public void Startup()
    {
        // ナビゲーションセットアップ
        this._navigationView.SetBackButtonLabel(_backupMgr.TextData.getTextData("BACKUP_LABEL_CREATE_CODE"), 18, Color.black);

        UITextFactory.setTextUI(_labelCode.gameObject, this.Code);
        // The label text, a colon and ValidTime are joined exactly as given, so the text reads
        // label:ValidTime with no formatting applied.
        UITextFactory.setTextUI(_labelActiveTime.gameObject, _backupMgr.TextData.getTextData("BACKUP_LABAL_ACTIVE_TIME") + ":" + this.ValidTime);
        UITextFactory.setTextUI(_labelCreateMessage.gameObject, _backupMgr.TextData.getTextData("BACKUP_LABEL_CREATE_MESSAGE"));
        UIImageFactory.setImageUI(_buttonCopy.gameObject, _backupMgr.LoadSpriteList["backup_ui_button_common_button001"] as Sprite, true);
        UITextFactory.setTextUI(_buttonCopy.gameObject, "Text", _backupMgr.TextData.getTextData("BACKUP_BUTTON_COPY"));
        _buttonCopy.onClick.AddListener(
            ()=>
            {
                this.OnPressCopyButton();
            });
        // The copy button is wired and styled but left hidden, so pressing it has no effect until
        // something activates it.
        this._buttonCopy.gameObject.SetActive(false);
    }

    public void OnPressCopyButton()
    {
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI);
        // The UI sound plays first, then the raw Code string is placed on the system clipboard.
        UnityEngine.GUIUtility.systemCopyBuffer = this.Code;
    }
}
