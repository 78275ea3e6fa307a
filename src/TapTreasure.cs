/*
 * Shows the clear bonus prompt asking the player to tap the treasure chests, and owns the Next
 * button. Start shows the prompt only while ClearBonusManage reports at least one chest. It also
 * labels the button from TextData and makes a press run actionNextButton as a coroutine on this
 * component. The public setters let other code hide the prompt, or hide or lock the button.
 */
using UnityEngine;

/// <summary>
/// タッチして宝箱を回収してくださいを管理するクラス
/// </summary>
public class TapTreasure : MonoBehaviour
{
    [SerializeField]
    private ClearBonusManage _clearBonusMgr;

    [SerializeField]
    private UnityEngine.UI.Text _labelTapTreasure;

    // 次へボタン
    [SerializeField]
    private UnityEngine.UI.Button _buttonNext;
    public UnityEngine.UI.Button ButtonNext { get { return _buttonNext; } }

    // Use this for initialization
    void Start () {

        // With zero chests, or a negative count, the prompt is hidden and its text is never set.
        if(_clearBonusMgr.NowTreasureChestNum >= 1)
        {
            //タッチして宝箱を回収してくださいを表示
            setActiveLabelTapTreasure(true);

            _labelTapTreasure.text = _clearBonusMgr.TextData.getTextData("CLEAR_BONUS_LABEL_TAP_TREASURE");

        }
        else
        {
            //タッチして宝箱を回収してくださいを非表示
            setActiveLabelTapTreasure(false);
        }

        //次へボタン
        UnityEngine.UI.Text textButtonNext = Common.getChildComponent<UnityEngine.UI.Text>(_buttonNext.gameObject, "Text");
        textButtonNext.text = _clearBonusMgr.TextData.getTextData("CLEAR_BONUS_BUTTON_NEXT");
        // Each press starts another actionNextButton coroutine, so repeated presses run it again
        // unless setInteractableButtonNext has switched the button off.
        _buttonNext.onClick.AddListener(() => {
            StartCoroutine(_clearBonusMgr.actionNextButton());
        });
    }

    /// <summary>
    /// タッチして宝箱を回収してくださいの表示状態設定
    /// </summary>
    public void setActiveLabelTapTreasure(bool isActive)
    {
        _labelTapTreasure.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 次へボタンの表示状態設定
    /// </summary>
    public void setActiveButtonNext(bool isActive)
    {
        _buttonNext.gameObject.SetActive(isActive);
    }

    /// <summary>
    /// 次へボタンのボタンの有効状態設定
    /// </summary>
    /// <param name="isInteractable">Is interactable.</param>
    public void setInteractableButtonNext(bool isInteractable)
    {
        _buttonNext.interactable = isInteractable;
    }
}
