/*
 * Navigation controller for the ranking scene that styles the back button and decides what a press
 * does. While views are stacked it pops one. Otherwise it frees the loaders and ranking data
 * reached through RankingManage, forces a garbage collection and loads the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RankingNavigationViewController : UI.NavigationViewController
{
    //=============================================================================
    /*!
     * メンバ変数
     */
    //=============================================================================
    
    [SerializeField]
    private RankingManage   _rankingMgr;

    //=============================================================================
    /*!
	 * 戻るボタンを押下した時
	 */
    //=============================================================================
    public override void OnPressBackButton()
    {
        //音再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(CommonDefine.SeKind.BACK, AudioSeType.BUTTON_NO);

        if (StackedViews.Count >= 1)
        {
            Pop();
        }
        else
        {
            // Disabled first, so a second press cannot start the scene change again.
            BackButton.interactable = false;
            DebugLogger.Log("BackButton Clicked!!!");
            //データ開放
            _rankingMgr.DataLoaderMgr.free();
            _rankingMgr.LocalFileMgr.Free();
            _rankingMgr.RankingData.Free();

            // Runs after the three managers have released their data.
            GC.Collect();

            //メイン画面へ戻る
            SingletonMonoBehaviour<LoadScene>.GetInstance().nextScene("Main");
        }
    }
    /// <summary>
    /// Sets the image and the label together, as RankingManage does once the list is pushed.
    /// </summary>
    public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor)
    {
        SetBackButtonImage(backButtonSprite);
        SetBackButtonLabel(backButtonStr, fontSize, fontColor);
    }

    public void SetBackButtonImage(Sprite backButtonSprite)
    {
        UIImageFactory.setImageUI(BackButton.gameObject, backButtonSprite);
    }
    public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor)
    {
        BackButtonLabel.text = backButtonStr;
        BackButtonLabel.fontSize = fontSize;
        BackButtonLabel.color = fontColor;
    }

}
