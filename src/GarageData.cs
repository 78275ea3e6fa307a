/*
 * Keeps two maps keyed by car ID and then level: _carDataList holds car parameters with their
 * equipped weapons taken from the CarData singleton, and _garageDataList holds the levels the user
 * owns, taken from API responses or saved data. loadCarData walks GarageDataList, so one of the
 * garage setters has to run before it. SetGarageData replaces a car's owned level and swaps the
 * previous level out of both caches. getState, isBuy and isUpgrade combine both maps with the
 * user's gold. The calc helpers derive display figures from a WeaponParam.
 */
using System.Collections.Generic;
using System.Data;

public class GarageData : Singleton<GarageData>
{	
	/// <summary>
	/// ガレージの状態
	/// </summary>
	public enum STATE
	{
		UNPURCHASED,
		PURCHASED,
		LEVEL_MAX,
		GAME_LEVEL_LOCK
	}

	/// <summary>
	/// 機体データ構造体
	/// </summary>
	public struct CarInfo
	{
		public CarData.Data carData;	/// 機体パラメータ
		public List<WeaponParam> weaponList;	/// 武器
	}

	/// <summary>
	/// テーブルデータ構造体
	/// </summary>
	public struct TableInfo
	{
		public int carId;
		public int carLv;
	}

	/// <summary>
	/// 機体パラメータリスト
	/// </summary>
	/// <remarks>first=機体ID, second=機体レベル, third=機体パラメータ</remarks>
	private Dictionary<int, Dictionary<int, CarInfo>> _carDataList;
	public Dictionary<int, Dictionary<int, CarInfo>> CarDataList
	{
		get { return _carDataList; }
	}
	/// <summary>
	/// ガレージテーブルリスト（ユーザー所有機体情報）
	/// </summary>
	/// <remarks>first=機体ID, second=機体レベル, third=テーブルデータ</remarks>
	private Dictionary<int, Dictionary<int, TableInfo>> _garageDataList;
	public Dictionary<int, Dictionary<int, TableInfo>> GarageDataList
	{
		get { return _garageDataList; }
	}
	/// <summary>
	/// boost終了時間
	/// </summary>
	public long boostEndTime;

	/// <summary>
	/// 機体情報読み込み
	/// </summary>
	public void loadCarData(bool resetFlg = false)
	{
		// Passing resetFlg true rebuilds the cache even if it has already been loaded.
		if( !resetFlg && _carDataList != null )
		{
			return;
		}

		// 情報作成
		_carDataList = new Dictionary<int, Dictionary<int, CarInfo>>();
		// These calls prepare CarData first; the loop below then copies whatever getAllCarData
		// returns into _carDataList.
		loadDefaultCarData();
		loadHaveCarData();

		CarData carData = Singleton<CarData>.GetInstance();
		List<CarData.Data> list = carData.getAllCarData();
		for(int i=0; i<list.Count; ++i)
		{
			addCarData(list[i]);
		}
	}

	/// <summary>
	/// 初期の機体情報読み込み
	/// </summary>
	public void loadDefaultCarData()
	{
		CarData carData = Singleton<CarData>.GetInstance();
		carData.setAllCarDataFromLv(1, true);
	}

	/// <summary>
	/// ユーザー所有の機体情報読み込み
	/// </summary>
	public void loadHaveCarData()
	{
		CarData carData = Singleton<CarData>.GetInstance();

		foreach(Dictionary<int, TableInfo> dic in GarageDataList.Values)
		{
			foreach(TableInfo info in dic.Values)
			{
				int carId = info.carId;
				int carLv = info.carLv;
				// When reached from loadCarData the map has just been emptied, so every owned pair
				// is requested.
				if( CarDataList.ContainsKey(carId) && CarDataList[carId].ContainsKey(carLv) ) continue;
				carData.setCarDataFromIdAndLv(carId, carLv, false);
				carData.setMaxLvCarDataFromId(carId, false);
			}
		}
	}

