/*
 * Displays one car in a garage list: its two-layer sprite, level and stat gauges, up to two weapon
 * panels, a buy or upgrade button and a ride button. drawCarCell does the first fill, storing the
 * MainManage, the scroll controller and the car info, and then sets _createFlg. updateCarCell
 * redraws the cell for new data, reuses any weapon panels already built and edits their children
 * by name. Both end in drawButton, which reads the car's GarageData state and rebuilds the buy
 * button only when that state, the gold check or the level differs from the before* fields.
 * OnEnable redraws the buttons and starts a coroutine that bobs the second car layer around a
 * saved base position, and OnDisable stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

// ===================================================================================
/// <summary>
/// カーセル制御クラス
/// </summary>
public class CarCell : MonoBehaviour {

	// ------------------------------------------------------------------------
	/// フィールド変数のprivate公開
	// ------------------------------------------------------------------------

	[SerializeField] private GameObject _objCar;
	/// <summary>
	/// The two layers of the car sprite. Both are tinted and outlined together, but only _imageCar1
	/// is moved by updateCarMotion.
	/// </summary>
	[SerializeField] private Image _imageCar0;
	[SerializeField] private Image _imageCar1;
	[SerializeField] private Image _imageCarNameUnderLine;
	/// <summary>
	/// The gauge images are filled by scaling their X axis with a ratio from 0 to 1, so their width
	/// in the prefab is the full-gauge width.
	/// </summary>
	[SerializeField] private Image _imageCarDefenceGauge;
	[SerializeField] private Image _imageCarSpeedGauge;
	[SerializeField] private Image _imageCarMaxLoadGauge;
	[SerializeField] private Text _labelCarName;
	[SerializeField] private Text _labelCarLv;
	[SerializeField] private Text _labelCarDefence;
	[SerializeField] private Text _labelCarDefenceValue;
	[SerializeField] private Text _labelCarSpeed;
	[SerializeField] private Text _labelCarSpeedValue;
	[SerializeField] private Text _labelCarMaxLoad;
	[SerializeField] private Text _labelCarMaxLoadValue;
	[SerializeField] private GameObject _objCarButton;
	[SerializeField] private Button _carButton;
	/// <summary>
	/// Holder object for the ride button. drawRideButton shows or hides this holder rather than the
	/// button itself.
	/// </summary>
	[SerializeField] private GameObject _objRideButton;
	[SerializeField] private Button _rideButton;

	// ------------------------------------------------------------------------
	/// プロパティ
	// ------------------------------------------------------------------------

	public GameObject ObjCar{ get{ return _objCar; } }
	public Button CarButton{ get{ return _carButton; } }
	public GameObject ObjRideButton{ get{ return _objRideButton; } }
	public Button RideButton{ get{ return _rideButton; } }
	/// <summary>
	/// Holds null until drawCarCell or updateCarCell has run.
	/// </summary>
	public GarageData.CarInfo CarInfo { get{ return _carInfo; } }

	// ------------------------------------------------------------------------
	/// フィールド変数
	// ------------------------------------------------------------------------

	private GarageData.CarInfo _carInfo;

	/// <summary>
	/// Set only by drawCarCell. OnEnable and the gold-shortage alert callback read it later, so
	/// updateCarCell relies on drawCarCell having run first.
	/// </summary>
	private MainManage _mainMgr;
	private CarPagingScrollViewController _carPagingScrollController;
	/// <summary>
	/// Looked up again by child name under _objCar on every drawCarImage call.
	/// </summary>
	private Text _labelUnlockDifficulty;
	private Text _labelUnlockBuy;
	/// <summary>
	/// Weapon panel roots. A null value means that panel has not been built yet, and updateCarCell
	/// uses this to choose between building and updating.
	/// </summary>
	private GameObject _weaponMainWindowObj;
	private GameObject _weaponSubWindowObj;
	/// <summary>
	/// Becomes true at the end of drawCarCell. Until then OnEnable skips the button redraw and
	/// updateCarMotion exits at once.
	/// </summary>
	private bool _createFlg = false;
	/// <summary>
	/// Handle for the running motion coroutine, so OnDisable can stop it.
	/// </summary>
	private Coroutine _motionCoroutine;

	/// <summary>
	/// Cache of the last inputs drawCarButton used. Because beforeLv starts at -1, the first call
	/// with any level of 0 or above always passes the no-change check.
	/// </summary>
	public GarageData.STATE beforeState = GarageData.STATE.UNPURCHASED;
	public bool beforeIsBuy = false;
	public bool beforeIsUpgrade = false;		
	public int beforeLv = -1;	
	/// <summary>
	/// Local position of _imageCar1 captured after its sprite is set. The motion coroutine keeps
	/// its x and z and changes only y.
	/// </summary>
	private Vector3 _basePos = Vector3.zero;

	// ------------------------------------------------------------------------
	/// MonoBehaviourコールバック
	// ------------------------------------------------------------------------

	void OnEnable() {
		// Once the cell has been created, the buttons are recomputed on every enable, so they
		// match the current GarageData state and gold check whenever the cell is shown again.
		if (this._createFlg == true) {

			int id = (int)this._carInfo.carData.car_id;
			int lv = this._carInfo.carData.lv;
			this.drawButton (id, lv, this._mainMgr);
		}
		// A coroutine is started on every enable. If the cell has not been created yet,
		// updateCarMotion ends immediately, and motion only starts on a later enable.
		this._motionCoroutine = StartCoroutine (updateCarMotion());
	}

	/// <summary>
	/// Stops the bobbing coroutine and clears the handle, so the next OnEnable starts a fresh one.
	/// </summary>
	void OnDisable() {
		if (this._motionCoroutine != null) {
			StopCoroutine (this._motionCoroutine);
			this._motionCoroutine = null;
		}
	}
	// ------------------------------------------------------------------------
	/// public, protected, internal メソッド
	// ------------------------------------------------------------------------

	/// <summary>
	/// 車の有効状態を返却する.
	/// </summary>
	/// <returns><c>true</c> 有効, <c>false</c> 無効</returns>
	public bool isActiveCar() {

		// The car counts as shown only when all five flags are true. These are the holder, both
		// image objects and both Image components.
		bool rtn = false;
		if ((this._objCar.activeSelf)
			&& (this._imageCar0.gameObject.activeSelf)
			&& (this._imageCar1.gameObject.activeSelf)
			&& (this._imageCar0.enabled)
			&& (this._imageCar1.enabled)) {
			rtn = true;
		}
		return rtn;
	}

	/// <summary>
	/// Sets both the Image components and their GameObjects, plus the holder, so that isActiveCar
	/// reads true after true and false after false.
	/// </summary>
	public void setActiveCar(bool activeFlg) {

		if (activeFlg) {
			this._imageCar0.enabled = true;
			this._imageCar1.enabled = true;
			this._imageCar0.gameObject.SetActive(true);
			this._imageCar1.gameObject.SetActive(true);
			this._objCar.SetActive(true);
		} else {
			this._imageCar0.gameObject.SetActive(false);
			this._imageCar1.gameObject.SetActive(false);
			this._imageCar0.enabled = false;
			this._imageCar1.enabled = false;
			this._objCar.SetActive(false);
		}
	}

	/// <summary>
	/// Both car images must carry an Outline component. The outlines are switched on only for the
	/// car whose id matches the user's selected car id.
	/// </summary>
	public void setCarOutline() {
		Outline outline0 = this._imageCar0.gameObject.GetComponent<Outline>();
		Outline outline1 = this._imageCar1.gameObject.GetComponent<Outline>();
		if (Singleton<UserData>.GetInstance().getSelectCarID() == this._carInfo.carData.car_id) {
			outline0.enabled = true;
			outline1.enabled = true;
		} else {			
			outline0.enabled = false;
			outline1.enabled = false;
		}
	}

	/// <summary>
	/// Builds a 180x150 window under this cell at y -157, at x -90 for the main weapon and x +90
	/// otherwise. It adds a 180x32 header pinned 6 units below the window's top, with the localized
	/// main or sub caption. It returns the body so drawWeaponParameter can add its children to it.
	/// </summary>
	public GameObject createWeaponWindow(int weaponIndex, MainManage mainMgr) {

		GameObject parentObj = UISliceWindowFactory.create(mainMgr.WindowBody, "UI", (int)Layer.UI,
			new Vector2(180, 150), string.Empty, 14,
			TextAnchor.LowerCenter, Color.black, Color.white,
			weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? new Vector3(-90.0f, -157, 0) : new Vector3(90.0f, -157, 0),
			new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f), new Vector2(0.5f, 0.5f),
			Vector3.one, base.gameObject.transform);

		UISliceWindowFactory.create(mainMgr.WindowHeader, "UI", (int)Layer.UI,
			new Vector2(180, 32), weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_MAIN")
								  : mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_SUB"), 14,
			TextAnchor.MiddleCenter, Color.white, Color.black,
			new Vector3(0, -6.0f, 0),
			new Vector2(0.5f, 1f), new Vector2(0.5f, 1f), new Vector2(0.5f, 1f),
			Vector3.one, parentObj.transform);

		return parentObj;
	}

	/// <summary>
	/// First full draw of the cell. It must run before updateCarCell and before any buy or upgrade
	/// click, because only here are _mainMgr and _carPagingScrollController stored.
	/// </summary>
	public void drawCarCell(GarageData.CarInfo carInfo, MainManage mainMgr) {

		this._mainMgr = mainMgr;
		this._carPagingScrollController = mainMgr.CarSelectController.CarScrollController;
		this._carInfo = carInfo;
		// The ride button sits in the holder object that drawRideButton shows or hides.
		this._rideButton.transform.SetParent(this._objRideButton.transform, false);

		// 車画像反映
		this.drawCarImage(carInfo.carData, mainMgr, true);

		// 車データ反映
		this.drawCarParameter(carInfo.carData, mainMgr);

		// メイン武器反映
		if (carInfo.weaponList.Count >= 1) {
			// weaponList[0] is the main weapon and weaponList[1] is the sub weapon. With an empty
			// list no panel is built, and with a single entry only the main panel is built.
			this._weaponMainWindowObj = createWeaponWindow (GameLib.Def.WEAPON_MAIN_INDEX, mainMgr);
			this.drawWeaponParameter(GameLib.Def.WEAPON_MAIN_INDEX, carInfo.weaponList[0], mainMgr, this._weaponMainWindowObj);
		}

		// サブ武器反映
		if (carInfo.weaponList.Count >= 2) {
			this._weaponSubWindowObj = createWeaponWindow (GameLib.Def.WEAPON_SUB_INDEX, mainMgr);
			this.drawWeaponParameter(GameLib.Def.WEAPON_SUB_INDEX, carInfo.weaponList[1], mainMgr, this._weaponSubWindowObj);
		}

		// The buttons are drawn before _createFlg is set. OnEnable's redraw therefore only applies
		// to later enables.
		this.drawButton((int)carInfo.carData.car_id, carInfo.carData.lv, mainMgr);
		this._createFlg = true;
	}

	/// <summary>
	/// Picks a tint from the car's GarageData state. The default is mid grey (0.5, 0.5, 0.5).
	/// Game-level-locked and unpurchased cars get a darker 30/255 grey, and only the game-level
	/// lock also shows the unlock difficulty name and buy message.
	/// </summary>
	public void drawCarImage(CarData.Data carData, MainManage mainMgr, bool activeFlg=true) {

		Color color = new Color (0.5f, 0.5f, 0.5f, 1.0f);
		
		this._labelUnlockDifficulty = Common.getChildComponent<Text>(this._objCar, "LabelUnlockDifficulty");
		this._labelUnlockBuy = Common.getChildComponent<Text>(this._objCar, "LabelUnlockBuy");
		GarageData.STATE state = mainMgr.GarageData.getState((int)carData.car_id);
		if (state == GarageData.STATE.GAME_LEVEL_LOCK) {
			// The lock label shows the name of the game level named by the car's unlock_game_lv.
			GameLvData.TableInfo info = mainMgr.GameLvData.getGameLvData(carData.unlock_game_lv);

			this._labelUnlockDifficulty.gameObject.SetActive(true);
			this._labelUnlockBuy.gameObject.SetActive(true);
			this._labelUnlockDifficulty.text = info.name;
			this._labelUnlockBuy.text = mainMgr.TextData.getTextData("GARAGE_LABEL_GAME_LEVEL_LOCK_BUY_MESSAGE");

			color = new Color (30.0f/255.0f, 30.0f/255.0f, 30.0f/255.0f, 1.0f);
		} else {

			if (state == GarageData.STATE.UNPURCHASED) {
				color = new Color (30.0f/255.0f, 30.0f/255.0f, 30.0f/255.0f, 1.0f);
			}
			this._labelUnlockDifficulty.gameObject.SetActive(false);
			this._labelUnlockBuy.gameObject.SetActive(false);
		}

		// 車本体
		UIImageFactory.setImageUI(this._imageCar0.gameObject,
			mainMgr.LoadSpriteList["unit_large_" + string.Format("{0:D7}", carData.car_id) + "_0"] as Sprite, color, true);

		// Sprite keys are "unit_large_" plus the car id zero-padded to seven digits plus the layer
		// suffix. For example, car id 12 gives "unit_large_0000012_0" and "unit_large_0000012_1".
		UIImageFactory.setImageUI(this._imageCar1.gameObject,
			mainMgr.LoadSpriteList["unit_large_" + string.Format("{0:D7}", carData.car_id) + "_1"] as Sprite, color, true);		
		
		// Captured after the sprite is applied, so the bobbing animation is centred on the
		// position the image has at that point.
		this._basePos = this._imageCar1.gameObject.transform.localPosition;
		this.setCarOutline ();

		// updateCarCell passes false here, so a redraw leaves the car's current visibility
		// unchanged.
		if (activeFlg) {
			// 車を有効にする
			this.setActiveCar(true);
		}
	}

	public void drawCarParameter(CarData.Data carData, MainManage mainMgr) {

		// 車データ反映
		UITextFactory.setTextUI(this._labelCarName.gameObject, carData.name);
		// The level label is the localized prefix text followed directly by the level number.
		UITextFactory.setTextUI(this._labelCarLv.gameObject, mainMgr.TextData.getTextData("GARAGE_LABEL_CAR_PARAM_LV") + carData.lv.ToString());

		// Slices the dotted-line texture into 360x8 sprites, and only the first slice is used as
		// the name underline.
		List<Sprite> spriteList = Common.sliceTexture2D(mainMgr.LoadTextureList["main_ui_window_ui_tensen00"] as Texture2D, 360, 8, new Vector2(0.5f, 0.5f));
		UIImageFactory.setImageUI(this._imageCarNameUnderLine.gameObject, spriteList[0], true);

		UITextFactory.setTextUI(this._labelCarDefence.gameObject, mainMgr.TextData.getTextData("GARAGE_LABEL_CAR_PARAM_DEFENCE"));
		UITextFactory.setTextUI(this._labelCarSpeed.gameObject, mainMgr.TextData.getTextData("GARAGE_LABEL_CAR_PARAM_SPEED"));
		UITextFactory.setTextUI(this._labelCarMaxLoad.gameObject, mainMgr.TextData.getTextData("GARAGE_LABEL_CAR_PARAM_MAXLOAD"));
		UITextFactory.setTextUI(this._labelCarDefenceValue.gameObject, carData.hp_max.ToString());
		UITextFactory.setTextUI(this._labelCarSpeedValue.gameObject, carData.speed_base.ToString());
		UITextFactory.setTextUI(this._labelCarMaxLoadValue.gameObject, carData.capacity.ToString());

		// 各パラメータ毎の最大値は防御力が5810、スピードが2310、最大積載量が65
		float defenceRatio = (carData.hp_max >= GameLib.Def.MAX_CAR_PARAM_HP_GAUGE) ? 1.0f : ((float)carData.hp_max / GameLib.Def.MAX_CAR_PARAM_HP_GAUGE);
		// Each ratio is capped at 1 once the value reaches its gauge maximum, and otherwise is
		// value divided by maximum. The float cast keeps the division from truncating to 0. For
		// example, a speed_base of half the speed maximum gives an X scale of 0.5.
		float speedRatio =  (carData.speed_base >= GameLib.Def.MAX_CAR_PARAM_SPEED_GAUGE) ? 1.0f : ((float)(carData.speed_base) / GameLib.Def.MAX_CAR_PARAM_SPEED_GAUGE);
		float maxLoadRatio = (carData.capacity >= GameLib.Def.MAX_CAR_PARAM_CAPACITY_GAUGE) ? 1.0f : ((float)(carData.capacity) / GameLib.Def.MAX_CAR_PARAM_CAPACITY_GAUGE);
		this._imageCarDefenceGauge.gameObject.transform.localScale = new Vector3(defenceRatio, 1.0f, 1.0f);
		this._imageCarSpeedGauge.gameObject.transform.localScale = new Vector3(speedRatio, 1.0f, 1.0f);
		this._imageCarMaxLoadGauge.gameObject.transform.localScale = new Vector3(maxLoadRatio, 1.0f, 1.0f);	
	}

	/// <summary>
	/// Creates the panel's children under fixed names. updateWeaponParameter finds them later by
	/// those same names, so renaming one here breaks later updates.
	/// </summary>
	public void drawWeaponParameter(int weaponIndex, WeaponParam weaponParam, MainManage mainMgr, GameObject parentObj) {

		// 武器名
		GameObjectFactory.createGameObjectUIText(weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? "LabelMainWeaponName" : "LabelSubWeaponName", "UI", (int)Layer.UI, weaponParam.name,
			new Vector2(180, 30), 16, TextAnchor.MiddleCenter, Color.black, new Vector3(0f, 20f, 0f),
			new Vector2(0.5f, 0.5f), Vector3.one, parentObj.transform);

		// Uses the same dotted texture as drawCarParameter, but in 180-wide slices to match the
		// weapon window width.
		List<Sprite> spriteList = Common.sliceTexture2D(mainMgr.LoadTextureList["main_ui_window_ui_tensen00"] as Texture2D, 180, 8, new Vector2(0.5f, 0.5f));

		// 下線		
		GameObjectFactory.createGameObjectUIImage("ImageWeaponNameUnderLine", "UI", (int)Layer.UI, spriteList[0],
			new Vector3(0f, 4.5f, 0f), Vector3.one, true, parentObj.transform);

		// 色
		Color color = new Color(0xcf / 255.0f, 0x3c / 255.0f, 0x3c / 255.0f);

		// Attack
		float attack = mainMgr.GarageData.calcAttack(weaponParam);
		// The attack bar width is 5 + 75 × attack / maximum, capped at 80. For example, attack 0
		// gives 5, half the maximum gives 42.5, and anything at or above the maximum gives 80.
		float attackValue = (attack / GameLib.Def.MAX_WEAPON_PARAM_ATTACK_GAUGE) * 75.0f + 5.0f;
		if (attackValue > 80.0f) attackValue = 80.0f;
		GameObjectFactory.createGameObjectUIText(weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? "LabelMainWeaponAttack" : "LabelSubWeaponAttack", "UI", (int)Layer.UI, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_ATTACK"),
			new Vector2(70, 30), 16, TextAnchor.MiddleRight, Color.black, new Vector3(-15f, -13f, 0f),
			new Vector2(1f, 0.5f), Vector3.one, parentObj.transform);
		// Unlike the car gauges, this bar is sized through its width. With its pivot at x 0 it
		// grows to the right from the panel centre.
		GameObjectFactory.createGameObjectUIImage(weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? "ImageMainWeaponAttackGauge" : "ImageSubWeaponAttackGauge", "UI", (int)Layer.UI, null,
			new Vector2(attackValue, 15f), color, new Vector3(-0f, -13f, 0f),
			new Vector2(0f, 0.5f), Vector3.one, true, parentObj.transform);

		// The main panel shows distance and fire interval, and the sub panel shows reload time and
		// lock-on count.
		if (weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX) {
			string rangeStr = string.Empty;
			float rangeValue = 0.0f;
			// Only flame weapons get a distance caption and ratio. Other main weapons still get
			// both objects, with an empty caption and a gauge scaled to 0 so it is hidden, so
			// updateWeaponParameter can always find them.
			if (weaponParam.type == GameLib.Def.WEAPON_TYPE_FLAME) {
				rangeStr = mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_DISTANCE");
				float range = mainMgr.GarageData.calcRange(weaponParam);
				rangeValue =  (range >= GameLib.Def.MAX_WEAPON_PARAM_DISTANCE_GAUGE) ? 1.0f : (range / GameLib.Def.MAX_WEAPON_PARAM_DISTANCE_GAUGE);
			}
			GameObjectFactory.createGameObjectUIText("LabelMainWeaponDistance", "UI", (int)Layer.UI, rangeStr,
				new Vector2(70, 30), 16, TextAnchor.MiddleRight, Color.black, new Vector3(-15f, -33f, 0f),
				new Vector2(1f, 0.5f), Vector3.one, parentObj.transform);
			// This gauge has a fixed width of 80 and is filled through its X scale, which is why
			// rangeValue is a 0 to 1 ratio.
			GameObjectFactory.createGameObjectUIImage("ImageMainWeaponDistanceGauge", "UI", (int)Layer.UI, null,
				new Vector2(80, 15f), color, new Vector3(-0f, -33f, 0f),
				new Vector2(0f, 0.5f), new Vector3(rangeValue, 1f, 1f), true, parentObj.transform);

			float interval = mainMgr.GarageData.calcInterval(weaponParam);
			// The frame count is divided by FRAME_RATE. The "0.###" format keeps at most three
			// decimals and drops trailing zeros, so 0.75 prints as "0.75" and 2 prints as "2",
			// followed by the localized time unit in brackets.
			string intervalStr = string.Format("{0:0.###}({1})", interval/GameLib.Def.FRAME_RATE, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_TIME"));
			GameObjectFactory.createGameObjectUIText("LabelMainWeaponInterval", "UI", (int)Layer.UI, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_INTERVAL"),
				new Vector2(70, 30), 16, TextAnchor.MiddleRight, Color.black, new Vector3(-15f, -53f, 0f),
				new Vector2(1f, 0.5f), Vector3.one, parentObj.transform);
			GameObjectFactory.createGameObjectUIText("LabelMainWeaponIntervalValue", "UI", (int)Layer.UI, intervalStr,
				new Vector2(80, 30), 16, TextAnchor.MiddleLeft, color, new Vector3(0f, -53f, 0f),
				new Vector2(0f, 0.5f), Vector3.one, parentObj.transform);
		} else {
			// Reload is converted from frames to time and formatted the same way as the main
			// weapon's interval.
			float reload = mainMgr.GarageData.calcReload(weaponParam);
			string reloadStr = string.Format("{0:0.###}({1})", reload / GameLib.Def.FRAME_RATE, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_TIME"));
			GameObjectFactory.createGameObjectUIText("LabelSubWeaponReload", "UI", (int)Layer.UI, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_RELOAD"),
				new Vector2(70, 30), 16, TextAnchor.MiddleRight, Color.black, new Vector3(-15f, -56f, 0f),
				new Vector2(1f, 0.5f), Vector3.one, parentObj.transform);
			GameObjectFactory.createGameObjectUIText("LabelSubWeaponReloadValue", "UI", (int)Layer.UI, reloadStr,
				new Vector2(80, 30), 16, TextAnchor.MiddleLeft, color, new Vector3(0f, -56f, 0f),
				new Vector2(0f, 0.5f), Vector3.one, parentObj.transform);

			string targetStr = string.Empty;
			string targetValueStr = string.Empty;
			// Only missile and ray weapons get a lock-on caption and value. Other sub weapons keep
			// both labels empty.
			if (weaponParam.type == GameLib.Def.WEAPON_TYPE_MISSILE || weaponParam.type == GameLib.Def.WEAPON_TYPE_RAY) {
				targetStr = mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_LOCKON_NUM");
				float target = mainMgr.GarageData.calcTarget(weaponParam);
				// The float target count uses the default format, so a whole number such as 3
				// prints as "3".
				targetValueStr = string.Format("{0}({1})", target, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_UNIT"));
			}
			GameObjectFactory.createGameObjectUIText("LabelSubWeaponLockonNum", "UI", (int)Layer.UI, targetStr,
				new Vector2(70, 30), 16, TextAnchor.MiddleRight, Color.black, new Vector3(-15f, -33f, 0f),
				new Vector2(1f, 0.5f), Vector3.one, parentObj.transform);
			GameObjectFactory.createGameObjectUIText("LabelSubWeaponLockonNumValue", "UI", (int)Layer.UI, targetValueStr,
				new Vector2(80, 30), 16, TextAnchor.MiddleLeft, color, new Vector3(0f, -33f, 0f),
				new Vector2(0f, 0.5f), Vector3.one, parentObj.transform);
		}
	}

	/// <summary>
	/// Reads the state once and passes it to both button routines, so the two buttons always use
	/// the same state.
	/// </summary>
	public void drawButton(int carId, int carLv, MainManage mainMgr) {

		GarageData.STATE state = mainMgr.GarageData.getState(carId);
		drawCarButton(carId, carLv, mainMgr, state);
		drawRideButton(carId, carLv, mainMgr, state);
	}	

	/// <summary>
	/// The label defaults to the buy text at y -15. The upgrade state switches the text, and level
	/// max switches the text and centres it, since the gold row is hidden in that case.
	/// </summary>
	public void drawCarButton(int carId, int carLv, MainManage mainMgr, GarageData.STATE state) {

		string labelStr = mainMgr.TextData.getTextData("GARAGE_BUTTON_BUY");
		Vector3 labelPos = new Vector3(0f, -15, 0f);

		bool isBuy = false;
		bool isUpgrade = false;
		int cost = 0;
		switch (state) {
			case GarageData.STATE.UNPURCHASED: 
			case GarageData.STATE.GAME_LEVEL_LOCK:
			// Locked and unpurchased cars both run the affordability check.
			isBuy = mainMgr.GarageData.isBuy (carId);
			DebugLogger.Log ("Buy CarId = " + carId + (isBuy ? " OK!!!" : " NG!!!" ));
			break;
			case GarageData.STATE.PURCHASED:
			labelStr = mainMgr.TextData.getTextData("GARAGE_BUTTON_UPGRADE");
			// The upgrade check is made against the next level, carLv + 1.
			isUpgrade = mainMgr.GarageData.isUpgrade (carId, carLv + 1);
			DebugLogger.Log ("Upgrade CarId = " + carId + (isUpgrade ? " OK!!!" : " NG!!!"));
			break;
			case GarageData.STATE.LEVEL_MAX:
			labelStr = mainMgr.TextData.getTextData("GARAGE_BUTTON_LEVELMAX");
			labelPos = Vector3.zero;
			break;
			default:
			break;
		}

		// When nothing has changed, the method returns early, and the label, cost and click
		// listener from the previous call stay in place.
		if (
			(state == this.beforeState) && 
			(isBuy == this.beforeIsBuy) && 
			(isUpgrade == this.beforeIsUpgrade) &&
			(carLv == this.beforeLv)) {

			// 状態に変化がなければ、次の処理に行かない
			return;
		}

		// The cache is updated before redrawing, so the next call compares against these values.
		this.beforeState = state;
		this.beforeIsBuy = isBuy;
		this.beforeIsUpgrade = isUpgrade;
		this.beforeLv = carLv;

		// The gold group holds the coin icon and the cost text.
		GameObject goldObj = Common.getChildGameObject(this._carButton.gameObject, "GoldGroup");

		// The button and coin sprites are assigned only while the button has no sprite, which
		// means once per cell.
		if (this._carButton.GetComponent<Image>().sprite == null) {

			UIImageFactory.setImageUI(this._carButton.gameObject, mainMgr.LoadSpriteList["main_ui_button_common_button000"] as Sprite, true);

			UIImageFactory.setImageUI(goldObj, "GoldIcon", mainMgr.LoadSpriteList["main_ui_icon_coin"] as Sprite);
		}

		// 購入ボタン反映
		Text carButtonText = Common.getChildComponent<Text>(this._carButton.gameObject, "ButtonCarText");
		UITextFactory.setTextUI(carButtonText.gameObject, labelStr, labelPos);

		// 最大レベルの場合は所持金を非表示
		if (state == GarageData.STATE.LEVEL_MAX) {
			goldObj.SetActive (false);
		} else {
			goldObj.SetActive(true);
			Text goldText = Common.getChildComponent<Text>(goldObj, "GoldText");
			// Starts from the car's base cost. For a purchased car it is replaced by the "gold"
			// column of the next level's row, but only when exactly one row comes back. Otherwise
			// the base cost is shown.
			cost = (int)this._carInfo.carData.cost;
			if (state == GarageData.STATE.PURCHASED) {

				DataTable carData = Singleton<lm_car_data>.GetInstance().getCarData((uint)carId, (ushort)(carLv + 1));
				if (carData.Rows.Count == 1) {
					cost = System.Convert.ToInt32(carData.Rows[0]["gold"]);
				}
			}
			// The cost is shown as a comma-grouped string.
			goldText.text = Common.getValueCommaStr(cost);
		}

		// 購入ボタン制御
		UnityAction carButtonAction = null;
		// Locked and max-level cars get a button that cannot be pressed.
		if (state == GarageData.STATE.LEVEL_MAX || state == GarageData.STATE.GAME_LEVEL_LOCK) {

			// 最大レベルの場合もしくはロック状態の場合は、購入ボタンを押せないようにする
			this._carButton.interactable = false;
		} else {

			// 所持金不足の場合
			if ((state == GarageData.STATE.UNPURCHASED && isBuy == false) ||
				(state == GarageData.STATE.PURCHASED   && isUpgrade == false)) {

				// The gold-shortage action disables the button and opens an alert. Cancel
				// re-enables the button, and OK runs exeUpgradeCars with a callback that moves to
				// the shop scene.
				carButtonAction = () => {
					this._carButton.interactable = false;
					Singleton<SceneAlertManager>.GetInstance().show(string.Empty, mainMgr.TextData.getTextData("SCENE_LABEL_GOLD_SHORTAGE_MESSAGE"),
						mainMgr.TextData.getTextData("SCENE_BUTTON_GOLD_SHORTAGE_CANCEL"),
						mainMgr.TextData.getTextData("SCENE_BUTTON_GOLD_SHORTAGE_OK"),
						() => {
							this._carButton.interactable = true;
						},
						() => {
							_mainMgr.exeUpgradeCars(null, () => {
								mainMgr.transitionShopScene();
							});
						},
						null, false, mainMgr.mainCamera, "UI", 0);
				};
			} else if (state == GarageData.STATE.UNPURCHASED) {

				// The buy action asks for confirmation first. Cancel re-enables the button, and OK
				// sends the car id, level and the cost captured at draw time to the scroll
				// controller.
				carButtonAction = () => {

					DebugLogger.Log ("BuyButton Clicked!!!");
					this._carButton.interactable = false;

					Singleton<SceneAlertManager>.GetInstance().show(string.Empty, mainMgr.TextData.getTextData("GARAGE_LABEL_BUY_CONFIRM_MESSAGE"),
						mainMgr.TextData.getTextData("GARAGE_BUTTON_BUY_CONFIRM_CANCEL"),
						mainMgr.TextData.getTextData("GARAGE_BUTTON_BUY_CONFIRM_OK"),
						() => {
							this._carButton.interactable = true;
						},
						() => {	
							DebugLogger.Log ("CarButton Clicked!!! -> Buy carId:" + carId + " | carLv:" + carLv);
							this._carPagingScrollController.exeCarBuy(carId, carLv, cost);
						},
						null, false, this._mainMgr.mainCamera, "UI", 0);	
				}; 
			} else if (state == GarageData.STATE.PURCHASED) {

				// Upgrade has no confirmation step. It disables the button and sends the next
				// level and the captured cost straight to the scroll controller.
				carButtonAction = () => {

					DebugLogger.Log ("UpgradeButton Clicked!!!");
					this._carButton.interactable = false;

					DebugLogger.Log ("CarButton Clicked!!! -> Upgrade carId:" + carId + " | beforeCarLv:" + carLv + " | afterCarLv:" + (carLv+1));
					this._carPagingScrollController.exeCarUpgrade(carId, carLv+1, cost);
				};
			}

			// 購入ボタン活性化
			this._carButton.interactable = true;
			// Old listeners are removed before the new one is added, so repeated redraws do not
			// stack click handlers. The added listener plays the button sound and then runs
			// whichever action was chosen above.
			this._carButton.onClick.RemoveAllListeners ();
			this._carButton.onClick.AddListener (()=>{
				SingletonMonoBehaviour<AudioManage>.GetInstance().playSe (AudioSeType.UI, AudioSeType.BUTTON_NO);

				carButtonAction();
			});	
		}
	}

	/// <summary>
	/// The ride button is hidden for unpurchased and game-level-locked cars. Otherwise the 96x96
	/// sprite and caption are set up once, and the click listener is rebuilt each time with the
	/// current id, level and state.
	/// </summary>
	public void drawRideButton(int carId, int carLv, MainManage mainMgr, GarageData.STATE state) {

		// 未購入もしくはロック状態の場合は、乗車ボタンを非表示にする
		if (state == GarageData.STATE.UNPURCHASED || state == GarageData.STATE.GAME_LEVEL_LOCK) {
			this._objRideButton.SetActive(false);
		} else {

			// 画像／文言更新
			if (this._rideButton.GetComponent<Image>().sprite == null) {

				UIImageFactory.setImageUI(this._rideButton.gameObject, mainMgr.LoadSpriteList["main_ui_button_common_button003"] as Sprite, new Vector2(96f, 96), false);
				Text rideText = Common.getChildComponent<Text>(this._rideButton.gameObject, "ButtonRideText");
				rideText.text = mainMgr.TextData.getTextData("GARAGE_BUTTON_RIDE");
			}

			// リンク先更新
			this._objRideButton.SetActive(true);
			CarPagingScrollViewController scrollController = mainMgr.CarSelectController.CarScrollController;
			this._rideButton.onClick.RemoveAllListeners();
			this._rideButton.onClick.AddListener(()=>{
				SingletonMonoBehaviour<AudioManage>.GetInstance().playSe (AudioSeType.UI, AudioSeType.BUTTON_NO);
				// The click passes the values captured when the button was drawn, not values read
				// at click time.
				scrollController.setSelectCarId(carId, carLv, mainMgr, state);
			});
		}
	}

	/// <summary>
	/// Redraws the cell in place for new car data. It does not update _mainMgr or the scroll
	/// controller, and it leaves the car's visibility as it is.
	/// </summary>
	public void updateCarCell(GarageData.CarInfo carInfo, MainManage mainMgr) {

		this._carInfo = carInfo;

		// 車画像反映
		this.drawCarImage(carInfo.carData, mainMgr, false);

		// 車データ反映
		this.drawCarParameter(carInfo.carData, mainMgr);

		// メイン武器反映
		if (carInfo.weaponList.Count >= 1) {
			// The weapon window is built on first use and afterwards updated in place, so repeated
			// updates do not pile up duplicate windows.
			if (this._weaponMainWindowObj == null) {
				this._weaponMainWindowObj = createWeaponWindow (GameLib.Def.WEAPON_MAIN_INDEX, mainMgr);
				this.drawWeaponParameter (GameLib.Def.WEAPON_MAIN_INDEX, carInfo.weaponList [0], mainMgr, this._weaponMainWindowObj);
			}
			else {
				this.updateWeaponParameter(GameLib.Def.WEAPON_MAIN_INDEX, carInfo.weaponList[0], mainMgr, this._weaponMainWindowObj);
			}
		}

		// サブ武器反映
		if (carInfo.weaponList.Count >= 2) {
			if (this._weaponSubWindowObj == null) {
				this._weaponSubWindowObj = createWeaponWindow (GameLib.Def.WEAPON_SUB_INDEX, mainMgr);
				this.drawWeaponParameter (GameLib.Def.WEAPON_SUB_INDEX, carInfo.weaponList [1], mainMgr, this._weaponSubWindowObj);
			}
			else {
				this.updateWeaponParameter (GameLib.Def.WEAPON_SUB_INDEX, carInfo.weaponList [1], mainMgr, this._weaponSubWindowObj);
			}
		}
		this.drawButton((int)carInfo.carData.car_id, carInfo.carData.lv, mainMgr);
	}

	/// <summary>
	/// 武器情報の更新
	/// </summary>
	/// <param name="weaponIndex">武器のIndex(メイン:0, サブ:1)</param>
	/// <param name="weaponParam">武器情報</param>
	/// <param name="mainMgr">メインマネージャー</param>
	/// <param name="parentObj">反映先の親</param>
	public void updateWeaponParameter(int weaponIndex, WeaponParam weaponParam, MainManage mainMgr, GameObject parentObj) {

		// 武器名
		GameObject weaponName =  Common.getFindGameObject(parentObj, weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? "LabelMainWeaponName" : "LabelSubWeaponName");
		// Finds each child by the name drawWeaponParameter gave it. A missing child would fail on
		// the name, gauge or label set below.
		UITextFactory.setTextUI(weaponName, weaponParam.name);

		// Attack
		float attack = mainMgr.GarageData.calcAttack(weaponParam);
		// Uses the same width formula and cap of 80 as drawWeaponParameter, so a drawn bar and an
		// updated bar have the same size.
		float attackValue = (attack / GameLib.Def.MAX_WEAPON_PARAM_ATTACK_GAUGE) * 75.0f + 5.0f;
		if (attackValue > 80.0f) attackValue = 80.0f;
		GameObject attackGauge = Common.getFindGameObject(parentObj, weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX ? "ImageMainWeaponAttackGauge" : "ImageSubWeaponAttackGauge");
		RectTransform attackRect = attackGauge.GetComponent<RectTransform>();
		attackRect.sizeDelta = new Vector2(attackValue, 15f);

		if (weaponIndex == GameLib.Def.WEAPON_MAIN_INDEX) {
			float rangeValue = 0.0f;
			if (weaponParam.type == GameLib.Def.WEAPON_TYPE_FLAME) {
				float range = mainMgr.GarageData.calcRange(weaponParam);
				rangeValue =  (range >= GameLib.Def.MAX_WEAPON_PARAM_DISTANCE_GAUGE) ? 1.0f : (range / GameLib.Def.MAX_WEAPON_PARAM_DISTANCE_GAUGE);
			}
			// For non-flame weapons rangeValue stays 0, which collapses the distance gauge.
			GameObject rangeGauge = Common.getFindGameObject(parentObj, "ImageMainWeaponDistanceGauge");
			rangeGauge.transform.localScale = new Vector3 (rangeValue, 1f, 1f);

			float interval = mainMgr.GarageData.calcInterval(weaponParam);
			string intervalStrLocal = string.Format("{0:0.###}({1})", interval/GameLib.Def.FRAME_RATE, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_TIME"));
			GameObject intervalObj =  Common.getFindGameObject(parentObj, "LabelMainWeaponIntervalValue");
			// Only the interval value text is rewritten. The caption created by
			// drawWeaponParameter stays as it was.
			UITextFactory.setTextUI (intervalObj, intervalStrLocal);

		} else {
			float reload = mainMgr.GarageData.calcReload(weaponParam);
			string reloadStr = string.Format("{0:0.###}({1})", reload/GameLib.Def.FRAME_RATE, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_TIME"));
			GameObject reloadObj = Common.getFindGameObject(parentObj, "LabelSubWeaponReloadValue");
			UITextFactory.setTextUI (reloadObj, reloadStr);

			string targetValueStr = string.Empty;
			if (weaponParam.type == GameLib.Def.WEAPON_TYPE_MISSILE || weaponParam.type == GameLib.Def.WEAPON_TYPE_RAY) {
				float target = mainMgr.GarageData.calcTarget(weaponParam);
				targetValueStr = string.Format("{0}({1})", target, mainMgr.TextData.getTextData("GARAGE_LABEL_WEAPON_PARAM_UNIT"));
			}
			GameObject lockonNumObj = Common.getFindGameObject(parentObj, "LabelSubWeaponLockonNumValue");
			// For weapons that are neither missile nor ray, the value label is set to empty.
			UITextFactory.setTextUI (lockonNumObj, targetValueStr);
		}
	}

	/// <summary>
	/// The coroutine ends immediately when the cell is inactive or not yet created. Otherwise it
	/// loops until OnDisable stops it, and car types other than the three handled here get no
	/// motion.
	/// </summary>
	public IEnumerator updateCarMotion() {
		
		if (this.gameObject.activeSelf == false || this._createFlg == false) {
			yield break;
		}
		
		if (this._carInfo.carData.car_type == GameLib.Def.CAR_TYPE_CAR) {
			while (true) {
				Vector3 localPos = this._imageCar1.gameObject.transform.localPosition;
				// Cars toggle the layer's y between 0 and 2 every 0.1 s. The first step from a
				// base y above 0 snaps it to 0.
				this._imageCar1.gameObject.transform.localPosition = localPos.y > 0.0f ? new Vector3 (this._basePos.x, 0.0f, this._basePos.z) : new Vector3 (this._basePos.x, 2.0f, this._basePos.z);
				yield return new WaitForSeconds (0.1f);
			}
		}
		else if (this._carInfo.carData.car_type == GameLib.Def.CAR_TYPE_HUMAN || this._carInfo.carData.car_type == GameLib.Def.CAR_TYPE_ELEPHANT) {
			while (true) {
				// Human and elephant types step y through 1, 2, 3, 2, 1, 1 with waits of 0.2, 0.2,
				// 0.4, 0.2, 0.2 and 0.4 s, giving one 1.6 s cycle.
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 1.0f, this._basePos.z);
				yield return new WaitForSeconds (0.2f);
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 2.0f, this._basePos.z);
				yield return new WaitForSeconds (0.2f);
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 3.0f, this._basePos.z);
				yield return new WaitForSeconds (0.4f);
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 2.0f, this._basePos.z);
				yield return new WaitForSeconds (0.2f);
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 1.0f, this._basePos.z);
				yield return new WaitForSeconds (0.2f);
				this._imageCar1.gameObject.transform.localPosition = new Vector3 (this._basePos.x, 1.0f, this._basePos.z);
				yield return new WaitForSeconds (0.4f);
			}
		}
	}
}
