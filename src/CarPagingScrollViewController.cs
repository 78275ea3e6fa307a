/*
 * Builds and drives the paged car selection view, with one cell per CarDataList entry created in
 * ascending id order and bobbing arrows that step one page at a time. Purchases are sent to the
 * server at once by a coroutine that polls each frame until the HTTP call completes. Upgrades
 * instead change local garage, car and gold data immediately and are queued in _carUpgradeList.
 * actionUpgradeButton later sends the whole queue as one request and then empties it.
 * createCarSelectView must run first, because it creates the dictionaries the other methods read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// _carCellList maps a car id to its cell object, and _carUpgradeList keeps the latest locally
/// applied level for each car waiting to be sent; both are created only in createCarSelectView.
/// </summary>
public class CarPagingScrollViewController : UI.PagingScrollViewController
{
	// Manageクラス
	[SerializeField]
	private MainManage _mainMgr;
	// Navigationコントローラー
	[SerializeField]
	private MainNavigationViewController _navigationController;
	// カーセレクトコントローラー
	[SerializeField]
	private CarSelectController _parentController;
	// ゲームレベルスクロールコントローラー
	[SerializeField]
	private GameLvPagingScrollViewController _gameLvSelectController;
	// スクロールビューContentオブジェクト
	[SerializeField]
	private GameObject _scrollContentParentObj;
	
	// カーセルリスト
	private Dictionary<int, GameObject> _carCellList;
	// レベルアップを決定したカーリスト<車ID, 車レベル>
	private Dictionary<int, int> _carUpgradeList;
	// スクロールビュー作成フラグ
	private bool _createFlg;

	// 車選択によるデータ更新
	public void setSelectCarId(int carId, int carLv, MainManage mainMgr, GarageData.STATE state){
		// 各種UI更新 ※update車設定リストは内部で
		_mainMgr.UserData.setSelectCarId(carId);
		// The new selected id is stored before sprites, ride buttons and game level cells are
		// redrawn, since all of them read it; the navigation stack is popped after that.
		_mainMgr.setSelectUnitSpriteList();
		updateAllRideState();
		_gameLvSelectController.drawAllGameLvCell();
		_navigationController.Pop();
		
		_mainMgr.exeFadeInBG();
		_mainMgr.exeUpgradeCars(null, null);
	}

	// 全車セル更新
	public void updateAllCarCell(){
		Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _mainMgr.GarageData.CarDataList;
		Dictionary<int, Dictionary<int, GarageData.TableInfo>> garageDataList = _mainMgr.GarageData.GarageDataList;

		foreach(int carId in _carCellList.Keys){
			// A car with no garage entry is drawn at level 1; carDataList must hold every cell id
			// with that level, or the indexer throws KeyNotFoundException.
			int carLv = 1;
			if(garageDataList.ContainsKey(carId)){
				carLv = _mainMgr.GarageData.getMaxLvUser(carId);
			}

			CarCell carCell = _carCellList[carId].GetComponent<CarCell>();
			carCell.updateCarCell(carDataList[carId][carLv], _mainMgr);
		}
	}
	
	// 全車ボタン更新
	public void updateAllCarButton(){
		Dictionary<int, Dictionary<int, GarageData.TableInfo>> garageDataList = _mainMgr.GarageData.GarageDataList;
		foreach(int carId in _carCellList.Keys){
			int carLv = 1;
			if(garageDataList.ContainsKey(carId)){
				carLv = _mainMgr.GarageData.getMaxLvUser(carId);
			}

			CarCell carCell = _carCellList[carId].GetComponent<CarCell>();
			GarageData.STATE state = _mainMgr.GarageData.getState(carId);
			carCell.drawCarButton(carId, carLv, _mainMgr, state);
		}
	}
	
	// 全車乗車ボタン更新
	public void updateAllRideState(){
		List<UserData.HaveCar.CarData> carDataList = _mainMgr.UserData.HaveCarData.car_data;

		// 現在所持している車の保持車両状態更新
		foreach(int carId in _carCellList.Keys){
			// 所持してる車データを探索
			foreach(UserData.HaveCar.CarData haveCarData in carDataList){
				// 所持車リストと現在リストが一致してるなら状態を更新
				if(haveCarData.id == carId){
					// Only cells of cars listed in car_data are redrawn; an id listed twice is
					// redrawn twice.
					CarCell carCell = _carCellList[haveCarData.id].GetComponent<CarCell>();
					GarageData.STATE state = _mainMgr.GarageData.getState(haveCarData.id);
					carCell.drawRideButton(haveCarData.id, haveCarData.lv, _mainMgr, state);
					carCell.setCarOutline();
				}
			}
		}
	}
	
	// 車選択画面作成
	public void createCarSelectView(){
		// Later calls return here, so cells, arrow listeners and tweens are added only once.
		if(_createFlg){
			return;
		}

		// ガレージ情報リスト
		Dictionary<int, Dictionary<int, GarageData.TableInfo>> garageDataList = _mainMgr.GarageData.GarageDataList;
		// 車情報リスト
		Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _mainMgr.GarageData.CarDataList;

		// 情報レイアウト作成
		PageNum = carDataList.Count;
		// Treats car ids as starting at 1 with no gaps, so id minus one is the page index:
		// selected car 3 opens on page 2.
		StartPageIndex = _mainMgr.UserData.getSelectCarID() - 1;
		
		// カーセルリスト初期化
		_carCellList = new Dictionary<int, GameObject>();
		// アップグレードカーリスト初期化
		_carUpgradeList = new Dictionary<int, int>();
		// ソートしたディクショナリを作る
		SortedDictionary<int, Dictionary<int, GarageData.CarInfo>> resultCarDataList = new SortedDictionary<int, Dictionary<int, GarageData.CarInfo>>(carDataList);
		// The sorted copy makes cells in ascending id order, and the animation end action relies
		// on that to match the i-th cell with page i.
		foreach (KeyValuePair<int, Dictionary<int, GarageData.CarInfo>> carDic in resultCarDataList){
			int carId = carDic.Key;
			int carLv = 1;
			if(garageDataList.ContainsKey(carId)){
				carLv = _mainMgr.GarageData.getMaxLvUser(carId);
			}
			GameObject[] carCellObjList = GameObjectFactory.createFromPrefab("CarCell", "ObjCarCell", 1, "UI", (int)Layer.UI, _scrollContentParentObj.transform);
			_carCellList.Add(carId, carCellObjList[0]);
			CarCell carCell = _carCellList[carId].GetComponent<CarCell>();
			carCell.drawCarCell(carDataList[carId][carLv], _mainMgr);
		}
		
		// 左矢印
		UIImageFactory.setImageUI(_parentController.arrowLeftObj, _mainMgr.LoadSpriteList["main_ui_button_yaji_hr"] as Sprite, true);
		Button arrowLeftBtn = _parentController.arrowLeftObj.AddComponent<Button>();
		arrowLeftBtn.onClick.AddListener(delegate{
			DebugLogger.Log("arrowRightButton Clicked!!!");

			// ページはインデックスを[0, PageNum - 1]の値を取るので
			if(PageControl.CurrentPageIndex > 0){
				MovePage(PageControl.CurrentPageIndex - 1, 0.3f);
			}
		});

		// 矢印動かす
		iTween.MoveBy(_parentController.arrowLeftObj, iTween.Hash("x", -0.05f, "time", 0.50f, "loopType", iTween.LoopType.pingPong));

		// 右矢印
		UIImageFactory.setImageUI(_parentController.arrowRightObj, _mainMgr.LoadSpriteList["main_ui_button_yaji_hr"] as Sprite, true);
		Button arrowRightBtn = _parentController.arrowRightObj.AddComponent<Button>();
		arrowRightBtn.onClick.AddListener(delegate{
			DebugLogger.Log("arrowRightButton Clicked!!!");
			
			// ページはインデックスを[0, PageNum - 1]の値を取るので
			if(PageControl.CurrentPageIndex < (PageNum - 1)){
				MovePage(PageControl.CurrentPageIndex + 1, 0.3f);
			}
		});
		
		// 矢印動かす
		iTween.MoveBy(_parentController.arrowRightObj, iTween.Hash("x", 0.05f, "time", 0.50f, "loopType", iTween.LoopType.pingPong));

		// 矢印表示設定
		setActiveArrowObj();
		
		// スクロールビューアニメーション開始時アクション
		SetAnimationBeginAction(()=>{
			// スクロールビュー表示中は、全車表示状態にする
			foreach(GameObject obj in _carCellList.Values){
				CarCell carCell = obj.GetComponent<CarCell>();
				carCell.setActiveCar(true);
			}
		});
		
		// スクロールビューアニメーション終了時アクション
		SetAnimationEndAction(()=>{
			// スクロールビュー非表示で、画面外になった車をアクティブfalseにする
			int i = 0;
			foreach(GameObject obj in _carCellList.Values){
				// The i-th cell in _carCellList's enumeration is taken as page i, and only the
				// current page keeps its car active: on page 1 of 3, cells 0 and 2 are hidden.
				if(PageControl.CurrentPageIndex != i){
					CarCell carCell = obj.GetComponent<CarCell>();
					carCell.setActiveCar(false);
				}
				i++;
			}

			// 矢印表示設定
			setActiveArrowObj();
		});

		_createFlg = true;
	}
	
	// 誰かを購入/解禁されているかどうか
	public bool isBuyOrUpgreadCar(){
		Dictionary<int, Dictionary<int, GarageData.TableInfo>> garageDataList = _mainMgr.GarageData.GarageDataList;
		Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _mainMgr.GarageData.CarDataList;
		// ソートしたディクショナリを作る
		SortedDictionary<int, Dictionary<int, GarageData.CarInfo>> resultCarDataList = new SortedDictionary<int, Dictionary<int, GarageData.CarInfo>>(carDataList);

		bool isBuy = false;
		bool isUpgrade = false;
		foreach(KeyValuePair<int, Dictionary<int, GarageData.CarInfo>> carDic in resultCarDataList){
			int carId = carDic.Key;
			int carLv = 1;
			if(garageDataList.ContainsKey(carId)){
				carLv = _mainMgr.GarageData.getMaxLvUser(carId);
			}
			GarageData.STATE state = _mainMgr.GarageData.getState(carId);

			// The flags are reset for each car, so after the loop they describe only the last car
			// checked; the break below keeps them set when a car qualifies.
			isBuy = false;
			isUpgrade = false;
			switch(state){
			case GarageData.STATE.UNPURCHASED: // 未購入(ロック)
				isBuy = _mainMgr.GarageData.isBuy(carId);
				DebugLogger.Log("Buy CarId = " + carId + (isBuy ? " OK!!!" : " NG!!!"));
				break;
			case GarageData.STATE.PURCHASED: // 購入済み
				// Checks the next level, so a purchased car at level 2 is tested with
				// isUpgrade(carId, 3).
				isUpgrade = _mainMgr.GarageData.isUpgrade(carId, carLv + 1);
				DebugLogger.Log("Upgrade CarId = " + carId + (isUpgrade ? " OK!!!" : " NG!!!"));
				break;
			case GarageData.STATE.LEVEL_MAX: // レベルMAX
			case GarageData.STATE.GAME_LEVEL_LOCK: // ゲームレベル未クリア(ゲームレベルLOCK)
			// LEVEL_MAX and GAME_LEVEL_LOCK never set a flag, so these cars can't make the method
			// return true.
			default:
				break;
			}

			// どれかフラグが立っていたら
			if(isBuy || isUpgrade){
				// Stops at the first car in ascending id order that can be bought or upgraded.
				break;
			}
		}

		// どれかフラグが立っていたら
		if(isBuy || isUpgrade){
			return true;
		}

		return false;
	}

	// 矢印オブジェクト表示設定
	public void setActiveArrowObj(){
		_parentController.arrowLeftObj.SetActive(true);
		_parentController.arrowRightObj.SetActive(true);
		
		// ローカル座標設定
		Vector3 arrowLeftLoc = _parentController.arrowLeftObj.transform.localPosition;
		Vector3 arrowRightLoc = _parentController.arrowRightObj.transform.localPosition;
		float arrowLeftY = 0f;
		float arrowRightY = 0f;
		// 最初のページ
		if(PageControl.CurrentPageIndex == 0){
			// On the first page only the left arrow is moved 800 units below its current local y;
			// every other case sets y back to 0. With one page, only this branch matches, so the
			// right arrow stays at y 0.
			arrowLeftY = arrowLeftLoc.y - 800f;
		}
		// 最後のページ
		else if(PageControl.CurrentPageIndex == (PageNum - 1)){
			arrowRightY = arrowRightLoc.y - 800f;
		}
		
		_parentController.arrowLeftObj.transform.localPosition = new Vector3(arrowLeftLoc.x, arrowLeftY, arrowLeftLoc.z);
		_parentController.arrowRightObj.transform.localPosition = new Vector3(arrowRightLoc.x, arrowRightY, arrowRightLoc.z);
	}
	
	// カー購入ボタンが押された時
	public void exeCarBuy(int carId, int carLv, int cost){
		StartCoroutine(actionBuyButton(carId, carLv, cost));
	}
	
	// カー購入ボタンが押された時のアクション
	public IEnumerator actionBuyButton(int carId, int carLv, int cost){
		// An id with no cell is ignored: no request is sent and the coroutine ends at once.
		if(_carCellList.ContainsKey(carId)){
			CarCell carCell = _carCellList[carId].GetComponent<CarCell>();

			GarageBuyApi garageBuyApi = new GarageBuyApi();
			garageBuyApi.Startup();
			garageBuyApi.Request = new GarageBuyApi.GarageBuyRequest();
			garageBuyApi.Request.carId = carId;
			StartCoroutine(garageBuyApi.RequestStart());
			
			// Checks IsHttpCmp once per frame, with no timeout, so the coroutine waits as long as
			// the request takes.
			while(true){
				// 通信終了なら抜ける
				if(garageBuyApi.IsHttpCmp){
					break;
				}
				yield return null;
			}
			
			// The response's id and level, not the arguments, decide what gets stored and which
			// CarInfo the cell is redrawn with.
			int buyCarId = garageBuyApi.Response.carId;
			int buyCarLv = garageBuyApi.Response.carLv;

			// ガレージデータ更新(リストに入れる必要はない)
			_mainMgr.GarageData.setGarageDataFromGarageBuyResponse(garageBuyApi.Response);
			// 所持データ更新
			_mainMgr.UserData.updateCarData(buyCarId, buyCarLv);

			// 未送信のアップグレードがある時は、レスポンスのゴールドを使わず購入額を差し引く
			if(_carUpgradeList.Count >= 1){
				// Queued upgrades have already taken their cost from local gold in exeCarUpgrade
				// but are sent only later, so using the response total here would drop those
				// deductions.
				_mainMgr.UserData.addGold(-1 * cost);
			}
			else{
				// 所持ゴールド量更新
				_mainMgr.UserData.Gold = garageBuyApi.Response.gold;
			}

			// ゴールド量表示更新
			_mainMgr.updateGoldControlData(_mainMgr.UserData.Gold);
			// ゲームレベルボタンドロー
			_gameLvSelectController.drawAllGameLvButton();

			// 車リスト更新
			Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _mainMgr.GarageData.CarDataList;	
			// 車セル更新
			carCell.updateCarCell(carDataList[buyCarId][buyCarLv], _mainMgr);

			// Tapjoy広告通知
			TapjoyTrackEvent.garageBuyNum(_mainMgr.GarageData.GarageDataList.Count);

			// ボタン操作できるように
			carCell.CarButton.interactable = true;
		}
	}
	
	// カーアップグレードボタンが押された時
	public void exeCarUpgrade(int carId, int carLv, int cost){
		// Nothing changes if the cell is missing or getGoldSum is below cost; gold equal to the
		// cost is enough, so 500 gold pays for a 500 upgrade.
		if(!_carCellList.ContainsKey(carId) || _mainMgr.UserData.getGoldSum() < cost){
			return;
		}

		// パラメータ値差し替え
		int buyCarId = carId;
		int buyCarLv = carLv;

		// 特定の車セル取得
		CarCell carCell = _carCellList[buyCarId].GetComponent<CarCell>();

		// ガレージデータ更新
		_mainMgr.GarageData.SetGarageData(buyCarId, buyCarLv);
		// 車情報更新
		_mainMgr.UserData.updateCarData(buyCarId, buyCarLv);
		// ゴールド支払い
		_mainMgr.UserData.addGold(-1 * cost);
		// ゴールド量表示更新
		_mainMgr.updateGoldControlData(_mainMgr.UserData.Gold);
		// ゲームレベルボタンドロー
		_gameLvSelectController.drawAllGameLvButton();
		// 車リスト更新
		Dictionary<int, Dictionary<int, GarageData.CarInfo>> carDataList = _mainMgr.GarageData.CarDataList;
		// 車セル更新
		carCell.updateCarCell(carDataList[buyCarId][buyCarLv], _mainMgr);

		// 車アップグレードリストに格納
		if(!_carUpgradeList.ContainsKey(buyCarId)){
			// Only the latest level per car is kept: upgrading car 2 to level 3 and then to 4
			// leaves {2: 4}, which is all actionUpgradeButton sends.
			_carUpgradeList.Add(buyCarId, buyCarLv);
		}else{
			_carUpgradeList[buyCarId] = buyCarLv;
		}

		// ラインパーティクル
		_mainMgr.lvupParticle.Stop();
		// Calling Stop and Clear before Play restarts the effect from nothing even if an earlier
		// burst is still running.
		_mainMgr.lvupParticle.Clear();
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(AudioSeType.UI, AudioSeType.LVUP_NO);
		_mainMgr.lvupParticle.Play();
		
		// ブーストレベルがMAXでなければ、ボタン操作できるように
		GarageData.STATE state = _mainMgr.GarageData.getState(carId);
		if(state != GarageData.STATE.LEVEL_MAX){
			carCell.CarButton.interactable = true;
		}
	}
	
	// アップグレードボタンが押された時のアクション
	public IEnumerator actionUpgradeButton(System.Action beginAction = null, System.Action endAction = null){
		if(beginAction != null){
			// beginAction and endAction both run even when nothing is queued.
			beginAction();
		}

		// 1つ以上はアップグレードされていたとき
		if(_carUpgradeList.Count >= 1){
			// The queue is emptied only after the response arrives, so until then actionBuyButton
			// keeps deducting buy costs locally.
			GarageUpgradeApi garageUpgradeApi = new GarageUpgradeApi();
			garageUpgradeApi.Startup();
			garageUpgradeApi.Request = new GarageUpgradeApi.GarageUpgradeRequest();
			
			StringBuilder builder = new StringBuilder();
			int carIndex = 0;
			// Serialises the queue as id,level pairs joined by '|': {2: 4, 5: 2} gives "2,4|5,2",
			// with no trailing separator.
			foreach(KeyValuePair<int, int> carData in _carUpgradeList){
				// カーID、カーレベル
				builder.Append(carData.Key + ",");
				builder.Append(carData.Value);
				// 最後の車でないなら区切り文字を追加
				if(carIndex < (_carUpgradeList.Count - 1)){
					builder.Append("|");
				}
				carIndex++;
			}
			garageUpgradeApi.Request.cars = builder.ToString();
			// Runs on the main manager: leaving the garage (back or ride) has already hidden this view.
			_mainMgr.StartCoroutine(garageUpgradeApi.RequestStart());
			
			while(true){
				// 通信終了なら抜ける
				if(garageUpgradeApi.IsHttpCmp){
					break;
				}
				yield return null;
			}
			
			// ゴールド量表示更新
			_mainMgr.updateGoldControlData(garageUpgradeApi.Response.gold);
			
			// 上げた車がMAXかどうか
			bool isCarLvMax = false;
			// Stops at the first queued car whose queued level reaches getMaxLvMaster for that
			// car.
			foreach(int upgradeCarId in _carUpgradeList.Keys){
				if(_carUpgradeList[upgradeCarId] >= _mainMgr.GarageData.getMaxLvMaster(upgradeCarId)){
					isCarLvMax = true;
					break;
				}
			}
			
			// 車LvMAXなら、LevelMAXの車が何台いるか調べる
			if(isCarLvMax){
				int levelMaxCarNum = 0;
				// Counts every car in GarageDataList that is in LEVEL_MAX state, not only the cars
				// just upgraded.
				foreach(int carId in _mainMgr.GarageData.GarageDataList.Keys){
					GarageData.STATE state = _mainMgr.GarageData.getState(carId);
					// 車LevelMAXの時
					if(state == GarageData.STATE.LEVEL_MAX){
						levelMaxCarNum++;
					}
				}
				
				// 車がLevelMAXであるなら、Tapjoy広告通知
				if(levelMaxCarNum >= 1){
					TapjoyTrackEvent.garageUpgradeMaxNum(levelMaxCarNum);
				}
			}
			
			// アップグレードリスト初期化
			_carUpgradeList = new Dictionary<int, int>();
			// いずれか買ったり、解放、または購入された時
			_mainMgr.isBuyOrUpgreadCar();
		}
		
		if(endAction != null){
			endAction();
		}
	}
}