	/// <summary>
	/// カー情報追加
	/// </summary>
	/// <param name="carData">カーデータ</param>
	public void addCarData(CarData.Data carData)
	{
		if( carData == null ) return;
		lm_weapon lmWeapon = Singleton<lm_weapon>.GetInstance();

		CarInfo addData;
		addData = new CarInfo();
		addData.carData = carData;
		addData.weaponList = new List<WeaponParam>();
		int num = 0;
		// Weapons are numbered from 0 in the order of the table rows.
		DataTable dt = lmWeapon.getUserEquipWeaponData(carData);
		for (int j = 0; j < dt.Rows.Count; j++) {
			WeaponParam data = new WeaponParam(num, dt.Rows[j]);
			addData.weaponList.Add(data);
			num ++;
		}

		int carId = (int)carData.car_id;
		if( !_carDataList.ContainsKey(carId) )
		{
			_carDataList.Add(carId, new Dictionary<int, CarInfo>());
		}

		// If the same car ID and level arrive twice, the first entry is kept and later ones are
		// dropped.
		if( !_carDataList[carId].ContainsKey(carData.lv) )
		{
			_carDataList[carId].Add(carData.lv, addData);
		}
	}

	/// <summary>
	/// カー情報削除（対象のIDとLvのみ削除可能）
	/// </summary>
	/// <param name="carId">削除対象のカー情報ID</param>
	/// <param name="carLv">削除対象のカー情報Lv</param>
	public void removeCarData(int carId, int carLv)
	{
		if(CarDataList == null) {
			return;
		}

		// Level-1 entries are never removed, so getState and isBuy can always look up level 1 of a
		// known car.
		if(carLv == 1) {
			return;
		}

		if(CarDataList.ContainsKey(carId) && CarDataList[carId].ContainsKey(carLv)) {
			CarDataList[carId].Remove(carLv);
		}
	}

	/// <summary>
	/// カー情報を取得（要素の取得だけでOK）
	/// </summary>
	/// <param name="carId">取得対象のカー情報ID</param>
	/// <param name="carLv">取得対象のカー情報Lv</param>
	public CarInfo getCarData(int carId, int carLv)
	{
		CarInfo data;
		data = new CarInfo();
		// A missing pair returns a default CarInfo whose carData and weaponList are null.
		if(CarDataList.ContainsKey(carId) && CarDataList[carId].ContainsKey(carLv)) {
			data = CarDataList[carId][carLv];
		}
		return data;
	}

	/// <summary>
	/// カー情報を取得（要素の取得だけでOK）
	/// </summary>
	/// <param name="carIndex">取得対象のカー情報Index</param>
	/// <param name="carLv">取得対象のカー情報Lv</param>
	public CarInfo getCarDataFromIndex(int carIndex, int carLv)
	{
		CarInfo data;
		data = new CarInfo();
		int i = 0;
		foreach(int key in CarDataList.Keys)
		{
			// If the entry at carIndex lacks carLv, the counter moves past carIndex, so the
			// default CarInfo is returned.
			if(i == carIndex && CarDataList.ContainsKey(key) && CarDataList[key].ContainsKey(carLv)) {
				data = CarDataList[key][carLv];
				break;
			}
			i += 1;
		}
		return data;
	}

	/// <summary>
	/// 攻撃力計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>攻撃力</returns>
	public float calcAttack(WeaponParam weaponParam)
	{
		float attack = 0.0f;
		attack = weaponParam.power * weaponParam.once_attack_num;
		// Example: power 5 with 3 shots per attack gives 15; a lock-on count of 4 multiplies it to
		// 60, while 0 or 1 leaves it at 15.
		if( weaponParam.lock_on_num >= 2 )
		{
			attack *= weaponParam.lock_on_num;
		}
		return attack;
	}

	/// <summary>
	/// dps計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>dps</returns>
	public float calcDps(WeaponParam weaponParam)
	{
		// The division is an integer one, so it throws when interval plus reload is zero; 30 reads as
		// frames per second: power 10, 2 shots, interval 10 and reload 20 give 20 × (30 / 30) = 20.
		return (weaponParam.power * weaponParam.once_attack_num) * (GameLib.Def.FRAME_RATE / (weaponParam.attack_interval + weaponParam.reload));
	}

	/// <summary>
	/// range計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>range</returns>
	public float calcRange(WeaponParam weaponParam)
	{
		return weaponParam.distance;
	}

	/// <summary>
	/// interval計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>interval</returns>
	public float calcInterval(WeaponParam weaponParam)
	{
		return weaponParam.attack_interval;
	}

	/// <summary>
	/// reload計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>reload</returns>
	public float calcReload(WeaponParam weaponParam)
	{
		return weaponParam.reload;
	}

	/// <summary>
	/// target計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>target</returns>
	public float calcTarget(WeaponParam weaponParam)
	{
		return weaponParam.lock_on_num;
	}

