/*
 * Keeps the player's changeable state. Identity, age type and crypt settings are mirrored to
 * PlayerPrefs, and currency totals and the current wave are held alongside them. Two in-memory
 * tables track unlocked game levels with per-car results, and owned cars with their levels.
 * setGameLvData and setCarData rebuild those tables from response lists, and later calls such as
 * unlockGameLvData, updateGameLvData, updateCarData and the select setters edit them in place. The
 * getters search the tables linearly by id. Because every record is a struct, each edit copies an
 * entry out of its list, changes it and writes it back by index.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// ユーザ情報の随時変更可能なパラメータをまとめたクラス
/// </summary>
public class UserData : Singleton<UserData> {

    public const long INVALID_USER_ID = -1; // とりあえず-1を無効な番号とする

	public delegate void endBuyWeapon( ushort weapon_id );
	endBuyWeapon endBuyWeaponFnc;

	/// <summary>
	/// The cache holds INVALID_USER_ID until a value is read or set, and the UserId getter treats
	/// that value as not loaded.
	/// </summary>
	private long	_userId = INVALID_USER_ID;
	private string	_userName = "no name";

	private int _ageType = GameLib.Def.AGE_TYPE_UNKNOWN;

	/// <summary>
	/// Unlocked levels with per-car results, plus the selected level id and its position in
	/// gameLvs. gameLvs stays null until setGameLvData runs, and most level queries treat null as
	/// nothing unlocked.
	/// </summary>
	public struct ProgressGameLv
	{
		internal List<GameLvInfo> gameLvs;
		internal int selectGameLv;
		internal int selectIndex;
		public struct GameLvInfo
		{
			internal int gameLvId;
			internal int clear;
			internal List<GameLvCar> gameLvCars;
			public struct GameLvCar
			{
				internal int carId;
				internal int clear;
				internal long bestScore;
				internal long bestGold;
			}
		}
	}

	private ProgressGameLv _progressGameLvData;

	/// <summary>
	/// Owned cars and their levels, plus the selected car id and its index in car_data. car_data
	/// stays null until setCarData runs, so the car methods that walk it throw before then.
	/// </summary>
	public struct HaveCar
	{
		internal List<CarData> car_data;
		internal int selectID;	//	選択された車id
		internal int selectIndex;
		public struct CarData
		{
			internal int id;
			internal int lv;
		}
	}

	private HaveCar _haveCarData;

	private string	_cryptKey = string.Empty;
	private string	_cryptIv = string.Empty;

	/// <summary>
	/// isGetData reports true only when both flags are set, and checkGetUserData is the only code
	/// here that sets them.
	/// </summary>
	private bool _userDataGetFlg = false;
	private bool _userCarDataGetFlg = false;

	/// <summary>
	/// MaxWave is not set here, so it keeps its default of 0.
	/// </summary>
	public UserData(){
		LocalId = INVALID_USER_ID;
		_userId = INVALID_USER_ID;
		Wave = GameLib.Def.DEFAULT_GAME_WAVE;
	}

	// ローカル用ID
	public long LocalId {
		get;
		private set;
	}

	// ユーザユニークID
	public long UserId {
		set {
			// The value is written to both PlayerPrefs and the cache, so a later session reads it
			// back through the getter.
			PlayerPrefs.SetInt( "USER_ID" , (int)value );
			_userId = value;
		}

		get {
			// A cached INVALID_USER_ID triggers a PlayerPrefs read on every call. With no saved
			// key, the default keeps the id invalid.
			if( _userId == INVALID_USER_ID ){
				_userId = PlayerPrefs.GetInt( "USER_ID" , (int)INVALID_USER_ID );
			}

			return _userId;
		}
	}

	// ユーザ表示名
	public string UserName {
		set {
			_userName = value;
		}

		get {
			return _userName;
		}
	}

	// 年齢確認タイプ
	public int AgeType {
		set {
			PlayerPrefs.SetInt( "AGE_TYPE" , value );
			_ageType = value;
		}

		get {
			// AgeType uses the same lazy load: an unknown cached value rereads PlayerPrefs,
			// defaulting to unknown.
			if( _ageType == GameLib.Def.AGE_TYPE_UNKNOWN ){
				_ageType = PlayerPrefs.GetInt( "AGE_TYPE" , GameLib.Def.AGE_TYPE_UNKNOWN );
			}

			return _ageType;
		}
	}
	public byte SelectGameLv {
		set {
			// The setter routes through setSelectGameLv, so an id not in gameLvs is ignored. The
			// getter's byte cast keeps only the low 8 bits of the stored id.
			setSelectGameLv(value);
		}
		get {
			return (byte)_progressGameLvData.selectGameLv;
		}
	}

	//	現在のwave
	public ushort Wave {
		get;
		private set;
	}
	public ushort MaxWave {
		get;
		private set;
	}

	//ゴールド
	public long Gold {
		get;
		set;
	}
	//無料インゴット
	public long FreeIngot {
		get;
		set;
	}
	//有料インゴット
	public long Ingot {
		get;
		set;
	}

	public string CryptKey {
		set {
			PlayerPrefs.SetString( "CRYPT_KEY" , value );
			_cryptKey = value;
		}
		get {
			// An empty string doubles as the not-loaded marker, so an empty saved key is reread on
			// each call; CryptIv works the same way.
			if( _cryptKey == string.Empty ){
				_cryptKey = PlayerPrefs.GetString( "CRYPT_KEY" , string.Empty );
			}
			return _cryptKey;
		}
	}

	public string CryptIv {
		set {
			PlayerPrefs.SetString( "CRYPT_IV" , value );
			_cryptIv = value;
		}
		get {
			if( _cryptIv == string.Empty ){
				_cryptIv = PlayerPrefs.GetString( "CRYPT_IV" , string.Empty );
			}
			return _cryptIv;
		}
	}
	public HaveCar HaveCarData {
		get{ return _haveCarData; }
	}

	/// <summary>
	/// ユーザー情報の保持チェック
	/// </summary>
	/// <returns><c>true</c>, if get user data was checked, <c>false</c> otherwise.</returns>
	/// <param name="belong">Belong.</param>
	public bool checkGetUserData( MonoBehaviour belong){
		DebugLogger.Log( "ユーザー情報の保持チェック" );
		// With no local file this returns false and leaves both flags as they were, so earlier
		// true flags stay true.
		if ( !LocalDataBase.GetInstance().isLocalFile() ) { return false; }

		_userDataGetFlg = true;
		_userCarDataGetFlg = true;

		return true;
	}

	public bool isGetData(){ return (_userDataGetFlg && _userCarDataGetFlg); }

	//プレゼント確認
	public bool isBonusTry () {
		return false;
	}
	public int getSelectCarID(){
		return _haveCarData.selectID;
	}
	public int getSelectCarLv(){
		// setCarData must run first. With no matching selected car, selectIndex stays 0 and this
		// reads the first car's level; an empty list throws.
		return _haveCarData.car_data[_haveCarData.selectIndex].lv;
	}
	public HaveCar.CarData getEqWeaponData( int index ) {
		return _haveCarData.car_data[index];
	}
	//武器買う処理
	public void buyWeapon( WeaponParam param, long pay_gold, uint pay_dark, endBuyWeapon fnc ){
	}

	//WAVEを起こす処理
	public void nextWave(){
		Wave++;
		
		DebugLogger.Log ( "**********************************" );
		DebugLogger.Log ( "WaveLv " + Wave + "に上昇");
		DebugLogger.Log ( "**********************************" );
	}
	
	//WAVEを任意の値にする　
	public void changeWave( ushort change_wave ){
		Wave = change_wave;
	}
	
	public void resetWave(){
		changeWave( GameLib.Def.DEFAULT_GAME_WAVE );
	}

	public void setGameLvData(int selectGameLv, List<GameLvResponse> gameLvs)
	{
		_progressGameLvData.gameLvs = new List<ProgressGameLv.GameLvInfo>();
		// An incoming 0 means no selection and is replaced by DEFAULT_GAME_LV_ID.
		_progressGameLvData.selectGameLv = selectGameLv == 0 ? GameLib.Def.DEFAULT_GAME_LV_ID : selectGameLv;
		_progressGameLvData.selectIndex = 0;
		// A null or empty list still yields one uncleared entry for the default level with no
		// cars, so lookups on the default level find it.
		if(gameLvs == null || gameLvs.Count == 0)
		{
			ProgressGameLv.GameLvInfo data;
			data.gameLvId = GameLib.Def.DEFAULT_GAME_LV_ID;
			data.clear = 0;
			data.gameLvCars = new List<ProgressGameLv.GameLvInfo.GameLvCar>();
			_progressGameLvData.gameLvs.Add(data);
			return;
		}

		int i = 0;
		foreach(GameLvResponse gameLv in gameLvs)
		{
			DebugLogger.Log("gameLv:"+gameLv.ToJson());
			 ProgressGameLv.GameLvInfo data;
			data.gameLvId = gameLv.gameLvId;
			data.clear = gameLv.clear;
			data.gameLvCars = new List<ProgressGameLv.GameLvInfo.GameLvCar>();

			foreach( GameLvCarResponse gameLvCar in gameLv.gameLvCars)
			{
				ProgressGameLv.GameLvInfo.GameLvCar d;
				d = new ProgressGameLv.GameLvInfo.GameLvCar();
				d.carId = gameLvCar.carId;
				d.clear = gameLvCar.clear;
				d.bestScore = gameLvCar.bestScore;
				d.bestGold = gameLvCar.bestGold;
				data.gameLvCars.Add(d);
			}

			_progressGameLvData.gameLvs.Add(data);

			// The comparison uses the raw argument, not the defaulted selectGameLv. If ids are
			// duplicated, the last match sets selectIndex.
			if(gameLv.gameLvId == selectGameLv)
			{	_progressGameLvData.selectIndex = i;}
			++i;
		}
	}

	public void setGameLvDataFromGameLvBuyResponse(GameLvBuyApi.GameLvBuyResponse response)
	{
		List<ProgressGameLv.GameLvInfo> gameLvs = _progressGameLvData.gameLvs;
		if(gameLvs == null) return;
		// An already listed level is not added again, so gameLvs holds at most one entry per id
		// through this path.
		if(isDataGameLvInfo(response.gameLvId)) return;

		ProgressGameLv.GameLvInfo data;
		data.gameLvId = response.gameLvId;
		data.clear = 0;
		data.gameLvCars = new List<ProgressGameLv.GameLvInfo.GameLvCar>();
		_progressGameLvData.gameLvs.Add(data);
	}

	public bool isDataGameLvInfo(int game_lv_id)
	{
		List<ProgressGameLv.GameLvInfo> gameLvs = _progressGameLvData.gameLvs;
		// gameLvs must not be null here. Both callers in this class check for null before calling.
		for(int i = gameLvs.Count, j=0; j < i; j++){
			if( gameLvs[j].gameLvId == game_lv_id){
				return true;
			}
		}
		return false;
	}

	public void unlockGameLvData(int game_lv_id)
	{
		List<ProgressGameLv.GameLvInfo> gameLvs = _progressGameLvData.gameLvs;
		if(gameLvs == null) return;
		if(isDataGameLvInfo(game_lv_id)) return;
		
		ProgressGameLv.GameLvInfo data;
		data.gameLvId = game_lv_id;
		data.clear = 0;
		data.gameLvCars = new List<ProgressGameLv.GameLvInfo.GameLvCar>();
		_progressGameLvData.gameLvs.Add(data);
	}

	/// <summary>
	///  ゲームレベルのデータ更新
	/// </summary>
	/// <param name="gameLv">Game lv.</param>
	/// <param name="isClear">Is clear.</param>
	/// <param name="bestScore">結果画面の獲得スコア</param>
	/// <param name="carId">Car identifier.</param>
	public void updateGameLvData(int gameLv, int isClear, long bestScore, long bestGold, int carId = -1)
	{
		// Only levels already in gameLvs are updated; for an unknown level the call does nothing.
		bool isProgress = isProgressGameLv(gameLv);
		if(isProgress)
		{
			for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
				ProgressGameLv.GameLvInfo data = _progressGameLvData.gameLvs[j];
				if(data.gameLvId == gameLv)
				{
					// Clear flags only move from 0 to 1, so a later failed run never resets a
					// cleared level or car.
					if(data.clear == 0 && isClear == 1)
					{ data.clear = isClear; }

					bool ifData = false;
					for(int n = data.gameLvCars.Count, m=0; m < n; m++){
						ProgressGameLv.GameLvInfo.GameLvCar gameLvCar = data.gameLvCars[m];
						if(gameLvCar.carId == carId)
						{
							if(gameLvCar.clear == 0 && isClear == 1)
							{ gameLvCar.clear = isClear; }
							// Best score and best gold keep the highest value seen. For example, a
							// stored 500 with a new 300 stays 500.
							if(gameLvCar.bestScore < bestScore)
							{ gameLvCar.bestScore = bestScore; }
							if(gameLvCar.bestGold < bestGold)
							{ gameLvCar.bestGold = bestGold; }
							// GameLvCar is a struct, so the edited copy must be stored back into
							// the list or the change is lost.
							data.gameLvCars[m] = gameLvCar;
							ifData = true;
							break;
						}
					}
					// A car with no record gets a new entry that takes this run's values as its
					// bests. The Add reaches the stored level because the copied struct shares the
					// same list reference.
					if(!ifData)
					{
						ProgressGameLv.GameLvInfo.GameLvCar add;
						add = new ProgressGameLv.GameLvInfo.GameLvCar();
						add.carId = carId;
						add.clear = isClear;
						add.bestScore = bestScore;
						add.bestGold = bestGold;
						data.gameLvCars.Add(add);
					}
				}
				// The level struct is written back so a changed clear flag is kept. This runs for
				// every index, rewriting unmatched entries with themselves.
				_progressGameLvData.gameLvs[j] = data;
			}
		}
	}

	public int getSelectGameLv()
	{
		return _progressGameLvData.selectGameLv;
	}

	public void setSelectGameLv(int gameLv)
	{
		if(_progressGameLvData.gameLvs == null) { return; }
		int index = 0;
		// The loop stops at the first match, and an unknown id leaves both selection fields
		// unchanged.
		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			if(_progressGameLvData.gameLvs[j].gameLvId == gameLv)
			{
				_progressGameLvData.selectGameLv = gameLv;
				_progressGameLvData.selectIndex = index;

				DebugLogger.Log("setSelectGameLv:"+_progressGameLvData.selectGameLv);
				DebugLogger.Log("setSelectIndex:"+_progressGameLvData.selectIndex);
				return;
			}
			++index;
		}
	}
	//GameLvMapControllerで利用    未ログイン → GAMELV_STATE_UNPURCHASED GameLvControllerで利用
	//										   GAMELV_STATE_PURCHASED
	//										   GAMELV_STATE_CLEARED
	public GameLvData.STATE getGameLvState( int gameLv, int carId = -1 )
	{
		GameLvData.STATE re = GameLvData.STATE.UNPURCHASED;
		if(_progressGameLvData.gameLvs == null) { return re; }

		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			ProgressGameLv.GameLvInfo data = _progressGameLvData.gameLvs[j];
			if(data.gameLvId == gameLv)
			{
				re = GameLvData.STATE.PURCHASED;
				// With carId -1, the level-wide clear flag decides CLEARED. Otherwise only that
				// car's record decides it, and a car with no record leaves the state at PURCHASED.
				if(carId == -1)
				{
					if(data.clear == 1) { re = GameLvData.STATE.CLEARED; }
				}
				else
				{
					for(int n = data.gameLvCars.Count, m=0; m < n; ++m){
						if(data.gameLvCars[m].carId == carId)
						{
							if(data.gameLvCars[m].clear == 1) { re = GameLvData.STATE.CLEARED; }
							break;
						}
					}
				}
				break;
			}
		}
		return re;
	}

	// GameStartで利用
	public GameLvData.TableInfo getGameLvData(int gameLv)
	{
		GameLvData gameLvData = Singleton<GameLvData>.GetInstance();
		int useGameLv = GameLib.Def.DEFAULT_GAME_LV_ID;	// デフォルト
		// Falls back to the default level when gameLvs is null or when gameLv is not unlocked.
		if(_progressGameLvData.gameLvs == null) { return gameLvData.getGameLvData(useGameLv); }
		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			if(_progressGameLvData.gameLvs[j].gameLvId == gameLv)
			{
				useGameLv = gameLv;
			}
		}
		return gameLvData.getGameLvData(useGameLv);
	}

	// GameStartで利用
	public GameLvData.TableInfo getProgressGameLvData()
	{
		GameLvData gameLvData = Singleton<GameLvData>.GetInstance();
		int useGameLv = GameLib.Def.DEFAULT_GAME_LV_ID;	// デフォルト
		if(_progressGameLvData.gameLvs == null) { return gameLvData.getGameLvData(useGameLv); }
		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			ProgressGameLv.GameLvInfo data = _progressGameLvData.gameLvs[j];
			// Picks the highest unlocked id, never lower than the default. For example, ids 2 and
			// 5 give 5 when the default is below 5.
			if(data.gameLvId > useGameLv)
			{ useGameLv = data.gameLvId; }
		}
		return gameLvData.getGameLvData(useGameLv);
	}

	//GameLvMapControllerで利用
	public bool isProgressGameLv( int gameLv )
	{
		bool re = false;
		if(_progressGameLvData.gameLvs == null) { return re; }

		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			if(_progressGameLvData.gameLvs[j].gameLvId == gameLv)
			{
				re = true;
				break;
			}
		}
		return re;
	}

	//GameLvControllerで利用
	public long getBestScore( int gameLv, int carId = -1 )
	{
		// Returns 0 when the level or the car's record is not found; getBestGold follows the same
		// lookup for bestGold.
		long re = 0;
		if(_progressGameLvData.gameLvs == null) { return re; }

		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			ProgressGameLv.GameLvInfo data = _progressGameLvData.gameLvs[j];
			if(data.gameLvId == gameLv)
			{
				if(carId == -1)
				{
				}
				else
				{
					for(int n = data.gameLvCars.Count, m=0; m < n; ++m){
						if(data.gameLvCars[m].carId == carId)
						{
							re = data.gameLvCars[m].bestScore;
							break;
						}
					}
				}
				break;
			}
		}
		return re;
	}

	//GameLvControllerで利用
	public long getBestGold( int gameLv, int carId = -1 )
	{
		
		long re = 0;
		if(_progressGameLvData.gameLvs == null) { return re; }
		
		for(int i = _progressGameLvData.gameLvs.Count, j=0; j < i; j++){
			ProgressGameLv.GameLvInfo data = _progressGameLvData.gameLvs[j];
			if(data.gameLvId == gameLv)
			{
				if(carId == -1)
				{
				}
				else
				{
					for(int n = data.gameLvCars.Count, m=0; m < n; ++m){
						if(data.gameLvCars[m].carId == carId)
						{
							re = data.gameLvCars[m].bestGold;
							break;
						}
					}
				}
				break;
			}
		}
		return re;
	}

	public void setCarData(int selectCarId, List<CarResponse> cars)
	{
		// The list is rebuilt from scratch. cars must not be null, because foreach over null
		// throws.
		_haveCarData.car_data = new List<HaveCar.CarData>();
		_haveCarData.selectID = selectCarId;
		_haveCarData.selectIndex = 0;
		
		int i = 0;
		foreach(CarResponse car in cars)
		{
			DebugLogger.Log("car:"+car.ToJson());
			HaveCar.CarData data;
			data.id = car.carId;
			data.lv = car.carLv;
			_haveCarData.car_data.Add(data);
			// If no car matches, selectIndex stays 0 while selectID keeps the requested id, so the
			// two can disagree.
			if(car.carId == selectCarId)
			{	_haveCarData.selectIndex = i;}
			++i;
		}
	}

	public void updateCarData(int carId, int carLv)
	{
		bool isData = false;
		for(int i = _haveCarData.car_data.Count, j=0; j < i; j++){
			HaveCar.CarData data = _haveCarData.car_data[j];
			if(data.id == carId)
			{
				data.lv = carLv;
				_haveCarData.car_data[j] = data;
				isData = true;
				break;
			}
		}

		// An unknown car id is appended, so this call both updates a car's level and adds a newly
		// owned car.
		if(!isData)
		{
			HaveCar.CarData add;
			add.id = carId;
			add.lv = carLv;
			_haveCarData.car_data.Add(add);
		}
	}

	public HaveCar.CarData getHaveCarData(int carId)
	{
		HaveCar.CarData re;
		// A car that is not found yields a default CarData with id 0 and lv 0.
		re = new HaveCar.CarData();
		for(int i = _haveCarData.car_data.Count, j=0; j < i; j++){
			HaveCar.CarData data = _haveCarData.car_data[j];
			if(data.id == carId)
			{
				re = data;
				break;
			}
		}
		return re;
	}

	public void setSelectCarId(int selectCarId)
	{
		int index = 0;
		// There is no break, so if ids are duplicated the last match wins. Unknown ids change
		// nothing.
		for(int i = _haveCarData.car_data.Count, j=0; j < i; j++){
			if(_haveCarData.car_data[j].id == selectCarId)
			{
				DebugLogger.Log("setSelectCarId:"+selectCarId);
				_haveCarData.selectID = selectCarId;
				_haveCarData.selectIndex = index;
			}
			++index;
		}
	}

	public long getGoldSum()
	{
		//保持GOLD
		long re = Gold;
		// Only the reported value is capped at MAX_GOLD; Gold itself is left unchanged.
		if(re > GameLib.Def.MAX_GOLD)
		{
			re = GameLib.Def.MAX_GOLD;
		}
		return re;
	}

	public long getIngotSum()
	{
		//保持無料 + 保持有料
		long re = FreeIngot + Ingot;
		if(re > GameLib.Def.MAX_INGOT)
		{
			re = GameLib.Def.MAX_INGOT;
		}
		return re;
	}
	
	public void addGold(long addGold)
	{
		// Positive amounts are added and clamped at MAX_GOLD, and an amount of zero changes
		// nothing.
		if(addGold > 0)
		{
			Gold += addGold;
			if(Gold > GameLib.Def.MAX_GOLD)
			{
				Gold = GameLib.Def.MAX_GOLD;
			}
		}
		else if(addGold < 0)
		{
			// An overdraw ends with Gold at 0. For example, 10 plus -30 gives -20, which clamps to
			// 0; adding the kept -20 gives -20 again, which clamps to 0.
			Gold += addGold; 
			long keep = Gold;
			if(Gold < 0)
			{
				Gold = 0;
			}
			
			if(keep < 0)
			{
				Gold += keep;       
				if(Gold < 0)
				{ Gold = 0; } 
			}
		}
	}

	//MainMenuから利用
	public void DebugDelete() {
		// The setters write the invalid markers to PlayerPrefs, then DeleteAll clears every key.
		// The caches are left at their not-loaded values.
		UserId = INVALID_USER_ID;
		CryptKey = string.Empty;
		CryptIv = string.Empty;
		PlayerPrefs.DeleteAll();
	}
	//スプラッシュから利用
	public void DebugFixUserId( long userId ) {
		// The id goes through the UserId setter, so it is cached and saved to PlayerPrefs.
		UserId = userId;
	}
}
