/*
 * Holds the shared state of one battle as a singleton. This covers the registered scene managers,
 * spawn and enemy-status tables loaded from data tables, kill and break counters, the go/return
 * mode, and saving and loading an interrupted battle through PlayerPrefs. Scene objects register
 * themselves through the set* methods and other code reaches them through the get* methods, so
 * most calls assume registration has already happened. Spawn rows must be loaded by one of the
 * setEnemyPop* methods before setEnemyStatus, which asks for the status of each distinct object id
 * in them. Interrupted-battle data is written as comma-separated strings by the save* methods and
 * parsed back by the nested SuspensionData constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// As a Singleton&lt;BattleData&gt;, every caller of Singleton&lt;BattleData&gt;.GetInstance works
/// against the same registered managers, loaded tables and counters.
/// </summary>
public class BattleData : Singleton<BattleData> {

    /// <summary>
    /// Spawn rows from the last setEnemyPopByWave, setEnemyPopByMileage or setEnemyPopByFever call;
    /// null until one of them runs.
    /// </summary>
    private List<WaveLvEnemyInfo> _waveLvEnemyPop;
    /// <summary>
    /// Enemy status rows built by setEnemyStatus for the distinct object ids found in
    /// _waveLvEnemyPop.
    /// </summary>
    private List<WaveLvEnemyStatus> _waveLvEnemyStatus;
    /// <summary>
    /// Set by setWaveTurningPointInfo and null when the table gave no single row or after
    /// clearWaveTurningPointInfo; saveTurningPointInfo stores or deletes its save key based on this
    /// value.
    /// </summary>
    private WaveTurningPointInfo _waveTurningPointInfo;
    /// <summary>
    /// Distinct enemy object ids collected by setEnemyIdList from the two wave queries and the
    /// fever table.
    /// </summary>
    private List<uint> _enemyIdList;
    ///<summary>敵の初回ポップ発生タイミング</summary>
    public const float FIRST_ENEMY_POP_RATE = 0.5f;
    ///<summary>倒した敵の数</summary>
    private ushort _enemyKillNum;
    ///<summary>破壊した物体の数</summary>
    private ushort _objectBreakNum;

    ///<summary>プレイヤー制御関数管理用</summary>
    private PlayerMove _playerMove;
    ///<summary>バトル管理用</summary>
    private BattleManage _battleManage;
    ///<summary>バトルタイム制御管理用</summary>
    private BattleTimeManage _battleTimeManage;
    ///<summary>敵制御関数管理用</summary>
    private EnemyManage _enemyManage;
    ///<summary>リザルト管理用</summary>
    private ResultManage _battleResultManage;
    ///<summary>武器制御関数管理用</summary>
    private WeaponManage _weaponManage;
    ///<summary>フィーバーアイコン制御関数管理用</summary>
    private FeverIconManage _feverIconManage;
    ///<summary>メインカメラ制御用</summary>
    private AspectCamera _mainCamera;
    ///<summary>中断データ</summary>
    private SuspensionData _suspensionData;

    /// <summary>ゲームモード</summary>
    private GameMode gameMode;

    /// <summary>
    /// Go is the first member and so the default value of gameMode; only changeGameModeReturn moves
    /// it to Return, and nothing in this class sets it back.
    /// </summary>
    private enum GameMode {
        Go,
        Return,
    }

    public BattleData() {

    }

    public void changeGameModeReturn() {
        gameMode = GameMode.Return;
    }

    public bool isGameModeGo() {
        return (gameMode == GameMode.Go) ? true : false;
    }

    public void setMainCamera() {
        // GameObject.Find matches by object name, so this depends on a scene object named exactly
        // "Main Camera" that carries an AspectCamera component.
        _mainCamera = GameObject.Find("Main Camera").GetComponent<AspectCamera>();
    }

    public void shakeScreen(float size) {
        // Before setMainCamera has stored a camera, the shake request is silently skipped.
        if(_mainCamera != null) {
            _mainCamera.shakeCamera(size);
        }
    }
    
    #region 管理用関数

    //管理用クラスの登録/取得関数

    /// <summary>
    /// プレイヤー制御関数管理用クラスの登録
    /// </summary>
    public void setPlayerMove(PlayerMove manage) {
        // Each set* method just replaces the stored reference, so registering again overwrites the
        // previous manager.
        _playerMove = manage;
    }

    public void setPlayerImage() {
        // The sprite key combines the selected car id with the mode: car 12 gives "unit_12_0"
        // while going and "unit_12_1" when returning. _playerMove must already be registered
        // through setPlayerMove.
        uint carId = Singleton<CarData>.GetInstance().getSelectCarData().car_id;

        if(isGameModeGo()) {
            _playerMove.setting("unit_" + carId + "_0");
        } else {
            _playerMove.setting("unit_" + carId + "_1");
        }
    }

    public void setWeaponManage(WeaponManage manage) {
        _weaponManage = manage;
    }
    public void hideWeaponBuletAll() {
        // Forwards to the manager registered by setWeaponManage, which must have run first.
        _weaponManage.hideWeaponBuletAll();
    }


    /// <summary>
    /// バトル管理関数管理用クラスの登録
    /// </summary>
    public void setBattleManage(BattleManage manage){
        _battleManage = manage;
    }
    /// <summary>
    /// バトルタイム관리 관리용 클래스의 등록
    /// </summary>
    public void setTimeManage(BattleTimeManage manage){
        _battleTimeManage = manage;
    }
    /// <summary>
    /// 적 제어 함수 관리용 클래스 등록
    /// </summary>
    public void setEnemyManage(EnemyManage manage){
        _enemyManage = manage;
    }
    /// <summary>
    /// 리저트 관리 함수 관리용 클래스의 등록
    /// </summary>
    public void setBattleResultManage(ResultManage manage) {
        _battleResultManage = manage;
    }
    /// <summary>
    /// 피버 아이콘 제어 함수 관리용 클래스 등록
    /// </summary>
    public void setFeverIconManage(FeverIconManage manage){
        _feverIconManage = manage;
    }

    public PlayerMove getPlayerMove(){
        return _playerMove;
    }

    /// <summary>
    ///  naming:getBattleManage
    ///  인수:없음
    ///  반환값:BattleManage
    /// </summary>
    public  BattleManage getBattleManage(){
        return _battleManage;
    }

    public EnemyManage getEnemyManage(){
        return _enemyManage;
    }

    public ResultManage getResultManage() {
        return _battleResultManage;
    }

    /// <summary>
    /// フィーバーアイコン制御クラスの取得
    /// </summary>
    /// <returns>フィーバーアイコン制御クラス</returns>
    public FeverIconManage getFeverIconManage(){
        return _feverIconManage;
    }
    #endregion

    #region バトル状態取得関数
    /// <summary>
    /// ゲーム開始の場合trueを返す
    /// </summary>
    public bool isGameStart(){
        // Returns false rather than failing when no BattleTimeManage has been registered yet.
        if (_battleTimeManage == null) {
            return false;
        }
        return _battleTimeManage.isGameStart();
    }

    /// <summary>
    /// ゲーム中の場合はtrueを戻します
    /// </summary>
    /// <returns>ゲーム中のFlg</returns>
    public bool isGameNow(){
        // Both managers must be registered. The battle counts as running only when the timer
        // reports a start and the result manager does not report the player dead.
        if (_battleTimeManage == null || _battleResultManage == null) {
            return false;
        }
        bool gameStart = _battleTimeManage.isGameStart();
        bool playerDead = _battleResultManage.isPlayerDead();

        return gameStart && !playerDead;
    }

    public bool isRewardConfirm() {
        // Unlike isGameNow there is no null check here, so setBattleResultManage must have run.
        return _battleResultManage.isRewardConfirm();
    }
    #endregion

    #region 戦場エリア判定関数
    /// <summary>
    /// 指定位置が戦場エリア内にあるかチェックします。
    /// </summary>
    /// <returns>領域内にある場合trueを返します</returns>
    /// <param name="pos">位置</param>
    public bool isInArea(Vector2 pos) {
        // Fixed bounds centred on the origin with strict comparisons, so a point with |x| exactly
        // 3.25 or |y| exactly 5.0 counts as outside.
        if(Mathf.Abs(pos.x) < 3.25f && Mathf.Abs(pos.y) < 5.0f) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 指定位置が戦場エリア内にあるかみます。
    /// </summary>
    /// <returns>領域内にある場合trueを返します</returns>
    /// <param name="pos">オブジェクトの位置</param>
    /// <param name="size">オブジェクトのサイズ</param>
    public bool isInArea(Vector2 pos, float size) {
        // The inner box with half-extents 2.5 and 4.5 grows by half the object size on each axis:
        // size 1 gives limits 3.0 and 5.0, and size 0 gives 2.5 and 4.5.
        if(Mathf.Abs(pos.x) < 2.5f + 0.5f * size && Mathf.Abs(pos.y) < 4.5f + 0.5f * size) {
            return true;
        }
        return false;
    }
    #endregion

    #region データ管理関数
    /// <summary>
    /// プレイヤーのダメージを追加
    /// </summary>
    /// <param name="power">ヘルス減少値</param>
    public void playerDamage(long power) {
        // Damage is dropped entirely while WaveData reports a wave move in progress; otherwise it
        // is passed on to the registered PlayerMove.
        if(!Singleton<WaveData>.GetInstance().isWaveMoveNow()) {
            _playerMove.damage(power);
        }
    }

    /// <summary>
    /// プレイヤーの死亡状態を取得
    /// </summary>
    /// <returns>死亡状態</returns>
    public bool isPlayerDead() {
        // Reads CarData rather than ResultManage, which is what isGameNow consults for the same
        // question.
        return Singleton<CarData>.GetInstance().isDead();
    }

    /// <summary>
    /// 物体の破壊カウントを追加
    /// </summary>
    /// <param name="dead_image_no">倒れた時のイメージ値</param>
    public void addObjectDead(byte dead_image_no) {
        // Image numbers 0 and 1 count as enemy kills and every higher number as a broken object.
        // Both counters are ushort, so an increment past 65535 wraps to 0 unless the build checks
        // arithmetic overflow.
        if(dead_image_no < 2) {
            _enemyKillNum++;
        } else {
            _objectBreakNum++;
        }
    }

    public ushort getEnemyKillNum() {
        return _enemyKillNum;
    }

    public ushort getObjectBreakNum() {
        return _objectBreakNum;
    }

    #endregion

    #region 敵発生テーブル操作

    public void setFeverType() {
        Singleton<lm_fever>.GetInstance().setFeverType();
    }

    public void setFeverType(byte type) {
        Singleton<lm_fever>.GetInstance().setFeverType(type);
    }

    public void setEnemyPopByWave() {
        // The wave number from UserData selects the rows. Each row becomes a WaveLvEnemyInfo whose
        // constructor also rolls that row's drop, so reloading rerolls every drop.
        DataTable dt = Singleton<lm_wave>.GetInstance().getWaveEnemyInfo(Singleton<UserData>.GetInstance().Wave);
        // Clear empties the old list in place before it is replaced, so a caller still holding the
        // list from getEnemyPopInfo sees it become empty.
        if(_waveLvEnemyPop != null) { _waveLvEnemyPop.Clear(); }
        _waveLvEnemyPop = null;
        _waveLvEnemyPop = new List<WaveLvEnemyInfo>();
        for(int i = 0, iEnd = dt.Rows.Count; i < iEnd; ++i) {
            DataRow dr = dt.Rows[i];
            WaveLvEnemyInfo result = new WaveLvEnemyInfo(dr);
            _waveLvEnemyPop.Add(result);
        }
    }

    public void setEnemyPopByMileage() {
        // The mileage is rounded up to a whole number before the lookup, so 12.1 becomes 13.
        int mileage = Mathf.CeilToInt(Singleton<WaveData>.GetInstance().getMileageForWaveLv());
        DataTable dt = Singleton<lm_wave>.GetInstance().getMileageEnemyInfo(mileage);
        if(_waveLvEnemyPop != null) { _waveLvEnemyPop.Clear(); }
        _waveLvEnemyPop = null;
        _waveLvEnemyPop = new List<WaveLvEnemyInfo>();
        for(int i = 0, iEnd = dt.Rows.Count; i < iEnd; ++i) {
            DataRow dr = dt.Rows[i];
            WaveLvEnemyInfo result = new WaveLvEnemyInfo(dr);
            _waveLvEnemyPop.Add(result);
        }
    }

    public void setEnemyPopByFever() {
        // Same rebuild as the wave and mileage versions, with rows taken from the current fever
        // table in lm_fever.
        DataTable dt = Singleton<lm_fever>.GetInstance().getFeverEnemyInfo();
        if(_waveLvEnemyPop != null) { _waveLvEnemyPop.Clear(); }
        _waveLvEnemyPop = null;
        _waveLvEnemyPop = new List<WaveLvEnemyInfo>();
        for(int i = 0, iEnd = dt.Rows.Count; i < iEnd; ++i) {
            DataRow dr = dt.Rows[i];
            WaveLvEnemyInfo result = new WaveLvEnemyInfo(dr);
            _waveLvEnemyPop.Add(result);
        }
    }

    public WaveTurningPointInfo setWaveTurningPointInfo() {
        UserData userData = Singleton<UserData>.GetInstance();
        DataTable dt = Singleton<lm_wave_turning_point>.GetInstance().getWaveTurningPointInfo(userData.SelectGameLv, userData.Wave);
        _waveTurningPointInfo = null;
        // Exactly one matching row is required; zero or several rows leave the info null, and that
        // null is also what the caller receives.
        if(dt.Rows.Count == 1) {
            _waveTurningPointInfo = new WaveTurningPointInfo(dt.Rows[0]);
        }
        return _waveTurningPointInfo;
    }


    public void setEnemyStatus() {
        // getEnemyPopID reads _waveLvEnemyPop, so a setEnemyPop* method must have run first or
        // this throws a NullReferenceException.
        DataTable dt = Singleton<lm_object_status>.GetInstance().getEnemyStatus(getEnemyPopID());
        _waveLvEnemyStatus = null;
        _waveLvEnemyStatus = new List<WaveLvEnemyStatus>();
        for(int i = 0, iEnd = dt.Rows.Count; i < iEnd; ++i) {
            DataRow dr = dt.Rows[i];
            WaveLvEnemyStatus result = new WaveLvEnemyStatus(dr);
            _waveLvEnemyStatus.Add(result);
        }
    }

    public void setEnemyIdList() {
        // A new list is built on each call, so ids from an earlier call are not kept.
        _enemyIdList = new List<uint>();
        // The same return wave from GameLvData is passed to both lm_wave queries below.
        ushort wave = Singleton<GameLvData>.GetInstance().getReturnWave();
        //let time
        DataTable dt = Singleton<lm_wave>.GetInstance().getEnemyAllID(0, wave);
        int rowCount = dt.Rows.Count;
        for(int i = 0; i < rowCount; ++i) {
            DataRow dr = dt.Rows[i];
            uint objectId = Convert.ToUInt32(dr["object_id"]);
            // Contains keeps the list free of duplicates and in first-seen order, at the cost of a
            // linear search per row.
            if(!_enemyIdList.Contains(objectId)) {
                _enemyIdList.Add(objectId);
            }
        }
        //let distance
        dt = Singleton<lm_wave>.GetInstance().getEnemyAllID(1, wave);
        rowCount = dt.Rows.Count;
        for(int i = 0; i < rowCount; ++i) {
            DataRow dr = dt.Rows[i];
            uint objectId = Convert.ToUInt32(dr["object_id"]);
            if(!_enemyIdList.Contains(objectId)) {
                _enemyIdList.Add(objectId);
            }
        }
        //let fever
        dt = Singleton<lm_fever>.GetInstance().getEnemyAllID();
        rowCount = dt.Rows.Count;
        for(int i = 0; i < rowCount; ++i) {
            DataRow dr = dt.Rows[i];
            uint objectId = Convert.ToUInt32(dr["object_id"]);
            if(!_enemyIdList.Contains(objectId)) {
                _enemyIdList.Add(objectId);
            }
        }
    }

    public List<WaveLvEnemyInfo> getEnemyPopInfo() {
        return _waveLvEnemyPop;
    }

    public uint[] getEnemyPopID() {
        // Keeps each object id once, in the order first seen: rows with ids 100, 200, 100, 300
        // yield [100, 200, 300]. Throws if no spawn rows have been loaded.
        int rowCount = _waveLvEnemyPop.Count;
        List<uint> saveObjectId = new List<uint>();
        for(int i = 0; i < rowCount; ++i) {
            uint objectId = _waveLvEnemyPop[i].objectId;
            if(!saveObjectId.Contains(objectId)) {
                saveObjectId.Add(objectId);
            }
        }

        return saveObjectId.ToArray();
    }

    public WaveTurningPointInfo getWaveTurningPointInfo() {
        return _waveTurningPointInfo;
    }

    /// <summary>
    /// After clearing, saveTurningPointInfo deletes the saved key instead of writing offers.
    /// </summary>
    public void clearWaveTurningPointInfo() {
        _waveTurningPointInfo = null;
    }

    public List<WaveLvEnemyStatus> getEnemyStatus() {
        return _waveLvEnemyStatus;
    }

    public List<uint> getEnemyIdList() {
        return _enemyIdList;
    }


    /// <summary>
    /// Expects the list sorted by waveLv ascending and returns [lower, greater] bracketing wave_lv.
    /// With levels 1, 3, 5: query 3 gives [3, 3], query 4 gives [3, 5], query 0 gives [null, 1] and
    /// query 6 gives [5, null]. An empty list gives [null, null].
    /// </summary>
    private T[] getApproximateClassOfWaveLv<T>(List<T> list, ushort wave_lv) where T : WaveLvBase {
        T lower = null;
        T greater = null;
        foreach(T value in list) {
            if(value.waveLv == wave_lv) {
                lower = value;
                greater = value;
                break;
            } else if(value.waveLv > wave_lv) {
                greater = value;
                break;
            }
            // Reached only when this entry is below wave_lv, so lower ends as the last entry
            // before the first greater one.
            lower = value;
        }
        T[] result = { lower, greater };
        return result;
    }

    #endregion

    /// <summary>
    /// パネルから取得したバフ効果をアップ処理
    /// </summary>
    /// <param name="kind">アップグレードする武器</param>
    /// <param name="type">アップグレードするパラメータ</param>
    /// <param name="rate">アップグレード比</param>
    public void upgradeStatusInPanel(byte kind, byte type, float rate, bool suspension = false) {
        // Kinds 0 and 1 are weapon upgrades passed to WeaponParamManage with the kind itself. Kind
        // 2 upgrades the car. Any other kind is ignored.
        switch(kind) {
            case 0:
            case 1: 
                Singleton<WeaponParamManage>.GetInstance().upgradeWeaponStatus(kind, type, rate);
                break;

            case 2:
                // When saved panels are replayed on resume, car upgrades stop here, while weapon
                // upgrades above are still reapplied.
                if(suspension) { return; }//再開の時にしない

                Singleton<CarData>.GetInstance().upgradeCarStatus(type, rate);
                // Passes the car hp as it stands after the upgrade to recoveryHp, cast from
                // CarData's value to uint.
                _playerMove.recoveryHp((uint)Singleton<CarData>.GetInstance().getHp());

            break;
        }
    }

    /// <summary>
    /// 中断データに保存されたバフ効果をアップ処理
    /// </summary>
    public void upgradeStatusInSuspensionData() {
        // _suspensionData must have been set by loadSuspensionData before this runs. With no saved
        // panel key selectPanel stays null and nothing is applied; otherwise each panel is
        // replayed in saved order with suspension true.
        if(_suspensionData.selectPanel != null) {
            int end = _suspensionData.selectPanel.Length;
            for(int i = 0; i < end; i++) {
                byte kind = _suspensionData.selectPanel[i].weapon;
                byte type = _suspensionData.selectPanel[i].paramType;
                float rate = _suspensionData.selectPanel[i].upRate;
                upgradeStatusInPanel(kind, type, rate, true);
            }
        }
    }

    #region バトル中断

    /// <summary>
    /// 報酬シーンへ渡す元データ設定
    /// </summary>
    public void setSuspensionRewardData() {
        // Needs loadSuspensionData first. The dictionaries passed here are null when their save
        // keys were missing.
        SingletonMonoBehaviour<RewardManage>.GetInstance().setSuspensionData(
            _suspensionData.score,
            _suspensionData.gold,
            _suspensionData.killDic,
            _suspensionData.scoreDic,
            _suspensionData.dropDic,
            _suspensionData.endFeverFlg
        );
    }

    public void saveDelete() {
        // Deletes every key the save methods write, then resets the wave in UserData. Removing
        // BATTLE_SUSPENSION_INFO is what makes isSuspension return false afterwards.
        PlayerPrefs.DeleteKey("BATTLE_SUSPENSION_INFO");
        PlayerPrefs.DeleteKey("BATLLE_SCORE");
        PlayerPrefs.DeleteKey("BATLLE_GOLD");
        PlayerPrefs.DeleteKey("BATLLE_OBJECT");
        PlayerPrefs.DeleteKey("BATLLE_DROP");
        PlayerPrefs.DeleteKey("BATLLE_FEVER");
        PlayerPrefs.DeleteKey("BATLLE_TURNING_POINT");
        PlayerPrefs.DeleteKey("BATLLE_SELECT_PANEL");
        PlayerPrefs.DeleteKey("BATLLE_CAR_HP");
        PlayerPrefs.DeleteKey("GOLD_BOOST");
        PlayerPrefs.Save();
        
        Singleton<UserData>.GetInstance().resetWave();
    }

    /// <summary>
    /// タイトルにてバトル再開のための記録を保存
    /// </summary>
    public void saveDefaultInfo() {
        UserData user = Singleton<UserData>.GetInstance();
        CarData car = Singleton<CarData>.GetInstance();
        RewardManage reward = SingletonMonoBehaviour<RewardManage>.GetInstance();

        string scor_kill = reward.getKillAndScoreSaveInfo();
        string drop = reward.getDropSaveInfo();

        System.Text.StringBuilder info = new System.Text.StringBuilder();
        // Builds six comma-separated fields in the order parseInfo reads them: game level, wave,
        // car id, final-point flag, return-mode flag and end code. For example, level 2, wave 5,
        // car 3, not final, returning and end code 0 give "2,5,3,0,1,0".
        info.Append(user.SelectGameLv + ",");
        info.Append(user.Wave + ",");
        info.Append(user.getSelectCarID() + ",");
        info.Append((Singleton<WaveData>.GetInstance().isFinalPoint() ? 1 : 0) + ",");
        info.Append((gameMode == GameMode.Return ? 1 : 0) + ",");
        // The last field has no trailing comma, and endCode is narrowed to byte to match
        // Byte.Parse on load. This needs setBattleResultManage to have run.
        info.Append((byte)_battleResultManage.endCode);

        string battle_suspension_info = info.ToString();

        PlayerPrefs.SetString("BATTLE_SUSPENSION_INFO", battle_suspension_info);
        // SuspensionData reads score, gold and hp back with GetLong and narrows score and hp to
        // uint.
        PlayerPrefs.SetLong("BATLLE_SCORE", reward.getScore());
        PlayerPrefs.SetLong("BATLLE_GOLD", reward.getGold());
        PlayerPrefs.SetString("BATLLE_OBJECT", scor_kill);
        PlayerPrefs.SetString("BATLLE_DROP", drop);
        PlayerPrefs.SetLong("BATLLE_CAR_HP", car.getHp());

        // Stores or removes the turning-point key to match _waveTurningPointInfo at this moment.
        // Fever info and selected panels are written by their own methods, not here.
        saveTurningPointInfo();

        DebugLogger.Log("==================================================");
        DebugLogger.Log("  PlayerPrefs Save");
        DebugLogger.Log("==================================================");
        DebugLogger.Log("BATTLE_SUSPENSION_INFO : " + battle_suspension_info);
        DebugLogger.Log("BATLLE_SCORE : " + reward.getScore());
        DebugLogger.Log("BATLLE_GOLD : " + reward.getGold());
        DebugLogger.Log("BATLLE_OBJECT : " + scor_kill);
        DebugLogger.Log("BATLLE_DROP : " + drop);
        DebugLogger.Log("BATLLE_CAR_HP : " + car.getHp());
        DebugLogger.Log("==================================================");
        // Flushes every key set above, including the turning-point key, to storage.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// フィーバー情報をセーブする
    /// </summary>
    public void saveFeverInfo() {
        // Stored as "type,flag", where the flag is 1 only when a FeverIconManage is registered and
        // reports the fever ended. parseFever reads it back into feverType and endFeverFlg.
        byte feverType = Singleton<lm_fever>.GetInstance().feverType;
        int continueNone = 0;
        if(_feverIconManage != null && _feverIconManage.isEndFever()) {
            continueNone = 1;
        }
        PlayerPrefs.SetString("BATLLE_FEVER", feverType + "," + continueNone);
    }

    /// <summary>
    /// 武器強化ポイント情報をセーブする
    /// </summary>
    public void saveTurningPointInfo() {
        // A null info removes the key, so a resumed battle cannot read offers left over from an
        // earlier save.
        if(_waveTurningPointInfo == null) {
            PlayerPrefs.DeleteKey("BATLLE_TURNING_POINT");
        } else {
            PlayerPrefs.SetString("BATLLE_TURNING_POINT", _waveTurningPointInfo.getSaveInfo());
        }
    }

    /// <summary>
    /// 選択したパネル情報を保存する
    /// </summary>
    /// <param name="weapon">武器</param>
    /// <param name="param_type">パラメータ</param>
    /// <param name="up_rate">アップグレード比</param>
    public void saveSelectPanelInfo(byte weapon, byte param_type, float up_rate) {

        string save = string.Empty;
        // Each call appends one weapon, param and rate triple to the stored string. With "0,1,0.1"
        // stored, a call with 2, 3 and 0.25 stores "0,1,0.1,2,3,0.25", which parseSelectPanel
        // splits back into triples.
        if(PlayerPrefs.HasKey("BATLLE_SELECT_PANEL")) {
            save = PlayerPrefs.GetString("BATLLE_SELECT_PANEL");
            save += ",";//今までの***,形式で保管する
        }

        System.Text.StringBuilder info = new System.Text.StringBuilder();
        info.Append(weapon + ",");
        info.Append(param_type + ",");
        // The float is written with the invariant culture. float.Parse in
        // parseSelectPanel must read it back under the same culture.
        info.Append(up_rate.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");

        string select = info.ToString();
        select = select.Remove(select.Length - 1);//最後の ',' 削除

        PlayerPrefs.SetString("BATLLE_SELECT_PANEL", save + select);
    }

    public void deleteTurningPoint() {
        PlayerPrefs.DeleteKey("BATLLE_TURNING_POINT");
    }

    /// <summary>
    /// 中断データがあるか？
    /// </summary>
    /// <returns>True:あり False:なし</returns>
    public bool isSuspension() {
        // Only the main info key is checked. The other keys may be absent, and SuspensionData then
        // leaves those fields at their defaults.
        if(PlayerPrefs.HasKey("BATTLE_SUSPENSION_INFO")) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 中断したゲームデータを取得
    /// </summary>
    public SuspensionData loadSuspensionData() {
        // Each call parses PlayerPrefs afresh and replaces the instance that getSuspensionData and
        // upgradeStatusInSuspensionData use.
        _suspensionData = new SuspensionData();
        return _suspensionData;
    }

    /// <summary>
    /// 中断したデータを取得
    /// </summary>
    public SuspensionData getSuspensionData() {
        // Returns null until loadSuspensionData has run.
        return _suspensionData;
    }

    #endregion

    /// <summary>
    /// Shared base that gives table rows a waveLv, set by the WaveLvEnemyInfo and
    /// WaveTurningPointInfo constructors; getApproximateClassOfWaveLv compares on it.
    /// </summary>
    [Serializable]
    public class WaveLvBase {
        public ushort waveLv { get; protected set; }
    }
    public class WaveLvEnemyInfo : WaveLvBase{
        /// <summary>
        /// Reads one spawn row and rolls, during construction, whether this spawn drops something.
        /// The chosen id goes into dropId, or -1 for no drop.
        /// </summary>
        public WaveLvEnemyInfo(DataRow dr) {
            no = Convert.ToUInt16(dr["no"]);
            mileage = Convert.ToUInt16(dr["mileage"]);
            fever_type = Convert.ToByte(dr["fever_type"]);
            waveLv = Convert.ToUInt16(dr["wave_lv"]);
            popWait = Convert.ToUInt16(dr["pop_wait"]);
            popRate = Convert.ToUInt16(dr["pop_rate"]);
            popNum = Convert.ToUInt16(dr["pop_num"]);
            popDelay = Convert.ToUInt16(dr["pop_delay"]);
            // Position and range columns are divided by 10000: a pop_x of 12500 becomes 1.25 and
            // -5000 becomes -0.5.
            popX = Convert.ToInt32(dr["pop_x"]) * 0.01f * 0.01f;
            popY = Convert.ToInt32(dr["pop_y"]) * 0.01f * 0.01f;
            popRange = Convert.ToUInt16(dr["pop_range"]) * 0.01f * 0.01f;
            objectId = Convert.ToUInt32(dr["object_id"]);
            ai = Convert.ToUInt16(dr["ai"]);
            needKill = Convert.ToByte(dr["need_kill"]);
            dropRate = Convert.ToUInt16(dr["drop_rate"]);
            dropInfo = Convert.ToString(dr["drop_info"]);
            // Drops the last three digits of the object id, so 12345 gives 12.
            objectType = (ushort)Mathf.FloorToInt((float)objectId * 0.001f);
            //DropIDの取得
            dropId = -1;
            int rand = UnityEngine.Random.Range(0, 10000);
            // dropRate is a chance out of 10000: 2500 drops in 25% of rolls, 0 never, and 10000 or
            // more always.
            if(rand < dropRate) {
                // drop_info holds "id,weight" entries separated by "|", and one is picked with
                // probability weight over total. For "5,30|7,70" the roll runs 0 to 99: below 30
                // picks 5, otherwise 7.
                string[] splitInfo = dropInfo.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
                int splitEnd = splitInfo.Length;
                ushort[] dropIds = new ushort[splitEnd];
                ushort[] rates = new ushort[splitEnd];
                int totalRate = 0;
                for(int i = 0; i < splitEnd; ++i) {
                    string[] info = splitInfo[i].Split(',');
                    dropIds[i] = ushort.Parse(info[0]);
                    rates[i] = ushort.Parse(info[1]);
                    totalRate += rates[i];
                }
                // Random.Range with int bounds excludes the upper bound, so with a positive total
                // the roll always falls inside one weight band.
                rand = UnityEngine.Random.Range(0, totalRate);
                int totalTemp = 0;
                for(int i = 0; i < splitEnd; ++i) {
                    totalTemp += rates[i];
                    if(rand < totalTemp) {
                        dropId = dropIds[i];
                        break;
                    }
                }
            }
        }

        public ushort no { get; private set; }
        public ushort mileage { get; private set; }
        public byte fever_type { get; private set; }
        public ushort popWait { get; private set; }
        public ushort popRate { get; private set; }
        public ushort popNum { get; private set; }
        public ushort popDelay { get; private set; }
        public float popX { get; private set; }
        public float popY { get; private set; }
        public float popRange { get; private set; }
        public uint objectId { get; private set; }
        public ushort ai { get; private set; }
        public byte needKill { get; private set; }
        public ushort dropRate { get; private set; }
        public string dropInfo { get; private set; }
        public ushort objectType { get; private set; }
        public int dropId { get; private set; }
    }

    /// <summary>
    /// ウェーブ進行による武器強化ポイントの出現パネル情報
    /// </summary>
    public class WaveTurningPointInfo : WaveLvBase {
        /// <summary>
        /// Reads a row whose panel_info lists candidates as "weapon,param,rate,weight" separated by
        /// "|". It then draws three distinct candidates, weighted by the fourth field.
        /// </summary>
        public WaveTurningPointInfo(DataRow dr) {
            waveLv = Convert.ToUInt16(dr["wave_lv"]);
            panel_info = Convert.ToString(dr["panel_info"]);

            string[] splitInfo = panel_info.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
            int splitCount = splitInfo.Length;
            List<string> splitTemp = new List<string>();
            splitTemp.AddRange(splitInfo);

            List<ushort> rate = new List<ushort>();
            int totalRate = 0;

            for(int i = 0; i < splitCount; ++i) {
                string[] info = splitInfo[i].Split(',');
                rate.Add(ushort.Parse(info[3]));
                totalRate += rate[i];
            }

            // There are always three offers, indexed 0 to 2, which getSaveInfo and
            // parseTurningPoint also assume.
            weapon = new byte[3];
            param_type = new byte[3];
            up_rate = new float[3];

            for(int select = 0; select < 3; ++select) {
                // Each draw removes the winner's weight, rate entry and candidate text, so no
                // candidate is drawn twice. With weights 50, 30 and 20, a first roll of 60 passes
                // 50 and falls below 80, taking the second candidate; the next draw rolls 0 to 69
                // over the remaining 50 and 20.
                int rand = UnityEngine.Random.Range(0, totalRate);
                int totalTemp = 0;
                for(int i = 0; i < splitCount; ++i) {
                    totalTemp += rate[i];
                    if(rand < totalTemp) {
                        string[] info = splitTemp[i].Split(',');
                        weapon[select] = byte.Parse(info[0]);
                        param_type[select] = byte.Parse(info[1]);
                        // The rate column is divided by 10000, so 1500 becomes 0.15.
                        up_rate[select] = ushort.Parse(info[2]) * 0.0001f;
                        totalRate -= rate[i];	 //抽選活かす
                        rate.RemoveAt(i);//抽選回数から省く
                        splitTemp.RemoveAt(i);
                        splitCount--;
                        break;
                    }
                }
            }
        }

        public string panel_info { get; private set; }

        public byte[] weapon { get; private set; }
        public byte[] param_type { get; private set; }
        public float[] up_rate { get; private set; }

        /// <summary>
        /// Writes all three offers as nine comma-separated values using the invariant culture, such
        /// as "0,1,0.15,1,2,0.2,2,0,0.1". parseTurningPoint reads them back in the same order.
        /// </summary>
        public string getSaveInfo() {
            System.Text.StringBuilder info = new System.Text.StringBuilder();
            for(int i = 0; i < 3; ++i) {
                info.Append(weapon[i] + ",");
                info.Append(param_type[i] + ",");
                info.Append(up_rate[i].ToString(System.Globalization.CultureInfo.InvariantCulture) + ",");
            }
            string save = info.ToString();
            save = save.Remove(save.Length - 1);
            return save;
        }
        /// <summary>
        /// Formats one offer as "weapon,param,rate"; index must be 0 to 2.
        /// </summary>
        public string getSaveInfo(int index) {
            System.Text.StringBuilder info = new System.Text.StringBuilder();
            info.Append(weapon[index] + ",");
            info.Append(param_type[index] + ",");
            info.Append(up_rate[index] + ",");
            string save = info.ToString();
            save = save.Remove(save.Length - 1);
            return save;
        }
    }

    [Serializable]
    public class WaveLvEnemyStatus : WaveLvBase{
        /// <summary>
        /// Builds an enemy's stats from an object status row. Table values are exposed read-only,
        /// while the public fields below hold per-enemy state that starts from them, such as hp
        /// from hp_max and speed from speed_base.
        /// </summary>
        public WaveLvEnemyStatus(DataRow dr) {
            attribute_rate = new Dictionary<byte, float>();

            id = Convert.ToUInt32(dr["id"]);
            name = Convert.ToString(dr["name"]);
            info = Convert.ToString(dr["info"]);
            hp_max = Convert.ToUInt32(dr["hp"]);
            power = Convert.ToUInt16(dr["power"]);
            bomb_type = Convert.ToByte(dr["bomb_type"]);
            bomb_wait = Convert.ToByte(dr["bomb_wait"]);
            // These two columns are divided by 10000 and shake by 100: a bomb_range of 5000 gives
            // 0.5 and a shake of 150 gives 1.5.
            bomb_image_rate = Convert.ToUInt16(dr["bomb_image_rate"]) * 0.01f * 0.01f;
            bomb_range = Convert.ToUInt16(dr["bomb_range"]) * 0.01f * 0.01f;
            shake = Convert.ToUInt16(dr["shake"]) * 0.01f;
            knock_back = Convert.ToUInt16(dr["knock_back"]);
            knock_back_impact = Convert.ToUInt16(dr["knock_back_impact"]) * 0.0001f;//cm -> size
            speed_base = Convert.ToUInt16(dr["speed"]) * 0.01f * 0.01f;//cm -> size
            reward_type = Convert.ToByte(dr["reward_type"]);
            reward_num = Convert.ToUInt32(dr["reward_num"]);
            score = Convert.ToUInt32(dr["score"]);
            attribute_info = Convert.ToString(dr["attribute_info"]);
            object_collider = Convert.ToByte(dr["object_collider"]);
            
            // Both values are derived from the id: image_id keeps the last four digits and type
            // drops the last three, so id 1234567 gives image_id 4567 and type 1234.
            image_id = (uint)Mathf.FloorToInt((float)id % 10000f);           
            type = (ushort)Mathf.FloorToInt((float)id * 0.001f);
            hp = hp_max;
            speed = speed_base;
            // These three flags come from Common.getDigitValue applied to the id with positions 4,
            // 3 and 6.
            entryAnimFlg = Common.getDigitValue(id, 4) == 0 ? true : false;
            deadImageNo = Common.getDigitValue(id, 3);
            posFleez = Common.getDigitValue(id, 6) == 0 ? true : false;


            //属性毎の攻撃力上昇値
            string[] atrInfo = attribute_info.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
            // attribute_info lists "attr,rate" pairs separated by "|", with rates divided by
            // 10000, so "1,15000" maps attribute 1 to 1.5. A repeated attribute makes
            // Dictionary.Add throw.
            foreach(string info in atrInfo) {
                string[] values = info.Split(',');
                byte atr = byte.Parse(values[0]);
                float rate = ushort.Parse(values[1]) * 0.01f * 0.01f;
                attribute_rate.Add(atr, rate);
            }
        }

        /// <summary>
        /// コピーコンストラクタ
        /// </summary>
        public WaveLvEnemyStatus(WaveLvEnemyStatus base_param) {
            // Copies every stat, including the current hp, size, speed and ai fields, so a copy
            // made mid-battle carries the source's current hp rather than hp_max.
            id = base_param.id;
            name = base_param.name;
            info = base_param.info;
            hp_max = base_param.hp_max;
            power = base_param.power;//効果量
            bomb_type = base_param.bomb_type;//効果形式
            bomb_wait = base_param.bomb_wait;
            bomb_image_rate = base_param.bomb_image_rate;
            bomb_range = base_param.bomb_range;
            shake = base_param.shake;
            knock_back = base_param.knock_back;
            knock_back_impact = base_param.knock_back_impact;
            speed_base = base_param.speed_base;
            reward_type = base_param.reward_type;
            reward_num = base_param.reward_num;
            score = base_param.score;
            attribute_info = base_param.attribute_info;
            object_collider = base_param.object_collider;

            //ディクショナリはディープコピー
            attribute_rate = new Dictionary<byte, float>(base_param.attribute_rate);

            image_id = base_param.image_id;
            type = base_param.type;
            hp = base_param.hp;
            size = base_param.size;
            speed = base_param.speed;
            ai = base_param.ai;
            aiType = base_param.aiType;
            aiNo = base_param.aiNo;
            need_kill = base_param.need_kill;
            drop_id = base_param.drop_id;
            entryAnimFlg = base_param.entryAnimFlg;
            deadImageNo = base_param.deadImageNo;
            posFleez = base_param.posFleez;
        }

        public uint id { get; private set; }
        public string name { get; private set; }
        public string info { get; private set; }
        public uint hp_max { get; private set; }
        public ushort power { get; private set; }
        public byte bomb_type { get; private set; }
        public byte bomb_wait { get; private set; }
        public float bomb_image_rate { get; private set; }
        public float bomb_range { get; private set; }
        public float shake { get; private set; }
        public ushort knock_back { get; private set; }
        public float knock_back_impact { get; private set; }
        public float speed_base { get; private set; }
        public byte reward_type { get; private set; }
        public uint reward_num { get; private set; }
        public uint score { get; private set; }
        public string attribute_info { get; private set; }
        public byte object_collider { get; private set; }
        public Dictionary<byte, float> attribute_rate { get; private set; }
        public uint image_id { get; private set; }
        

        /// <summary>
        /// Public mutable fields hold state that changes per spawned enemy, unlike the read-only
        /// table values above; size starts at 1.
        /// </summary>
        public ushort type;
        public uint hp;
        public float size = 1.0f;
        public float speed;
        public ushort ai;
        public byte aiType;
        public ushort aiNo;
        public bool need_kill;
        public int drop_id;
        public bool entryAnimFlg;
        public byte deadImageNo;
        public bool posFleez;

        ~WaveLvEnemyStatus() {
            attribute_rate = null;
        }

        /// <summary>
        /// 渡した属性から攻撃力を計算
        /// </summary>
        /// <returns>計算後の攻撃力</returns>
        /// <param name="power">被ダメージ</param>
        /// <param name="attr">対象の属性</param>
        public long getDamageAttributeCalculation(long power, byte attr) {
            // Starts from 1, multiplies by the attribute's rate when one is listed, then rounds.
            // Power 200 with a rate of 1.5 gives 300, and an unlisted attribute leaves 200
            // unchanged.
            float rate = 1.0f;
            if(attribute_rate.ContainsKey(attr)) {
                rate *= attribute_rate[attr];
            }
            power = Mathf.RoundToInt(power * rate);

            return power;
        }
    }

    /// <summary>
    /// 中断ゲーム情報
    /// </summary>
    public class SuspensionData {
        public byte gameLv;//使われない
        public ushort wave;
        public int carId;
        public bool finalPoint;
        public bool returnMode;
        public byte endCode;

        public uint score;
        public long gold;
        public Dictionary<uint, int> killDic;
        public Dictionary<uint, long> scoreDic;

        public Dictionary<int, int> dropDic;

        public byte feverType;
        public bool endFeverFlg;

        /// <summary>
        /// turningPoint holds the three stored offers, and selectPanel holds every chosen panel in
        /// the order it was saved.
        /// </summary>
        public TurningPointInfo[] turningPoint;
        public TurningPointInfo[] selectPanel;

        public uint hp;

        /// <summary>
        /// Because this is a struct, array elements start zeroed and the parse methods fill their
        /// fields in place.
        /// </summary>
        public struct TurningPointInfo {
            public byte weapon;
            public byte paramType;
            public float upRate;
        }

        public SuspensionData() {
            // Without the main info key every field keeps its default: numbers are 0, flags false,
            // and the dictionaries and arrays null.
            if(!PlayerPrefs.HasKey("BATTLE_SUSPENSION_INFO")) {
                return;
            }

            DebugLogger.Log("==================================================");
            DebugLogger.Log("  PlayerPrefs load");
            DebugLogger.Log("==================================================");
            DebugLogger.Log("BATTLE_SUSPENSION_INFO : " + PlayerPrefs.GetString("BATTLE_SUSPENSION_INFO"));
            DebugLogger.Log("BATLLE_SCORE : " + PlayerPrefs.GetLong("BATLLE_SCORE"));
            DebugLogger.Log("BATLLE_GOLD : " + PlayerPrefs.GetLong("BATLLE_GOLD"));
            DebugLogger.Log("BATLLE_OBJECT : " + PlayerPrefs.GetString("BATLLE_OBJECT"));
            DebugLogger.Log("BATLLE_DROP : " + PlayerPrefs.GetString("BATLLE_DROP"));
            DebugLogger.Log("BATLLE_CAR_HP : " + PlayerPrefs.GetLong("BATLLE_CAR_HP"));
            DebugLogger.Log("==================================================");
            //中断時のウェーブ情報
            parseInfo();
            //中断時のスコア情報
            parseScore();
            //中断時の金情報
            parseGold();
            //中断時のキル情報
            parseObject();
            //中断時のドロップ情報
            parseDrop();
            //中断時のフィーバー情報
            parseFever();
            //中断時の性能ポイント情報
            parseTurningPoint();
            //スロットで獲得したバフ効果パネル情報
            parseSelectPanel();
            //戦車体力情報
            parseHp();
        }

        private void parseInfo() {
            string battle_suspension_info = PlayerPrefs.GetString("BATTLE_SUSPENSION_INFO");
            // Expects the six fields saveDefaultInfo writes, in that order; the flag fields treat
            // any nonzero value as true.
            string[] splitInfo = battle_suspension_info.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            gameLv = Byte.Parse(splitInfo[i++]);
            wave = UInt16.Parse(splitInfo[i++]);
            carId = Int32.Parse(splitInfo[i++]);
            finalPoint = Byte.Parse(splitInfo[i++]) == 0 ? false : true;
            returnMode = Byte.Parse(splitInfo[i++]) == 0 ? false : true;
            endCode = Byte.Parse(splitInfo[i++]);
        }

        private void parseScore() {
            if(!PlayerPrefs.HasKey("BATLLE_SCORE")) {
                return;
            }
            score = (uint)PlayerPrefs.GetLong("BATLLE_SCORE");
        }

        private void parseGold() {
            if(!PlayerPrefs.HasKey("BATLLE_GOLD")) {
                return;
            }
            gold = PlayerPrefs.GetLong("BATLLE_GOLD");
        }

        private void parseObject() {
            if(!PlayerPrefs.HasKey("BATLLE_OBJECT")) {
                return;
            }
            // BATLLE_OBJECT is read as triples of object id, kill count and score, filling two
            // dictionaries keyed by the same id. An id repeated in the string makes Dictionary.Add
            // throw.
            killDic = new Dictionary<uint, int>();
            scoreDic = new Dictionary<uint, long>();
            string batlle_object_num = PlayerPrefs.GetString("BATLLE_OBJECT");
            string[] splitInfo = batlle_object_num.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            int splitEnd = splitInfo.Length;
            int i = 0;
            while(i < splitEnd) {
                uint objId = uint.Parse(splitInfo[i++]);
                int num = int.Parse(splitInfo[i++]);
                long score = long.Parse(splitInfo[i++]);
                killDic.Add(objId, num);
                scoreDic.Add(objId, score);
            }
        }
        private void parseDrop() {
            if(!PlayerPrefs.HasKey("BATLLE_DROP")) {
                return;
            }
            // BATLLE_DROP is read as pairs of drop id and count, keyed by drop id.
            dropDic = new Dictionary<int, int>();
            string batlle_drop = PlayerPrefs.GetString("BATLLE_DROP");
            string[] splitInfo = batlle_drop.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            int splitEnd = splitInfo.Length;
            int i = 0;
            while(i < splitEnd) {
                int DropId = int.Parse(splitInfo[i++]);
                int num = int.Parse(splitInfo[i++]);
                dropDic.Add(DropId, num);
            }
        }

        private void parseFever() {
            if(!PlayerPrefs.HasKey("BATLLE_FEVER")) {
                return;
            }
            string batlle_fever = PlayerPrefs.GetString("BATLLE_FEVER");

            // Two fields, fever type then ended flag, as saveFeverInfo writes them.
            string[] splitInfo = batlle_fever.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);

            int splitCount = 0;
            feverType = byte.Parse(splitInfo[splitCount++]);
            endFeverFlg = byte.Parse(splitInfo[splitCount++]) == 0 ? false : true;
        }

        private void parseTurningPoint() {
            if(!PlayerPrefs.HasKey("BATLLE_TURNING_POINT")) {
                return;
            }
            string batlle_turning_point = PlayerPrefs.GetString("BATLLE_TURNING_POINT");

            string[] splitInfo = batlle_turning_point.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            int splitEnd = splitInfo.Length;
            // Sized for the three offers getSaveInfo writes, with rates parsed under the invariant
            // culture to match how they were written.
            turningPoint = new TurningPointInfo[3];
            int i = 0, index = 0;
            while(i < splitEnd) {
                turningPoint[index].weapon = byte.Parse(splitInfo[i++]);
                turningPoint[index].paramType = byte.Parse(splitInfo[i++]);
                turningPoint[index].upRate = float.Parse(splitInfo[i++], System.Globalization.CultureInfo.InvariantCulture);
                index++;
            }
        }

        private void parseSelectPanel() {
            if(!PlayerPrefs.HasKey("BATLLE_SELECT_PANEL")) {
                return;
            }
            string batlle_select_panel = PlayerPrefs.GetString("BATLLE_SELECT_PANEL");

            string[] splitInfo = batlle_select_panel.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
            int splitEnd = splitInfo.Length;
            // Sized at three values per panel, so nine stored values give three panels.
            selectPanel = new TurningPointInfo[splitEnd / 3];
            int i = 0, index = 0;
            while(i < splitEnd) {
                selectPanel[index].weapon = byte.Parse(splitInfo[i++]);
                selectPanel[index].paramType = byte.Parse(splitInfo[i++]);
                selectPanel[index].upRate = float.Parse(splitInfo[i++], System.Globalization.CultureInfo.InvariantCulture);
                index++;
            }
        }

        private void parseHp() {
            if(!PlayerPrefs.HasKey("BATLLE_CAR_HP")) {
                return;
            }
            // The stored long is narrowed to uint.
            hp = (uint)PlayerPrefs.GetLong("BATLLE_CAR_HP");
        }
    }
}
