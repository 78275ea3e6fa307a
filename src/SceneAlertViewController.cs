/*
 * Builds alert windows from prefabs. Each static showAlert stores the close flag and close action
 * in statics, instantiates a prefab, then calls UpdateContent, which reads those statics to wire
 * or hide the close button. The camera overload also switches the canvas to screen-space camera,
 * picks sorting layer Load or Pop, and scales against a 450×800 reference. isShow is one static
 * flag for all alerts, set on every show and cleared on any Dismiss.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UI;

//=============================================================================
/*!
 * @brief   シーン内ウィンドウ
 * 
 * @attention   描画と入力のカメラの取り合いを防ぐために
 *              sortingLayerとsortingOrderだけ別に設定しています。
 */
//=============================================================================
public class SceneAlertViewController : AlertViewController
{
    //=============================================================================
    /*!
     * 変数定義
     */
    //=============================================================================
    [SerializeField]
    private GameObject      _backObj;
    [SerializeField]
    private Button          _closeButton;

    //=============================================================================
    /*!
     * プロパティ定義
     */
    //=============================================================================
    public static UnityEngine.Events.UnityAction s_closeButtonDelegate { get; set;}
    
    /// <summary>
    /// Loaded from Resources on first use and kept for later calls, one prefab per overload.
    /// </summary>
    private static GameObject s_prefab = null;
    private static GameObject sc_prefab = null;
    //=============================================================================
    /*!
     * シーンの生成
     * 表示内容をprefabで作る事が大半なので、前回の表示内容を生かした表示にする事は不可能
     */
    //=============================================================================
    private static bool s_closeButtonFlg = true;

    /// <summary>
    /// A single flag for all alerts: with two shown, dismissing either sets it false.
    /// </summary>
    public static bool isShow;
    
    public static SceneAlertViewController showAlert(string title, string message, UnityEngine.Events.UnityAction closeAction = null, AlertViewOptions options = null, bool closeButtonFlg = true)
    {
        if(s_prefab == null)
        {           
            s_prefab = (Resources.Load("Prefabs/SceneAlertView") as GameObject);
        }
        // Stored before Instantiate and UpdateContent, because UpdateContent reads these statics
        // rather than parameters.
        s_closeButtonFlg = closeButtonFlg;
        s_closeButtonDelegate = closeAction;

        GameObject g = Instantiate(s_prefab);


        //結構な既存の形に合わせて表示しているので汎用性がなくて不安がある。
        SceneAlertViewController c = g.GetComponent<SceneAlertViewController>();
        c.UpdateContent(title, message, options);
        isShow = true;

        return c;
    }
    //カメラ付きの処理
    public static SceneAlertViewController showAlert(string title, string message, UnityEngine.Events.UnityAction closeAction = null, AlertViewOptions options = null,bool closeButtonFlg = true, Camera camera = null, string layer = "UI", int order = 0)
    {
        if (sc_prefab == null)
        {
            sc_prefab = (Resources.Load("Prefabs/SceneCameraAlertView") as GameObject);
        }
        s_closeButtonFlg = closeButtonFlg;
        s_closeButtonDelegate = closeAction;

        GameObject g = Instantiate(sc_prefab);
        //カメラの引数が存在＆ローディングかどうかで生成条件を分ける
        if (layer == "Load")
        {
            // Layer "Load" moves the object to layer index 8 and, below, to sorting layer Load
            // with order 10. Any other value gives sorting layer Pop with order 0.
            g.layer = 8;
        }
        Canvas c = g.GetComponent<Canvas>();
        // With a null camera, a screen-space camera canvas is drawn by Unity as an overlay.
        c.renderMode = RenderMode.ScreenSpaceCamera;
        c.worldCamera = camera;
        c.sortingLayerName = layer == "Load" ? "Load" :"Pop";
        c.sortingOrder = layer == "Load" ? 10 : 0;

        CanvasScaler CS = g.GetComponent<CanvasScaler>();
        CS.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        CS.referenceResolution = new Vector2(450, 800);

        SceneAlertViewController s = g.GetComponent<SceneAlertViewController>();
        s.UpdateContent(title, message, options);
        isShow = true;

        return s;
    }
    public override void UpdateContent(string title, string message, AlertViewOptions options = null)
    {
        // Base content comes first. Then a frame in color (207, 60, 60), sized 410×250, is built
        // under _backObj.
        base.UpdateContent(title, message, options);

    Texture2D tex = Resources.Load<Texture2D>("Image/UI/Window/slice_window001");
    Color windowColor = new Color(207/255.0f, 60/255.0f, 60/255.0f, 1);
    List<Sprite> list = Common.sliceTexture2D(tex, 16, 16, new Vector2(0.5f, 0.5f));
    UISliceWindowFactory.create(
    list,
    "UI",
    (int)Layer.UI,
    new Vector2(410f, 250f),
    string.Empty,
    14,
    TextAnchor.MiddleCenter,
    Color.white,
    windowColor,
     Vector3.zero,
    new Vector2(0.5f, 0.5f),//デフォルト 
    new Vector2(0.5f, 0.5f),//アンカー
    new Vector2(0.5f, 0.5f),//ピボット
    Vector3.one,
    //親をリストウィンドウに
    _backObj.transform
            );

        //選択肢か確認の有無かで位置を移動
        if (options != null)
        {
            // Runs only when exactly one title is set. That button is shrunk to 0.437 wide and its
            // label scaled by 2.285, so the text keeps about its width (0.437 × 2.285 ≈ 1.0) and
            // height (0.9 × 1.1 = 0.99). With both titles or neither, the buttons stay as they
            // are.
            if (options._cancelButtonTitle == null || options._okButtonTitle == null)
            {
                if (options._cancelButtonTitle != null)
                {
                    CancelButton.gameObject.transform.localScale = new Vector3(0.437f, 0.9f, 1);
                    CancelButtonLabel.gameObject.transform.localScale = new Vector3(2.285f, 1.1f, 1);
                }
                else if (options._okButtonTitle != null)
                {
                    OkButton.gameObject.transform.localScale = new Vector3(0.437f, 0.9f, 1);
                    OkButtonLabel.gameObject.transform.localScale = new Vector3(2.285f, 1.1f, 1);
                }
            }
        }


        //異なるナビゲーション構造の視点から初めて表示する場合はボタンを押して閉じる
        if (SceneAlertViewController.s_closeButtonFlg == true)
        {
            // Clearing first stops listeners from piling up if UpdateContent runs again on this
            // instance.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener(() =>
            {
                // Disabled before the action runs, so a second click cannot run it twice.
                _closeButton.interactable = false;
                // The delegate is read at click time, so it is whatever the latest showAlert
                // stored, which need not be the action given with this alert.
                if (SceneAlertViewController.s_closeButtonDelegate != null)
                {
                    SceneAlertViewController.s_closeButtonDelegate();
                }
                Dismiss();
            });
        }
        //異なるナビゲーション構造で最前状態に表示する場合はボタンを消す
        else
        {
            // No close listener is added in this case.
            _closeButton.gameObject.SetActive(false);
        }
    }

    public override void Dismiss()
    {
        // Clears the shared isShow after the base teardown.
        base.Dismiss();
        isShow = false;
    }
}