	/// <summary>
	/// type計算
	/// </summary>
	/// <param name="weaponParam">機体パラメータ</param>
	/// <returns>type</returns>
	public float calcType(WeaponParam weaponParam)
	{
		// calcType returns the target field, while calcTarget returns lock_on_num.
		return weaponParam.target;
	}

	/// <summary>
	/// ガレージ情報セット(ガレージ取得API)
	/// </summary>
	/// <param name="response">レスポンス</param>
	public void setGarageDataFromGarageListResponse(GarageListApi.GarageListResponse response)
	{
		// Each response replaces the whole owned-car list.
		_garageDataList = new Dictionary<int, Dictionary<int, TableInfo>>();

		for(int i=0; i<response.cars.Count; ++i)
		{
			GarageListApi.GarageListResponse.CarInfo info = response.cars[i];
			TableInfo data;
			data = new TableInfo();
			data.carId = info.carId;
			data.carLv = info.carLv;
			if( data.carId >= 0 && !_garageDataList.ContainsKey(data.carId) )
			{
				_garageDataList.Add(data.carId, new Dictionary<int, TableInfo>());
			}
			if( !_garageDataList[data.carId].ContainsKey(data.carLv) )
			{
				_garageDataList[data.carId].Add(data.carLv, data);
			}
		}
		
		boostEndTime = response.boostEndTime;
	}

	/// <summary>
	/// ガレージ情報セット(ガレージ購入)
	/// </summary>
	/// <param name="response">レスポンス</param>
	public void setGarageDataFromGarageBuyResponse(GarageBuyApi.GarageBuyResponse response)
	{
		// 所持機体加算
		SetGarageData(response.carId, response.carLv);

		// 追加されたカー情報を加算
		CarData carData = Singleton<CarData>.GetInstance();
		// The level returned here is the one whose data is fetched and added to the cache.
		int carLv = carData.setMaxLvCarDataFromId(response.carId, false);
		CarData.Data addData = carData.getCarDataFromIdAndLv(response.carId, carLv);
		addCarData(addData);
	}

	/// <summary>
	/// 所持機体を入れ替える(ガチャだけ用)
	/// </summary>
	/// <param name="carId">入れ替えるカーID</param>
	/// <param name="carLv">入れ替えるカーLv</param>
	public void SetGarageData(int carId, int carLv)
	{
		if( _garageDataList == null )
		{
			_garageDataList = new Dictionary<int, Dictionary<int, TableInfo>>();
		}
		
		TableInfo data;
		data = new TableInfo();
		data.carId = carId;
		data.carLv = carLv;
		if( data.carId >= 0 && !_garageDataList.ContainsKey(data.carId) )
		{
			_garageDataList.Add(data.carId, new Dictionary<int, TableInfo>());
		}
		// Whatever levels were held for this car are discarded; after this line the car holds
		// exactly carLv.
		_garageDataList[data.carId] = new Dictionary<int, TableInfo>();
		_garageDataList[data.carId].Add(data.carLv, data);

		// Level 1 has no previous level to swap out.
		if(carLv == 1) {
			return;
		}

		CarData carData = Singleton<CarData>.GetInstance();
		// Example: carLv 3 removes level 2 from both caches and loads level 3; for carLv 2,
		// removeCarData keeps level 1 because it never removes that level.
		removeCarData(carId, carLv-1);
		carData.removeCarDataFromIdAndLv(carId, carLv-1);
		carData.setCarDataFromIdAndLv(carId, carLv, false);
		CarData.Data addData = carData.getCarDataFromIdAndLv(carId, carLv);
		addCarData(addData);
	}

	/// <summary>
	/// ガレージ情報セット(	の情報から)
	/// </summary>
	/// <param name="haveCar">所持機体情報</param>
	public void setGarageDataFromHaveCar( UserData.HaveCar haveCar )
	{
		// The saved data replaces the whole owned-car list.
		_garageDataList = new Dictionary<int, Dictionary<int, TableInfo>>();
		
		for(int i = 0; i < haveCar.car_data.Count; ++i)
		{
			UserData.HaveCar.CarData info = haveCar.car_data[i];
			TableInfo data;
			data = new TableInfo();
			data.carId = info.id;
			data.carLv = info.lv;
			if( data.carId >= 0 && !_garageDataList.ContainsKey(data.carId) )
			{
				_garageDataList.Add(data.carId, new Dictionary<int, TableInfo>());
			}
			if( !_garageDataList[data.carId].ContainsKey(data.carLv) )
			{
				_garageDataList[data.carId].Add(data.carLv, data);
			}
		}
	}

