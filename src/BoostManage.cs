/*
 * Shows either a purchase button or an active-boost indicator, depending on the state passed to
 * setBoost, and loads their sprites from the main manager's sprite list on the first call.
 * Pressing the button disables it and opens a confirmation alert. Cancel re-enables the button. OK
 * starts a coroutine that sends the ingot-use request, waits for the HTTP exchange to finish,
 * passes the boost end time and balances to the main manager, and swaps the button group for the
 * indicator group. isBoostTime reads the indicator group's visibility, so it reflects both
 * setBoost and a finished purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoostManage : MonoBehaviour {
  //! メインマネージャ
  [SerializeField] private MainManage _mainMgr;

  [SerializeField] private GameObject _boostButtonGroup;
  [SerializeField] private GameObject _boostImageGroup;

  [SerializeField] private Button _boostButton;
  [SerializeField] private Image _boostImage;
  [SerializeField] private Image _boostWindow;
  
  [SerializeField] public Text boostTextTime;

  //! 初回設定完了フラグ
  private bool _isFirstSet = false;

  /**
   * @brief ブーストを設定
   */
  public void setBoost(bool isBoost, bool isHaveIngot) {

    // Sprites, listener and parenting are set only once. Calling AddListener on every call would
    // register OnBoostButton again each time, so one click would open several alerts.
    if (!_isFirstSet) {

      ///ボタンのイメージを設定
      _boostButton.image.sprite = _mainMgr.LoadSpriteList["main_ui_button_boost"] as Sprite;
      _boostButton.image.SetNativeSize();
      _boostButton.onClick.AddListener(OnBoostButton);
      // The button and the countdown sit in the groups that are shown or hidden below.
      _boostButton.transform.SetParent(_boostButtonGroup.transform, false);
      boostTextTime.transform.SetParent(_boostImageGroup.transform, false);

      ///ボタンのウィンドウのイメージ
      _boostWindow.sprite = _mainMgr.LoadSpriteList["main_ui_window_boost"] as Sprite;
      _boostWindow.SetNativeSize();

      ///ブーストのイメージを設定
      _boostImage.sprite = _mainMgr.LoadSpriteList["main_ui_icon_boost"] as Sprite;
      _boostImage.SetNativeSize();

      //初期値設定は済んでいる
      this._isFirstSet = true;
    }

    // Three states: not boosted with ingots shows the button; boosted shows the indicator whatever
    // isHaveIngot is; not boosted without ingots hides both groups, e.g. setBoost(false, false).
    if (!isBoost && isHaveIngot) {
      ///ブースト不可状態 && ゴールドを持っている時
      this._boostButtonGroup.SetActive(true);
      this._boostImageGroup.SetActive(false);
      // Usable again once a bought boost has ended (OK leaves the button off).
      this._boostButton.interactable = true;
    } else if (isBoost) {
      ///ブースト有効時
      this._boostButtonGroup.SetActive(false);
      this._boostImageGroup.SetActive(true);

    } else {
      ///ブースト不可で、ゴールドを持っていない
      this._boostButtonGroup.SetActive(false);
      this._boostImageGroup.SetActive(false);
    }
  }

  /// <summary>
  /// True after setBoost(true, ...) or after actionBoostButton finishes, until setBoost is called
  /// again with isBoost false.
  /// </summary>
  public bool isBoostTime()
  {
    return this._boostImageGroup.activeSelf;
  }

  /**
   * @brief ブーストボタン押下
   */
  public void OnBoostButton() {
    Debug.Log("BoostButton Clicked!!!");
    
    // Turned off before the alert so it cannot be pressed again while the dialog is open; the
    // cancel callback below turns it back on.
    _boostButton.interactable = false;

    SceneAlertManager sceneAlertMgr = Singleton<SceneAlertManager>.GetInstance();
    sceneAlertMgr.show(
      string.Empty,
      _mainMgr.TextData.getTextData("SHOP_LABEL_USE_INGOT_BUY_BOOST"),
      _mainMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_BOOST_CANCEL"),
      _mainMgr.TextData.getTextData("SHOP_BUTTON_USE_INGOT_BUY_BOOST_OK"),
      ()=>{_boostButton.interactable = true;},
      ()=>{StartCoroutine(actionBoostButton());},
      null,

      false,
      _mainMgr.mainCamera,
      "UI",
      0
    );
  }

  /*!
   *ゴールド消費ブーストボタン押下後の挙動
   * @brief
   */
  private IEnumerator actionBoostButton()
  {
    IngotUseBoostApi ingotUseBoostApi = new IngotUseBoostApi();
    ingotUseBoostApi.Startup();
    ingotUseBoostApi.Request = new IngotUseBoostApi.IngotUseBoostRequest();
    ingotUseBoostApi.Request.ingotUseId = GameLib.Def.INGOT_USE_ID_BOOST;

    // RequestStart runs as its own coroutine on this component; the loop polls IsHttpCmp once per
    // frame and resumes only when it reports completion.
    StartCoroutine(ingotUseBoostApi.RequestStart());
    while(true)
    {
      if(ingotUseBoostApi.IsHttpCmp) { break; }
      yield return null;
    }

    // The boost end time and both ingot balances reach the main manager before the groups are
    // swapped.
    this.setIngotUseBoostDataResponse(ingotUseBoostApi.Response);

    // Same visibility as setBoost with isBoost true, so isBoostTime returns true from here on.
    _boostButtonGroup.gameObject.SetActive(false);
    _boostImageGroup.gameObject.SetActive(true);
  }

/*!
 *ゴールド消費ブーストのリクエスト時にHTTP通信完了後に呼ばれるもの
 * @brief
 * @param[in] response 通信結果
 */
public void setIngotUseBoostDataResponse(IngotUseBoostApi.IngotUseBoostResponse response)
{
	_mainMgr.purchasedBoostByIngot(response.boostEndTime, response.freeIngot, response.ingot);
}
}
