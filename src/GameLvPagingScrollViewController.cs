/*
 * Builds and drives the level-select pager. createGameLvSelectView sets the page count and start
 * page from the level table and the saved selection, spawns one cell per level keyed by its id,
 * and wires the arrows and the garage, shop and play buttons. After each page animation, the
 * handler set at the end of createGameLvSelectView stores the shown page's level as selected and
 * repositions the arrows. Buying a level or pressing play runs a coroutine that polls its API
 * until the HTTP call completes, then refreshes user data, gold and cells or switches to the
 * battle scene. createGameLvSelectView fills _gameLvCellList and _playButtonImage, which the other
 * methods read.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameLvPagingScrollViewController : PagingScrollViewController
{
	[SerializeField]
	private MainManage _mainMgr;

	[SerializeField]
	private MainNavigationViewController _navigationController;

	[SerializeField]
	private GameLvSelectController _parentController;

	[SerializeField]
	private GameObject _scrollContentParentObj;

	[SerializeField]
	private CarSelectController _carSelectController;

	[SerializeField]
	private GameObject _playWindowObj;

	[SerializeField]
	private Button _playButton;

	/// <summary>
	/// Child image of the play button, looked up in createGameLvSelectView; setSelectGameLv dims
	/// it, so it stays null until that setup has run.
	/// </summary>
	private Image _playButtonImage;

	[SerializeField]
	private Button _garageButton;

	[SerializeField]
	private Button _shopButton;

	private Button _recButton;

	/// <summary>
	/// Maps each level's game_lv_id to its spawned cell object, filled once in
	/// createGameLvSelectView; the draw and update loops index it by every id in the level table,
	/// so each id needs an entry.
	/// </summary>
	private Dictionary<int, GameObject> _gameLvCellList;

	private GameObject _garageNewImageObject;

	public CarSelectController CarSelectController
	{
		get
		{
			return this._carSelectController;
		}
	}

	public Dictionary<int, GameObject> GameLvCellList
	{
		get
		{
			return this._gameLvCellList;
		}
	}

	public void setSelectGameLv(int index)
	{
		this.setSelectGameLv(this._mainMgr.GameLvData.getGameLvDataFromIndex(index));
	}

	public void setSelectGameLv(GameLvData.TableInfo gameLvData)
	{
		// The selection is saved before the lock check, so a locked level still becomes the
		// selected one while play is disabled for it.
		this._mainMgr.UserData.setSelectGameLv(gameLvData.game_lv_id);
		// Level 1 is always playable; any other level whose state is UNPURCHASED (locked) disables play and dims
		// its icon to half alpha.
		if (gameLvData.game_lv_id != 1 && this._mainMgr.UserData.getGameLvState(gameLvData.game_lv_id, -1) == GameLvData.STATE.UNPURCHASED)
		{
			this._playButton.interactable = false;
			this._playButtonImage.color = new Color(1f, 1f, 1f, 0.5f);
		}
		else
		{
			this._playButton.interactable = true;
			this._playButtonImage.color = Color.white;
		}
	}

	/// <summary>
	/// Redraws every level's cell from the current table and user data, passing the cell's own
	/// object along.
	/// </summary>
	public void drawAllGameLvCell()
	{
		foreach (GameLvData.TableInfo gameLvData in this._mainMgr.GameLvData.GameLvDataList.Values)
		{
			GameLvCell cell = this.GameLvCellList[gameLvData.game_lv_id].GetComponent<GameLvCell>();
			cell.drawGameLvCell(gameLvData, this._mainMgr, this.GameLvCellList[gameLvData.game_lv_id]);
		}
	}

	/// <summary>
	/// Refreshes only each cell's button through drawGameLvButton, leaving the rest of the cell as
	/// drawn.
	/// </summary>
	public void drawAllGameLvButton()
	{
		foreach (GameLvData.TableInfo gameLvData in this._mainMgr.GameLvData.GameLvDataList.Values)
		{
			GameLvCell cell = this.GameLvCellList[gameLvData.game_lv_id].GetComponent<GameLvCell>();
			cell.drawGameLvButton(gameLvData, this._mainMgr);
		}
	}

	/// <summary>
	/// Makes the same calls as drawAllGameLvCell; the buy flow calls this one after applying the
	/// server response.
	/// </summary>
	public void updateAllGameLvCell()
	{
		foreach (GameLvData.TableInfo gameLvData in this._mainMgr.GameLvData.GameLvDataList.Values)
		{
			GameLvCell cell = this.GameLvCellList[gameLvData.game_lv_id].GetComponent<GameLvCell>();
			cell.drawGameLvCell(gameLvData, this._mainMgr, this.GameLvCellList[gameLvData.game_lv_id]);
		}
	}

	public void createGameLvSelectView()
	{
		// The side-menu button goes under the parent controller's object at a fixed local offset;
		// its click plays the button sound and opens the side menu with the loaded sprites and
		// main camera.
		UIButtonFactory.create("ButtonSideMenu", "UI", (int)Layer.UI, (this._mainMgr.LoadSpriteList["main_ui_button_btn_menu"] as Sprite), string.Empty, 0, Color.white, Color.black, new Vector3(-185f, 288f, 0f), this._parentController.gameObject.transform, delegate
		{
			Debug.Log("SideMenuButton Clicked!!!");
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
			Singleton<SideMenuManager>.GetInstance().show(this._mainMgr.LoadSpriteList, this._mainMgr.mainCamera);
		});
		base.PageNum = this._mainMgr.GameLvData.GameLvDataList.Count;
		// Pages are zero-based while the saved level id is used one-based here, e.g. a saved
		// selection of 3 opens page index 2.
		base.StartPageIndex = this._mainMgr.UserData.getSelectGameLv() - 1;
		this._gameLvCellList = new Dictionary<int, GameObject>();
		foreach (GameLvData.TableInfo gameLvData in this._mainMgr.GameLvData.GameLvDataList.Values)
		{
			// One prefab instance per level is added under the scroll content in the table's
			// enumeration order.
			GameObject[] cellObjects = GameObjectFactory.createFromPrefab("GameLvCell", "ObjGameLvCell", 1, "UI", (int)Layer.UI, this._scrollContentParentObj.transform);
			this._gameLvCellList.Add(gameLvData.game_lv_id, cellObjects[0]);
			GameLvCell cell = this._gameLvCellList[gameLvData.game_lv_id].GetComponent<GameLvCell>();
			cell.drawGameLvCell(gameLvData, this._mainMgr, this._gameLvCellList[gameLvData.game_lv_id]);
		}
		UIImageFactory.setImageUI(this._parentController.arrowLeftObj, this._mainMgr.LoadSpriteList["main_ui_button_yaji_hr"] as Sprite, true);
		Button arrowLeftButton = this._parentController.arrowLeftObj.AddComponent<Button>();
		// Moves one page back with a 0.3 s animation and does nothing on page 0; the right arrow
		// mirrors this and stops at PageNum - 1.
		arrowLeftButton.onClick.AddListener(delegate
		{
			if (this.PageControl.CurrentPageIndex > 0)
			{
				this.MovePage(this.PageControl.CurrentPageIndex - 1, 0.3f);
			}
		});
		// iTween ping-pong loop nudges each arrow outward by 0.05 units over 0.5 s, left arrow
		// leftward and right arrow rightward, without end.
		iTween.MoveBy(this._parentController.arrowLeftObj, iTween.Hash(new object[]
		{
			"x",
			-0.05f,
			"time",
			0.5f,
			"loopType",
			iTween.LoopType.pingPong
		}));
		UIImageFactory.setImageUI(this._parentController.arrowRightObj, this._mainMgr.LoadSpriteList["main_ui_button_yaji_hr"] as Sprite, true);
		Button arrowRightButton = this._parentController.arrowRightObj.AddComponent<Button>();
		arrowRightButton.onClick.AddListener(delegate
		{
			if (this.PageControl.CurrentPageIndex < this.PageNum - 1)
			{
				this.MovePage(this.PageControl.CurrentPageIndex + 1, 0.3f);
			}
		});
		iTween.MoveBy(this._parentController.arrowRightObj, iTween.Hash(new object[]
		{
			"x",
			0.05f,
			"time",
			0.5f,
			"loopType",
			iTween.LoopType.pingPong
		}));
		// Places the arrows once at setup; later calls come from the animation-end handler.
		this.setActiveArrowObj();
		this._garageButton.image.sprite = (this._mainMgr.LoadSpriteList["main_ui_button_common_button003"] as Sprite);
		this._garageButton.onClick.AddListener(delegate
		{
			Debug.Log("GarageButton Clicked!!!");
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
			// Garage pushes the car-select view onto the navigation stack and fades out the
			// background.
			this._navigationController.Push(this._carSelectController);
			this._mainMgr.exeFadeOutBG();
		});
		this._shopButton.image.sprite = (this._mainMgr.LoadSpriteList["main_ui_button_common_button003"] as Sprite);
		this._shopButton.onClick.AddListener(delegate
		{
			DebugLogger.Log("ShopButton Clicked!!!");
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.BUTTON_NO);
			this._mainMgr.transitionShopScene();
		});
		Text buttonText = Common.getChildComponent<Text>(this._garageButton.gameObject, "ButtonGarageText");
		buttonText.text = this._mainMgr.TextData.getTextData("MAIN_BUTTON_GARAGE");
		Image buttonIcon = Common.getChildComponent<Image>(this._garageButton.gameObject, "ButtonGarageImage");
		buttonIcon.sprite = (this._mainMgr.LoadSpriteList["main_ui_icon_btn_garge"] as Sprite);
		Image garageNewImage = Common.getChildComponent<Image>(this._garageButton.gameObject, "ButtonGarageNewImage");
		garageNewImage.sprite = (this._mainMgr.LoadSpriteList["main_ui_icon_btn_garge_new"] as Sprite);
		buttonText = Common.getChildComponent<Text>(this._shopButton.gameObject, "ButtonShopText");
		buttonText.text = this._mainMgr.TextData.getTextData("MAIN_BUTTON_SHOP");
		buttonIcon = Common.getChildComponent<Image>(this._shopButton.gameObject, "ButtonShopImage");
		buttonIcon.sprite = (this._mainMgr.LoadSpriteList["main_ui_icon_btn_shop"] as Sprite);
		this._garageNewImageObject = garageNewImage.gameObject;
		// The garage badge starts hidden; setActiveGarageNewImageObj turns it on later.
		this._garageNewImageObject.SetActive(false);
		this._playButton.image.sprite = (this._mainMgr.LoadSpriteList["main_ui_button_common_button000"] as Sprite);
		this._playButton.image.SetNativeSize();
		this._playButtonImage = Common.getChildComponent<Image>(this._playButton.gameObject, "ButtonPlayImage");
		UIImageFactory.setImageUI(this._playButtonImage.gameObject, this._mainMgr.LoadSpriteList["main_ui_icon_btn_play"] as Sprite, true);
		UITextFactory.setTextUI(Common.getChildGameObject(this._playButton.gameObject, "ButtonPlayText"), this._mainMgr.TextData.getTextData("MAIN_BUTTON_PLAY"));
		this._playButton.onClick.AddListener(delegate
		{
			Debug.Log("PlayButton Clicked!!!");
			// Play is disabled before the coroutine starts so repeated taps cannot send a second
			// battle request; nothing here enables it again.
			this._playButton.interactable = false;
			base.StartCoroutine(this.actionPlayButton());
		});
		// After each page animation the selected level follows the shown page and the arrows are
		// repositioned.
		this.SetAnimationEndAction(delegate
		{
			this.setSelectGameLv(this.PageControl.CurrentPageIndex);
			this.setActiveArrowObj();
		});
	}

	/// <summary>
	/// Arrows are never hidden through SetActive: on the first page the left arrow's y becomes its
	/// current y minus 500, on the last page the right arrow's does, and any arrow not moved gets y
	/// 0. E.g. on page 0 with the left y at 0, left goes to -500 and right returns to 0; with a
	/// single page only the left branch runs.
	/// </summary>
	public void setActiveArrowObj()
	{
		this._parentController.arrowLeftObj.SetActive(true);
		this._parentController.arrowRightObj.SetActive(true);
		Vector3 leftArrowPos = this._parentController.arrowLeftObj.transform.localPosition;
		Vector3 rightArrowPos = this._parentController.arrowRightObj.transform.localPosition;
		float leftArrowY = 0f;
		float rightArrowY = 0f;
		if (this.PageControl.CurrentPageIndex == 0)
		{
			leftArrowY = leftArrowPos.y - 500f;
		}
		else if (this.PageControl.CurrentPageIndex == this.PageNum - 1)
		{
			rightArrowY = rightArrowPos.y - 500f;
		}
		this._parentController.arrowLeftObj.transform.localPosition = new Vector3(leftArrowPos.x, leftArrowY, leftArrowPos.z);
		this._parentController.arrowRightObj.transform.localPosition = new Vector3(rightArrowPos.x, rightArrowY, rightArrowPos.z);
	}

	/// <summary>
	/// Toggles only when the state differs; the badge object is set in createGameLvSelectView,
	/// which must run first.
	/// </summary>
	public void setActiveGarageNewImageObj(bool active)
	{
		if (this._garageNewImageObject.activeSelf != active)
		{
			this._garageNewImageObject.SetActive(active);
		}
	}

	public void exeGameLvBuy(GameLvData.TableInfo gameLvData)
	{
		base.StartCoroutine(this.actionBuyButton(gameLvData));
	}

	/// <summary>
	/// Does nothing for a level id without a cell. Otherwise sends the buy request, yields one
	/// frame at a time until IsHttpCmp, applies the response to user data and gold, redraws all
	/// level and car cells, reselects the bought level so play is re-evaluated, sends a Tapjoy
	/// event and enables the cell's level button again.
	/// </summary>
	public IEnumerator actionBuyButton(GameLvData.TableInfo gameLvData)
	{
		if (this._gameLvCellList.ContainsKey(gameLvData.game_lv_id))
		{
			GameLvCell cellController = this._gameLvCellList[gameLvData.game_lv_id].GetComponent<GameLvCell>();
			GameLvBuyApi gameLvBuyApi = new GameLvBuyApi();
			gameLvBuyApi.Startup();
			gameLvBuyApi.Request = new GameLvBuyApi.GameLvBuyRequest
			{
				gameLvId = gameLvData.game_lv_id
			};
			// The request runs as its own coroutine; this one only polls its completion flag.
			base.StartCoroutine(gameLvBuyApi.RequestStart());
			while (!gameLvBuyApi.IsHttpCmp)
			{
				yield return null;
			}
			this._mainMgr.UserData.setGameLvDataFromGameLvBuyResponse(gameLvBuyApi.Response);
			this._mainMgr.updateGoldControlData(gameLvBuyApi.Response.gold);
			this.updateAllGameLvCell();
			this.CarSelectController.CarScrollController.updateAllCarCell();
			this.setSelectGameLv(gameLvData);
			TapjoyTrackEvent.gameLvBuy(gameLvData.game_lv_id);
			cellController.GameLvButton.interactable = true;
		}
		yield break;
	}

	private IEnumerator actionPlayButton()
	{
		BattleStartApi battleStartApi = new BattleStartApi();
		battleStartApi.Startup();
		battleStartApi.Request = new BattleStartApi.BattleStartRequest();
		base.StartCoroutine(battleStartApi.RequestStart());
		while (!battleStartApi.IsHttpCmp)
		{
			yield return null;
		}
		// The server's isBoost value is kept in PlayerPrefs under GOLD_BOOST before the scene
		// change, so it outlives the switch to the battle scene.
		PlayerPrefs.SetInt("GOLD_BOOST", battleStartApi.Response.isBoost);
		this._mainMgr.transitionBattleScene();
		yield break;
	}

	private delegate void RecButtonDelegate();
}
