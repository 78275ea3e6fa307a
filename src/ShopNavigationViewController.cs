/*
 * Shop navigation bar. Its back button steps back through stacked views and leaves the shop once
 * none are left, and helpers set the button's image and label.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

public class ShopNavigationViewController : UI.NavigationViewController {

	[SerializeField]
	private ShopManage _shopMgr;
	[SerializeField]
	private GameObject _backButtonObj;

	public GameObject BackButtonObj { get { return _backButtonObj; } }

	public override void OnPressBackButton () {
		SingletonMonoBehaviour <AudioManage>.GetInstance ().playSe (CommonDefine.SeKind.BACK, AudioSeType.BUTTON_NO);

		// Pops while at least one view is stacked. With none left, the button is disabled so no
		// further press reaches it, and the shop hands over to the main scene.
		if (StackedViews.Count >= 1) {
			Pop ();
		} else {
			BackButton.interactable = false;
			DebugLogger.Log("BackButton Clicked!!!");
			_shopMgr.transitionMainScene();
		}
	}

	public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor) {
		SetBackButtonImage(backButtonSprite);
		SetBackButtonLabel(backButtonStr, fontSize, fontColor);
	}

	public void SetBackButtonImage(Sprite backButtonSprite) {
		UIImageFactory.setImageUI(BackButtonObj, backButtonSprite, true);
	}

	public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor) {
		BackButtonLabel.text = backButtonStr;
		BackButtonLabel.fontSize = fontSize;
		BackButtonLabel.color = fontColor;
	}
}
