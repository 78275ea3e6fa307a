/*
 * Navigation controller for the held-gold screen. Its back button pops a stacked view while any
 * remain; otherwise it leaves the screen. Leaving disables the button, frees the loader and local
 * files held by HaveIngotManage, forces a garbage collection and loads the "Main" scene.
 * SetBackButton applies the sprite, label text, font size and colour in one call.
 */
using UnityEngine;

/**
 * @class HaveIngotNavigationViewController
 */
public class HaveIngotNavigationViewController : UI.NavigationViewController {
	[SerializeField]
	private HaveIngotManage _haveIngotMgr;

	[SerializeField]
	private GameObject _backButtonObj;

	/*! Getter */
	public GameObject BackButtonObj
	{
		get { return _backButtonObj; }
	}

	/**
	 * @brief 戻るボタン押下時のコールバック
	 */
	public override void OnPressBackButton() {
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(CommonDefine.SeKind.BACK, AudioSeType.BUTTON_NO);

		if(StackedViews.Count >= 1) {
			this.Pop();
		} else {
			// Disabled so a second press during the scene change cannot free and load again.
			BackButton.interactable = false;

			//戻る.
			DebugLogger.Log("BackButton Clicked!!!");
				
			_haveIngotMgr.DataLoaderMgr.free();
			_haveIngotMgr.LocalFileMgr.Free();
			System.GC.Collect();
				
			SingletonMonoBehaviour<LoadScene>.GetInstance ().nextScene("Main");
		}
	}

	/**
	 * @brief 戻るボタンの外見のセッター
	 */
	public void SetBackButton(Sprite backButtonSprite, string backButtonStr, int fontSize, Color fontColor) {
		this.SetBackButtonImage(backButtonSprite);
		this.SetBackButtonLabel(backButtonStr, fontSize, fontColor);
	}

	/**
	 * @brief 戻るボタンの画像のセッター
	 */
	public void SetBackButtonImage(Sprite backButtonSprite) {
		UIImageFactory.setImageUI(
			this.BackButtonObj,
			backButtonSprite,
			true
		);
	}

	/**
	 * @brief 戻るボタンのラベルのセッター
	 */
	public void SetBackButtonLabel(string backButtonStr, int fontSize, Color fontColor) {
		BackButtonLabel.text = backButtonStr;
		BackButtonLabel.fontSize = fontSize;
		BackButtonLabel.color = fontColor;
	}
}
