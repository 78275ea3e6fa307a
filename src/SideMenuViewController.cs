/*
 * Side menu overlay. ShowSideMenu loads the prefab once and caches it in a static field, then
 * creates a fresh copy on each call, sets its canvas to render through the given camera and fills
 * it through UpdateContent. Every menu button dismisses the menu. Most then free the shared
 * loaders and switch scene, the news button opens a web page instead, and the close button only
 * plays a sound and dismisses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SideMenuViewController : UI.ViewController {
	/// <summary>
	/// Shared by all menus; Resources.Load runs only while this is still null.
	/// </summary>
	private static GameObject _prefab = null;

	[SerializeField]
	private Image _titleLogoImage;
	[SerializeField]
	private Button _playerNameButton;
	[SerializeField]
	private Button _rankingButton;
	[SerializeField]
	private Button _shopButton;
	[SerializeField]
	private Button _haveIngotButton;
	[SerializeField]
	private Button _contactButton;
	[SerializeField]
	private Button _backupButton;
	[SerializeField]
	private Button _newsButton;
	[SerializeField]
	private Button _debugMenuButton;
	[SerializeField]
	private Image _playerNameImage;
	[SerializeField]
	private Image _rankingImage;
	[SerializeField]
	private Image _shopImage;
	[SerializeField]
	private Image _haveIngotImage;
	[SerializeField]
	private Image _contactImage;
	[SerializeField]
	private Image _backupImage;
	[SerializeField]
	private Image _newsImage;
	[SerializeField]
	private Text _playerNameLabel;
	[SerializeField]
	private Text _rankingLabel;
	[SerializeField]
	private Text _shopLabel;
	[SerializeField]
	private Text _haveIngotLabel;
	[SerializeField]
	private Text _contactLabel;
	[SerializeField]
	private Text _backupLabel;
	[SerializeField]
	private Text _newsLabel;

	/// <summary>
	/// SideMenuViewControllerクラスのPrefabをentity GameObjectとして
	/// 現在のhierarchy状態に作成し、その制御クラスを返却します。
	/// </summary>
	public static SideMenuViewController ShowSideMenu(Dictionary<string, object> loadSprite, Camera camera) {
		// SideMenuViewControllerのPrefabを読み込む
		if (_prefab == null) {
			_prefab = Resources.Load ("Prefabs/SideMenu") as GameObject;
		}
		GameObject sideMenuObject = Instantiate (_prefab);
		Canvas sideMenuCanvas = sideMenuObject.GetComponent<Canvas>();
		// The menu is drawn through the given camera on the Pop sorting layer at order 0, and the
		// scaler scales with screen size against a 450 by 800 reference.
		sideMenuCanvas.renderMode = RenderMode.ScreenSpaceCamera;
		sideMenuCanvas.worldCamera = camera;
		sideMenuCanvas.sortingLayerName = "Pop";
		sideMenuCanvas.sortingOrder = 0;
		CanvasScaler sideMenuCanvasScaler = sideMenuObject.GetComponent<CanvasScaler>();
		sideMenuCanvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		sideMenuCanvasScaler.referenceResolution = new Vector2 (450f,800f);
		SideMenuViewController sideMenu = sideMenuObject.GetComponent<SideMenuViewController> ();
		// Content is filled before the controller is returned, so the caller receives a ready
		// menu.
		sideMenu.UpdateContent (loadSprite);

		return sideMenu;
	}

	/// <summary>
	/// Reloads the text data before reading any labels. loadSprite must hold menu_01 to menu_05,
	/// menu_07 and menu_08, since the indexer throws on a missing key. Listeners are added, not
	/// replaced, so each call adds one more handler to every button.
	/// </summary>
	public virtual void UpdateContent(Dictionary<string, object> loadSprite) {
		TextData textData = Singleton<TextData>.GetInstance();
		textData.saveTextData();
		// 画像
		UIImageFactory.setImageUI(_playerNameImage.gameObject, loadSprite["menu_01"] as Sprite, true);
		UIImageFactory.setImageUI(_rankingImage.gameObject, loadSprite["menu_02"] as Sprite, true);
		UIImageFactory.setImageUI(_shopImage.gameObject, loadSprite["menu_03"] as Sprite, true);
		UIImageFactory.setImageUI(_haveIngotImage.gameObject, loadSprite["menu_08"] as Sprite, true);
		UIImageFactory.setImageUI(_contactImage.gameObject, loadSprite["menu_04"] as Sprite, true);
		UIImageFactory.setImageUI(_backupImage.gameObject, loadSprite["menu_05"] as Sprite, true);
		UIImageFactory.setImageUI(_newsImage.gameObject, loadSprite["menu_07"] as Sprite, true);

		_playerNameLabel.text = textData.getTextData("SIDEMENU_LABEL_PLAYERNAME");
		_rankingLabel.text = textData.getTextData("SIDEMENU_LABEL_RANKING");
		_shopLabel.text = textData.getTextData("SIDEMENU_LABEL_SHOP");
		_haveIngotLabel.text = textData.getTextData("SIDEMENU_LABEL_HAVE_INGOT");
		_contactLabel.text = textData.getTextData("SIDEMENU_LABEL_CONTACT");
		_backupLabel.text = textData.getTextData("SIDEMENU_LABEL_BACKUP");
		_newsLabel.text = textData.getTextData("SIDEMENU_LABEL_NEWS");

		_debugMenuButton.gameObject.SetActive(false);	//ワールドマニアでは非表示

		_playerNameButton.onClick.AddListener(OnPressPlayerNameButton);
		_rankingButton.onClick.AddListener(OnPressRankingButton);
		_shopButton.onClick.AddListener(OnPressShopButton);
		_haveIngotButton.onClick.AddListener(OnPressHaveIngotButton);
		_contactButton.onClick.AddListener(OnPressContactButton);
		_backupButton.onClick.AddListener(OnPressBackupButton);
		_newsButton.onClick.AddListener(OnPressNewsButton);
		// The close button is found by the child name CloseButton. Find returns null if no such
		// child exists, and GetComponent would then throw.
		transform.Find("CloseButton").GetComponent<Button>().onClick.AddListener(OnPressCloseButton);
	}

	/// <summary>
	/// Destroys the whole created menu; a later ShowSideMenu builds a new one from the cached
	/// prefab.
	/// </summary>
	public void Dismiss() {
		Destroy(gameObject);
	}

	public void OnPressPlayerNameButton() {
		DebugLogger.Log("PlayerNameButton Clicked!!!");
		NextScene("PlayerName");
	}

	public void OnPressRankingButton() {
		DebugLogger.Log("RankingButton Clicked!!!");
		NextScene("Ranking");
	}

	public void OnPressShopButton() {
		DebugLogger.Log("ShopButton Clicked!!!");
		NextScene("Shop");
	}

	public void OnPressHaveIngotButton() {
		DebugLogger.Log("HaveIngotButton Clicked!!!");
		NextScene("HaveIngot");
	}

	public void OnPressContactButton() {
		DebugLogger.Log("ContactButton Clicked!!!");
		NextScene("Contact");
	}

	public void OnPressBackupButton() {

		DebugLogger.Log("BackupButton Clicked!!!");
		NextScene("Backup");
	}

	public void OnPressNewsButton() {

		DebugLogger.Log("NewsButton Clicked!!!");
		Dismiss();
		// The menu is removed before the browser opens; no data is freed and the scene stays.
		Application.OpenURL(Common.RequestWebDomain + "news");
	}

	public void OnPressCloseButton() {
		SingletonMonoBehaviour <AudioManage>.GetInstance ().playSe (CommonDefine.SeKind.BACK, AudioSeType.BUTTON_NO);
		Dismiss();
	}

	/// <summary>
	/// Destroys the menu, frees loader and local file data, requests a garbage collection and asks
	/// LoadScene for the named scene, the same steps transitionMainScene takes in the shop.
	/// </summary>
	private void NextScene(string sceneName) {

		Dismiss();

		// データリセット
		Singleton<DataLoaderMgr>.GetInstance().free();
		Singleton<LocalFileManage>.GetInstance().Free();

		//読込済みのAssetBundle解放
		GC.Collect();

		var loadScene = SingletonMonoBehaviour<LoadScene>.GetInstance();
		loadScene.nextScene(sceneName);
	}
}