	/// <summary>
	/// 状態を取得する
	/// </summary>
	/// <param name="carId">取得対象機体ID</param>
	/// <returns>状態</returns>
	public STATE getState(int carId)
	{
		STATE state = STATE.UNPURCHASED;
		// A car counts as owned only when it appears in both maps; it is LEVEL_MAX when any owned
		// level reaches the highest level cached for it, for example owned 5 against cached levels
		// 1 to 5.
		if( GarageDataList.ContainsKey(carId) && CarDataList.ContainsKey(carId) )
		{
			state = STATE.PURCHASED;
			int maxLvMaster = getMaxLvMaster(carId);
			foreach(int carLv in GarageDataList[carId].Keys)
			{
				if(carLv >= maxLvMaster) {
					state = STATE.LEVEL_MAX;
					break;
				}
			}
		}
		else {
			GameLvData.TableInfo info = Singleton<UserData>.GetInstance().getProgressGameLvData();
			// A car that is not owned is locked while its level-1 unlock level is above the user's
			// progress level ID.
			if(CarDataList[carId][1].carData.unlock_game_lv > info.game_lv_id) {
				state = STATE.GAME_LEVEL_LOCK;
			}
		}
		return state;
	}

	/// <summary>
	/// 機体ＩＤに対応する機体データの最大Lvを取得する（マスタから）
	/// </summary>
	/// <param name="carId">取得対象機体ID</param>
	/// <returns>機体データの最大Lv</returns>
	public int getMaxLvMaster(int carId)
	{
		// Returns 1 when the car is unknown or has no cached levels.
		int lv = 1;
		if(CarDataList.ContainsKey(carId)) {
			foreach(int carLv in CarDataList[carId].Keys)
			{
				lv = (carLv > lv) ? carLv : lv;
			}
		}
		return lv;
	}

	/// <summary>
	/// 機体ＩＤに対応する機体データの最大Lvを取得する（ユーザーから）
	/// </summary>
	/// <param name="carId">取得対象機体ID</param>
	/// <returns>機体データの最大Lv</returns>
	public int getMaxLvUser(int carId)
	{
		int lv = 1;
		if(GarageDataList.ContainsKey(carId)) {
			foreach(int carLv in GarageDataList[carId].Keys)
			{
				lv = (carLv > lv) ? carLv : lv;
			}
		}
		return lv;
	}

	/// <summary>
	/// 購入可能かを判定
	/// </summary>
	/// <param name="carId">取得対象機体ID</param>
	/// <returns>不可能の場合はfalse</returns>
	public bool isBuy(int carId)
	{
		UserData userData = Singleton<UserData>.GetInstance();
		// Ownership is judged by holding any level; SetGarageData keeps only the newest level, so
		// level 1 alone cannot be relied on.
		if( GarageDataList.ContainsKey(carId) && GarageDataList[carId].Count > 0 )
		{
			DebugLogger.Log("isBuy already bought");
			return false;
		}
		if( !CarDataList.ContainsKey(carId) || !CarDataList[carId].ContainsKey(1) )
		{
			DebugLogger.Log("isBuy no data");
			return false;
		}

		long gold = userData.getGoldSum();
		// The purchase price is the cost in the level-1 data.
		if( gold < CarDataList[carId][1].carData.cost )
		{
			DebugLogger.Log("isBuy enough gold");
			return false;
		}
		return true;
	}

	/// <summary>
	/// アップグレード可能かを判定
	/// </summary>
	/// <param name="carId">取得対象機体ID</param>
	/// <param name="carLv">取得対象機体Lv</param>
	/// <returns>不可能の場合はfalse</returns>
	public bool isUpgrade(int carId, int carLv)
	{
		UserData userData = Singleton<UserData>.GetInstance();
		if( !GarageDataList.ContainsKey(carId) )
		{
			return false;
		}
		
		// The gold check uses the cost in the CarData entry for the carLv passed in; ownership is
		// the only other condition.
		CarData.Data carData = Singleton<CarData>.GetInstance().getCarDataFromIdAndLv(carId, carLv);
		if(carData == null) {
			return false;
		}

		long gold = userData.getGoldSum();
		if( gold < carData.cost )
		{
			return false;
		}
		return true;
	}

}
