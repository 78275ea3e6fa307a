/*
 * Extends the navigation view controller for the main scene. Pressing back pops through the base
 * class, then fades in the background and starts the car upgrade action on MainManage. The button
 * shows on every push. MainManage.settingImage sets its sprite and label text through
 * SetBackButton.
 */
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// MainNavigationViewControllerクラス
/// </summary>
public class MainNavigationViewController : NavigationViewController
{

    [SerializeField]
    private MainManage _mainMgr;

    [SerializeField]
    private GameObject _backButtonObj;
    public GameObject BackButtonObj { get { return _backButtonObj; } }

    public override void OnPressBackButton()
    {
        base.OnPressBackButton();

        _mainMgr.exeFadeInBG();
        _mainMgr.exeUpgradeCars();
    }

    public override void ControlBackButtonOnPush(ViewController lastView)
    {
        BackButton.gameObject.SetActive(true);
    }

    public override void ControlBackButtonOnPop()
    {
        // Count - 1 >= 0 means at least one view is still stacked; a Count of 1 keeps the button,
        // and 0 hides it.
        if (0 <= this.StackedViews.Count - 1)
        {
            BackButton.gameObject.SetActive(true);
        }
        else
        {
            BackButton.gameObject.SetActive(false);
        }
    }

    public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor)
    {
        SetBackButtonImage(backButtonSprite);
        SetBackButtonLabel(backButtonStr, fontSize, fontColor);
    }

    public void SetBackButtonImage(Sprite backButtonSprite)
    {
        UIImageFactory.setImageUI(BackButtonObj, backButtonSprite);
    }

    public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor)
    {
        BackButtonLabel.text = backButtonStr;
        BackButtonLabel.fontSize = fontSize;
        BackButtonLabel.color = fontColor;
    }
}
