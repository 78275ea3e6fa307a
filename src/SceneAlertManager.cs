/*
 * Singleton entry point for scene alerts. It packs the cancel and OK titles and actions into
 * AlertViewOptions and forwards them, with the close settings, to
 * SceneAlertViewController.showAlert. isShow mirrors that controller's static flag, which is
 * shared by all alerts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

//=============================================================================
/*!
 * @brief   シーン内ウィンドウの生成
 */
//=============================================================================
public class SceneAlertManager : Singleton<SceneAlertManager>
{
    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="title">タイトル</param>
    /// <param name="message">メッセージ</param>
    /// <param name="cancelTitle">キャンセルボタンタイトル</param>
    /// <param name="okTitle">OKボタンタイトル</param>
    /// <param name="cancelAction">キャンセルボタン押下時に実行の処理</param>
    /// <param name="okAction">OKボタン押下時に実行の処理</param>
    /// <param name="closeAction">閉じるボタン押下時に実行の処理</param>
    /// <param name="closeButtonFlg">閉じるボタンを表示するか</param>
    /// <param name="camera">カメラ</param>
    /// <param name="layer">レイヤ</param>
    /// <param name="order">オーダー</param>
    public void show(string title, string message, string cancelTitle,string okTitle, System.Action cancelAction, System.Action okAction, UnityEngine.Events.UnityAction closeAction = null, bool closeButtonFlg = true, Camera camera = null, string layer = "UI", int order = 0)
    {
        // Passing only one of the two titles gives the single-button scaling in
        // SceneAlertViewController.UpdateContent.
        UI.AlertViewOptions option = new UI.AlertViewOptions()
        {
            _cancelButtonTitle = cancelTitle,
            _cancelButtonDelegate = cancelAction,
            _okButtonTitle = okTitle,
            _okButtonDelegate = okAction
        };
        // With eight arguments this resolves to the camera overload, so the SceneCameraAlertView
        // prefab is used even when camera is null.
        SceneAlertViewController.showAlert(title, message, closeAction,
            option, closeButtonFlg,camera,layer,order);
    }
    //=============================================================================
    //プロパティ
    //=============================================================================
    public bool isShow
    {
        get { return SceneAlertViewController.isShow; }
    }
}
