/*
 * Holds the contact screen's four category buttons. ContactManage calls Startup before pushing the
 * view; Startup fills each button's label from TextData and wires it to a handler. Each handler
 * plays the UI button sound, then opens the mailer with its own purpose type: request, defect,
 * shop use or others. The four handlers differ only in that purpose value.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// お問い合わせ用ViewController
/// </summary>
public class ContactView : ViewController
{
    /// <summary>
    /// Source of TextData for the button labels, so its text data must already be saved when
    /// Startup runs.
    /// </summary>
    [SerializeField]
    private ContactManage _contactMgr;

    /// <summary>
    /// NavigationViewControllerのScriptオブジェクト格納用
    /// </summary>
    [SerializeField]
    ContactNavigationViewController _navigationView;

    /// <summary>
    /// 要望ボタン
    /// </summary>
    [SerializeField]
    private Button _buttonRequest;

    /// <summary>
    /// 不具合ボタン
    /// </summary>
    [SerializeField]
    private Button _buttonDefect;

    /// <summary>
    /// ショップ利用ボタン
    /// </summary>
    [SerializeField]
    private Button _buttonShopUse;

    /// <summary>
    /// その他ボタン
    /// </summary>
    [SerializeField]
    private Button _buttonOthers;

    //--------------------------------------------------------
    // ↓↓↓初期化処理系↓↓↓
    //--------------------------------------------------------
    public void Startup()
    {
        // Each label is written to the child named Text of its button, using the string looked up
        // by that button's CONTACT_BUTTON key.
        UITextFactory.setTextUI(_buttonRequest.gameObject, "Text", _contactMgr.TextData.getTextData("CONTACT_BUTTON_REQUEST"));
        UITextFactory.setTextUI(_buttonDefect.gameObject, "Text", _contactMgr.TextData.getTextData("CONTACT_BUTTON_DEFECT"));
        UITextFactory.setTextUI(_buttonShopUse.gameObject, "Text", _contactMgr.TextData.getTextData("CONTACT_BUTTON_SHOP_USE"));
        UITextFactory.setTextUI(_buttonOthers.gameObject, "Text", _contactMgr.TextData.getTextData("CONTACT_BUTTON_OTHERS"));
        // AddListener appends rather than replaces, so a second Startup call would make each press
        // play the sound and open the mailer twice.
        _buttonRequest.onClick.AddListener(OnPressRequestButton);
        _buttonDefect.onClick.AddListener(OnPressDefectButton);
        _buttonShopUse.onClick.AddListener(OnPressShopUseButton);
        _buttonOthers.onClick.AddListener(OnPressOthersButton);
    }

    /// <summary>
    /// 要望ボタンが押された時に呼ばれる
    /// </summary>
    public void OnPressRequestButton()
    {
        // サウンド再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO);
        
        // お問い合わせ内容ごとの宛先を指定してメーラー起動
        Singleton<MailerController>.GetInstance().OpenMailer(MailerController.PURPOSE_TYPE.REQUEST);
    }

    /// <summary>
    /// 不具合ボタンが押された時に呼ばれる
    /// </summary>
    public void OnPressDefectButton()
    {
        // サウンド再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO);

        // お問い合わせ内容ごとの宛先を指定してメーラー起動
        Singleton<MailerController>.GetInstance().OpenMailer(MailerController.PURPOSE_TYPE.DEFECT);
    }

    /// <summary>
    /// ショップ利用ボタンが押された時に呼ばれる
    /// </summary>
    public void OnPressShopUseButton()
    {
        // サウンド再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO);
        
        // お問い合わせ内容ごとの宛先を指定してメーラー起動
        Singleton<MailerController>.GetInstance().OpenMailer(MailerController.PURPOSE_TYPE.SHOP_USE);
    }

    /// <summary>
    /// その他ボタンが押された時に呼ばれる
    /// </summary>
    public void OnPressOthersButton()
    {
        // サウンド再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO);
        
        // お問い合わせ内容ごとの宛先を指定してメーラー起動
        Singleton<MailerController>.GetInstance().OpenMailer(MailerController.PURPOSE_TYPE.OTHERS);
    }
}
