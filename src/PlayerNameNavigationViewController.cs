/*
 * Navigation bar controller for the player-name scene. The back button pops a pushed view when one
 * is stacked; otherwise it frees the loaded data and switches to the Main scene. PlayerNameManage
 * calls SetBackButton to set the button's sprite and its label text, size and colour.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// プレイヤー名ナビゲーションビューコントローラー
/// </summary>
public class PlayerNameNavigationViewController : NavigationViewController
{
    [SerializeField]
    private PlayerNameManage _playerNameMgr;
    [SerializeField]
    private GameObject _backButtonObj;

    public GameObject BackButtonObj { get { return _backButtonObj; } }

    /// <summary>
    /// 戻るボタンクリック
    /// </summary>
    public override void OnPressBackButton()
    {
        // 音を鳴らす
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(CommonDefine.SeKind.BACK, AudioSeType.BUTTON_NO);

        // navigationControllerでプッシュされた画面が残っていればそのpopだけを行う
        if (StackedViews.Count >= 1)
        {
            // A count of one or more means a pushed view remains, so only that view is popped and
            // the scene stays open.
            this.Pop();
        }
        else
        {
            // トップへ戻る
            this.BackButton.interactable = false;
            // The button is made non-interactable first, so further taps are ignored while the
            // data is freed and the scene changes.
            DebugLogger.Log("BackButton Clicked!!!");

            // 読み込んだ画像を破棄
            _playerNameMgr.DataLoaderMgr.free();
            // Both loaders are freed and a garbage collection is forced before nextScene is
            // requested for the Main scene.
            _playerNameMgr.LocalFileMgr.Free();

            //ガベージコレクション
            System.GC.Collect();

            LoadScene loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();

            loadScene.nextScene("Main");
        }
    }

    /// <summary>
    /// 戻るボタン設定
    /// </summary>
    /// <param name="backButtonSprite"></param>
    /// <param name="backButtonStr"></param>
    /// <param name="fontSize"></param>
    /// <param name="fontColor"></param>
    public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor)
    {
        // 画像とラベルの更新
        SetBackButtonImage(backButtonSprite);
        SetBackButtonLabel(backButtonStr, fontSize, fontColor);
    }

    /// <summary>
    /// 戻るボタンの画像設定
    /// </summary>
    /// <param name="backButtonSprite"></param>
    public void SetBackButtonImage(Sprite backButtonSprite)
    {
        UIImageFactory.setImageUI(BackButtonObj, backButtonSprite, true);
    }

    /// <summary>
    /// 戻るボタンのラベル設定
    /// </summary>
    /// <param name="backButtonStr"></param>
    /// <param name="fontSize"></param>
    /// <param name="fontColor"></param>
    public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor)
    {
        // BackButtonLabel comes from the NavigationViewController base. PlayerNameManage turns off
        // IsUpdateBackButtonLabel before calling this.
        BackButtonLabel.text = backButtonStr;
        BackButtonLabel.fontSize = fontSize;
        BackButtonLabel.color = fontColor;
    }
}
