/*
 * Handles the contact scene's back button. A press pops a stacked view when there is one;
 * otherwise it frees the scene's loaders and moves to the Main scene. SetBackButton styles the
 * button's image and label, and ContactManage calls it once the scene is built.
 */
using UnityEngine;
using UI;
using System;

/// <summary>
/// お問い合わせ用NavigationViewController
/// ※NavigationViewControllerクラスを継承
/// </summary>
public class ContactNavigationViewController : NavigationViewController
{
    [SerializeField] private ContactManage _contactMgr;

    /// <summary>
    /// 戻るボタンのオブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _backButtonObj;
    public GameObject BackButtonObj { get { return _backButtonObj; } }

    /// <summary>
    /// back button が押された時に呼ばれる。戻るボタンを押した後の処理をここで書く
    /// </summary>
    public override void OnPressBackButton()
    {
        // サウンド再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.BUTTON_NO);
        
        // While StackedViews holds any view, a press only pops it; the scene is left only when the
        // stack is empty.
        if (0 < StackedViews.Count)
        {
            Pop();
            return;
        }

        // The button is made non-interactable first, so further presses are ignored while freeing
        // and the scene change run.
        BackButton.interactable = false;

        DebugLogger.Log("BackButton Clicked!!!");
        // The loader and file manager are freed and a collection is forced before the next scene
        // is requested.
        _contactMgr.DataLoaderMgr.free();
        _contactMgr.LocalFileMgr.Free();
        GC.Collect();

        SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Main");
    }

    /// <summary>
    /// 戻るボタンを作成
    /// </summary>
    /// <param name="backButtonSprite"></param>
    /// <param name="backButtonStr"></param>
    public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor)
    {
        SetBackButtonImage(backButtonSprite);
        SetBackButtonLabel(backButtonStr, fontSize, fontColor);
    }

    /// <summary>
    /// 戻るボタンにImageを設定
    /// </summary>
    /// <param name="backButtonSprite"></param>
    public void SetBackButtonImage(Sprite backButtonSprite)
    {
        UIImageFactory.setImageUI(BackButtonObj, backButtonSprite, true);
    }

    /// <summary>
    /// 戻るボタンにLabelを設定
    /// </summary>
    /// <param name="backButtonStr"></param>
    public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor)
    {
        BackButtonLabel.text = backButtonStr;
        BackButtonLabel.fontSize = fontSize;
        BackButtonLabel.color = fontColor;
    }
}
