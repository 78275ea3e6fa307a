/*
 * Runs the battle scene from loading to the end of the run. StartScene gathers the scene objects
 * and starts a local database check. Its callback, checkEndCb, starts getSceneData, which waits
 * for user data, reads any saved mid-run data, fills the data singletons and queues sound and
 * image requests. checkLoadAllEnd then polls until everything has loaded and calls
 * loadAllEndSetting to build the scene and start play. At a turning point, settingTurningPoint
 * builds the choice buttons and onButtonSelect takes the single choice. settingReturn and
 * startReturn set the flags that Update reads each frame to fade in and count down the remaining
 * distance until the GOAL result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine.UI;


//=================================================
//概要:バトルシーン管理
//=================================================
public class BattleManage : MonoBehaviourCustom {
	//バトル背景
	[SerializeField]
	private	SpriteRenderer	_bgSprite;
	//デッドエンド時背景
	[SerializeField]
	private	SpriteRenderer	_bgDeadEndSprite;
	//帰りの走行距離情報
	[SerializeField]
	private	CanvasGroup		_remainingDistanceGroup;
	//ペナルティ情報
	[SerializeField]
	private	CanvasGroup		_penaltyGroup;

	//バトルデータ
	private	BattleData			_battleData;
	//武器管理
	private	WeaponManage		_weaponManage;
	//敵管理
	private	EnemyManage			_enemyManage;
	//バトルタイム管理
	private	BattleTimeManage	_battleTimeManage;
	//プレイヤー移動
	private	PlayerMove			_playerMove;
	//ターンポイント選択ボタンリスト
	private	List<TurningButton>	_turningButtonList;
	//選択ボタン番号
	private	int					_selectTurningButtonNo;
	//帰りのフラグ
	private	bool				_settingReturnFlg;
	/// <summary>
	/// Set only by startReturn. While it is true, Update counts down the distance, and the fade-in
	/// branch driven by _settingReturnFlg (set in settingReturn) no longer runs, because Update
	/// checks this flag first.
	/// </summary>
	private	bool				_startReturnFlg;

	//現在の距離
	private	float				_mileage;
	/// <summary>
	/// Filled by settingReturn from WaveData and lowered every frame in Update. It is clamped at 0,
	/// which ends the run and also stops Update's counting branch, since that branch needs a value
	/// above 0.
	/// </summary>
	private	float				_remainingDistanceValue;
	/// <summary>
	/// Stays null until settingReturn creates it. Update checks it for null, so no distance is
	/// counted before the return setup has run.
	/// </summary>
	private	UnityEngine.UI.Text	_remainingDistanceText;
	/// <summary>
	/// Frame counter for enemy spawns while returning. It is reset in settingReturn and incremented
	/// before the check, so it runs 1..31 and popEnemy fires on every 31st frame.
	/// </summary>
	private	byte				_popWait;
	/// <summary>
	/// Alpha of the remaining-distance group. settingReturn sets it to 0 and Update adds 0.25 per
	/// frame, so it reaches 1 after four frames.
	/// </summary>
	private	float				_distanceAlpha;

	//ファイナル宝
	private	SpriteRenderer	_finalTreasure;
	/// <summary>
	/// _finalTreasure and this particle system are created only in the final-point branch of
	/// settingTurningPoint. Only onButtonSelect's final branch and fadeOutFinalTreasure use them.
	/// </summary>
	private	ParticleSystem	_treasureEff;

	//途中データ
	private	BattleData.SuspensionData	_suspensionData;

	//武器毎の画像リスト
	private	Dictionary<string, Vector2>	_eachWeaponImageList = new Dictionary<string, Vector2>();

	//=================================================
	//開始処理
	//=================================================
	void Start() {
		startSetting();
		// StartScene runs as a coroutine so it can yield one frame before it registers the
		// managers with BattleData.
		StartCoroutine( StartScene() );
	}
	
	//=================================================
	//更新処理
	//=================================================
	void Update() {
		// The return countdown comes first. The alpha fade-in runs only after settingReturn and
		// before startReturn.
		if( _startReturnFlg == true ) {
			if( _remainingDistanceText != null ) {
				if( _remainingDistanceValue > 0 ) {
					// When the game has stopped, the flag is cleared. The current frame still
					// finishes its step, and later frames stop counting.
					if( _battleData.isGameNow() == false ) {
						_startReturnFlg	= false;
					}
					// The distance is per frame, with no deltaTime, so it depends on frame rate.
					// For example, a speed of 2 gives 9.25 per frame, which is added to the
					// mileage and taken from the remaining distance.
					float	travel = CarData.GetInstance().getSpeed() * 4.625f;
					_mileage				+= travel;
					_remainingDistanceValue	-= travel;
					// On reaching zero, the value is clamped so the text shows 0.00 m. The brake
					// then gets endGameResult as its callback, and all enemies start their death
					// timers. Because the value is now 0, this block does not run again.
					if( _remainingDistanceValue <= 0 ) {
						_remainingDistanceValue	= 0;
						_playerMove.scrollBrake( endGameResult );
						_enemyManage.deadTimerAll();
					}
					// The remaining distance is split into whole and hundredths parts for display,
					// e.g. 12.347 gives wholeMeters = 12 and hundredths = FloorToInt(0.347 * 100) = 34,
					// so the text reads "12.34 m".
					int	wholeMeters = Mathf.FloorToInt( _remainingDistanceValue );
					int	hundredths = Mathf.FloorToInt( (_remainingDistanceValue - wholeMeters) * 100 );
					_remainingDistanceText.text	= wholeMeters + "." + Common.fillZero(hundredths, 2) + " m";
					_popWait++;
					if( _popWait > 30 ) {
						_popWait	= 0;
						// The spawn uses the total mileage travelled, not the remaining distance.
						_enemyManage.popEnemy( _mileage );
					}
				}
			}
		} else if( _settingReturnFlg == true ) {
			// This branch runs after settingReturn. It raises the group's alpha by 0.25 each frame
			// and clamps it at 1.
			if( _distanceAlpha < 1.0f ) {
				_distanceAlpha	+= 0.25f;
				if( _distanceAlpha > 1.0f ) {
					_distanceAlpha	= 1.0f;
				}
				_remainingDistanceGroup.alpha	= _distanceAlpha;
			}
		}
	}
	#region スタートシーン
	//=================================================
	//シーン開始
	//=================================================
	public IEnumerator StartScene()
	{
		// The version check below reports through checkEndCb. All loading after this point depends
		// on that callback.
		_battleData		= BattleData.GetInstance();
		_battleData.setMainCamera();

		//ローカルデータベースチェック
		DataLoaderMgr.GetInstance().setup( this );
		LocalFileManage.GetInstance().setup( this );
		LocalDataBase.GetInstance().setup( this );
		LocalDataBase.GetInstance().checkVersionAndUpdate( checkEndCb );
		// GameObject.Find looks these objects up by name. If one is missing, GetComponent is
		// called on null and throws NullReferenceException.
		_weaponManage	= GameObject.Find( "WeaponManage").GetComponent<WeaponManage>();
		_playerMove		= GameObject.Find( "OwnUnit" ).GetComponent<PlayerMove>();
		//車はシーン上でタグ Unit・当たり判定・剛体を持つ
		_playerMove.tag	= "Unit";
		_playerMove.gameObject.AddComponent<CircleCollider2D>();
		_playerMove.gameObject.AddComponent<Rigidbody2D>().isKinematic	= true;
		GameObject.Find( "Result" ).GetComponent<ResultManage>();
		GameObject.Find( "EnemyManage" ).GetComponent<EnemyManage>();
		GameObject.Find( "FeverIconManage" ).GetComponent<FeverIconManage>();

		// settingTurningPoint adds buttons to this list, and onButtonSelect clears it after a
		// non-final choice.
		_turningButtonList	= new List<TurningButton>();

		//スリープしないようにする
		Screen.sleepTimeout	= SleepTimeout.NeverSleep;

		yield return null;

		//ステージマネージャーを登録
		_battleData.setWeaponManage( _weaponManage );

		//プレイヤーの移動クラスを登録
		_battleData.setPlayerMove( _playerMove );

		//バトルマネージャーを登録
		_battleData.setBattleManage( this );
	}

	//=================================================
	//ローカルデータベースチェックのコールバック
	//=================================================
	private void checkEndCb( LocalDataBase.ResultCode code ) {
		DebugLogger.Log( "ローカルデータベースチェック終了。\ncode：" + code );
		// Only a hash match or a successful download goes on to load the scene; any other code
		// logs an error and runs the load error handling.
		if( code == LocalDataBase.ResultCode.HashMatch ||
			code == LocalDataBase.ResultCode.DownLoadSuccess ) {
			// This path is taken only for the two success codes. getSceneData runs the rest of the
			// load.
			StartCoroutine( getSceneData() );
		} else {
			Debug.LogError( "ローカルデータベースのダウンロードに失敗" );
			// loadError is handed over as the callback that frees all loaded data.
			LoadScene.GetInstance().loadError( loadError );
		}
	}

	//=================================================
	//シーンデータの取得
	//=================================================
	private IEnumerator getSceneData() {
		//ユーザーデータを取得
		UserData.GetInstance().checkGetUserData( this );
		// Polls once per frame until the user data has arrived. The data load below needs it, for
		// example the selected game level.
		while( UserData.GetInstance().isGetData() == false ) {
			yield return null;
		}
		//続きのデータがあるときは読み込む
		if( _battleData.isSuspension() == true ) {
			// A non-null _suspensionData marks a resumed run. accessLocalDB and loadAllEndSetting
			// branch on it.
			_suspensionData	= _battleData.loadSuspensionData();
		}

		//ゲームレベルデータをロード
		GameLvData.GetInstance().loadGameLvData();

		//ローカルDBにアクセス
		accessLocalDB();

		//必要なサウンドデータをロード
		requestSoundLoad();

		//必要な画像をロード
		requestImageLoad();

		// This starts only after the requests above are queued. accessLocalDB has to run before
		// both request methods, because they read the weapon parameters, the selected car and the
		// enemy id list it sets.
		StartCoroutine( checkLoadAllEnd() );
	}
	#endregion

	#region 読み込み処理
	//=================================================
	//読み込みの全てが終わったかチェック
	//=================================================
	private IEnumerator checkLoadAllEnd() {
		// Loading succeeds only when the loader has finished and every audio clip is built. If the
		// loader is done but the audio is not, the loop keeps waiting. The failure check runs only
		// while the loader is unfinished.
		bool	load_end	= false;
		do {
			if( DataLoaderMgr.GetInstance().isLoadingEnd() == true ) {
				if( AudioClipMakeManage.GetInstance().isAllEndCreat() == true ) {
					load_end	= true;
				}
			} else if( DataLoaderMgr.GetInstance().isFailedLoading() == true ) {
				// On failure the coroutine exits without calling endLoading, and the scene is left
				// to LoadScene's error handling.
				LoadScene.GetInstance().loadError( loadError );
				yield break;
			}
			yield return null;
		} while( load_end == false );

		DebugLogger.Log( "全ての読み込みが完了！" );
		
		// Runs once, before the loading screen is closed, so the scene is fully set up when it
		// becomes visible.
		loadAllEndSetting();

		//表示
		LoadScene.GetInstance().endLoading();
	}

	//=================================================
	//全て読み込み後の設定
	//=================================================
	private void loadAllEndSetting() {
		// Both stocks are keyed by the names used in requestImageLoad. settingImage looks images
		// up by those names.
		Dictionary<string, object>	loadSprite	= DataLoaderMgr.GetInstance().getDataStock( DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE );
		Dictionary<string, object>	loadTexture	= DataLoaderMgr.GetInstance().getDataStock( DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE );
		
		//通常サイズ以外のSpriteを登録する
		Dictionary<string, object>	adjustLoadSprite	= StockImageData.GetInstance().setLoadSpriteData( loadSprite );

		//ロードしたTextureを切り出して登録する
		Dictionary<string, object>	adjustLoadTexture	= StockImageData.GetInstance().setLoadTextureData( loadTexture );

		//波テーブル読み込み・設定
		WaveData.GetInstance().setting( this );
		//画像の設定
		settingImage( adjustLoadSprite, adjustLoadTexture);

		//敵管理を取得
		_enemyManage	= _battleData.getEnemyManage();
		//敵管理初期設定
		_enemyManage.setting();

		//武器管理初期設定
		_weaponManage.setting( adjustLoadSprite, adjustLoadTexture );

		//ファイバーフェバ設定
		_battleData.getFeverIconManage().setting();

		//データ破棄設定
		DataLoaderMgr.GetInstance().free();
		// The loaders are freed only after settingImage and the weapon setup have taken what they
		// need from the adjusted dictionaries.
		LocalFileManage.GetInstance().Free();

		//続きの場合プレイヤーＨＰ設定
		if( _suspensionData != null ) {
			// On a resumed run, the saved HP, status upgrades and reward data are restored before
			// play starts.
			_playerMove.setHp( _suspensionData.hp );
			_battleData.upgradeStatusInSuspensionData();
			_battleData.setSuspensionRewardData();
		}

		//不要部分破棄
		GC.Collect();
		// Logs the used heap in MB next to the device's total system memory in MB.
		DebugLogger.Log( "使用メモリ状況：" + (Profiler.usedHeapSize / (1024*1024)) + " / " + SystemInfo.systemMemorySize + " MB");

		//ここからゲーム開始
		_battleTimeManage.startGame();

		//ゲーム開始演出
		int	play_bgm	= AudioBgmType.BATTLE_GO;	//ゲーム曲
		// These default to a new run. Only saved mid-run data can change them.
		bool	isTurningPoint	= false;
		bool	isFinalPoint	= false;
		bool	isReturn		= false;
		byte	endCode			= 0;
		if( _suspensionData != null ) {
			if( _suspensionData.turningPoint != null ) {
				isTurningPoint	= true;
			}
			isFinalPoint	= _suspensionData.finalPoint;
			isReturn		= _suspensionData.returnMode;
			// An endCode of 0 means a normal start. Any other value resumes straight onto the
			// result screen and is cast to ResultManage.ResultCode.
			endCode			= _suspensionData.endCode;
		}
		//通常の開始演出
		if( endCode == 0 ) {
			// The start wipe is told whether the run resumes at a turning point, at the final
			// point, or on the way back.
			WaveData.GetInstance().wipeStartResumeFlg( isTurningPoint, isFinalPoint, isReturn, this );
		//ゲームオーバー時の再開演出
		} else {
			// When resuming after the game has ended, the car is hidden and the result is shown
			// directly.
			_playerMove.gameObject.SetActive( false );
			_battleData.getResultManage().endGame((ResultManage.ResultCode)endCode);
		}
		//リザルト曲
		if( isReturn == true || endCode != 0 ) {
			// The return music plays for a resumed return trip or an ended game. Otherwise the
			// battle music plays.
			play_bgm	= AudioBgmType.BATTLE_RETURN;
		}
		//該当するBGMを再生する
		AudioManage.GetInstance().playBgm( play_bgm );

	}

	//=================================================
	//ＤＢにアクセス
	//=================================================
	private void accessLocalDB() {
		//フィーバー種類をセーブに設定
		//新規の場合
		if( _suspensionData == null ) {
			// A new run picks a fever type and saves it. A resumed run restores the saved fever
			// type and wave instead.
			_battleData.setFeverType();
			_battleData.saveFeverInfo();
		//再開の場合
		} else {
			_battleData.setFeverType( _suspensionData.feverType );
			UserData.GetInstance().changeWave( _suspensionData.wave );
		}

		//テキストデータをセットして保存する
		TextData.GetInstance().saveTextData();

		//オブジェクトスライス情報をセットする
		ObjectImageSliceManage.GetInstance().setSliceData();

		//車情報をセット
		CarData.GetInstance().setSelectCarData();

		//（全ての）武器パラメータをセット
		WeaponParamManage.GetInstance().setParam();

		//ステージの敵キャラクター情報をセットする
		_battleData.setEnemyIdList();
	}

	//=================================================
	//スプレッドシート終了コールバック
	//=================================================
	private void onEndDataBase( bool isSuccess, string sql, List<Dictionary<string,string>> loadingData ) {
		// On success, logs the query and then each row's index and key-value pairs. On failure,
		// nothing happens.
		if( isSuccess == true ) {
			DebugLogger.Log( "MySql Success : " + sql );
			int index	= 0;
			foreach( Dictionary<string,string>istData in loadingData ) {
				DebugLogger.Log( "index : " + index );
				foreach( KeyValuePair<string, string> keyValue in istData ) {
					DebugLogger.Log( "key - Value : " + keyValue.Key + " - " + keyValue.Value );
				}
				index++;
			}
		}
	}
	#endregion
	#region 画像リクエスト
	//=================================================
	//データ画像リクエスト
	//=================================================
	private void requestImageLoad() {
		// These inputs are set earlier by accessLocalDB, so this method must run after it.
		List<WeaponParam>		weaponParamList	= WeaponParamManage.GetInstance().getParam();
		List<uint>				objectIdList	= _battleData.getEnemyIdList();
		byte					select_game_lv	= UserData.GetInstance().SelectGameLv;
		uint					car_id			= CarData.GetInstance().getSelectCarData().car_id;

		//背景画像
		Dictionary<string, string>	spriteUrlList = new Dictionary<string, string>() {
			{ "bg_" + select_game_lv, "load_image/bg/bg" + Common.fillZero(select_game_lv, 3) },
			{ "bg_" + (select_game_lv + 100), "load_image/bg/bg" + Common.fillZero(select_game_lv + 100, 3) },
			{ "wave_wipe", "load_image/bg_eff/wave_wipe" },
			{ "result_bg", "load_image/bg_eff/result_bg" },
			{ "gauge_hp", "battle/ui/gauge/gauge_hp" },
			{ "gauge_hp_frame", "battle/ui/gauge/gauge_hp_frame" },
			{ "ui_back", "load_image/battle_ui_info/ui_back" },
			{ "time_gauge", "load_image/battle_ui_info/time_gauge" },
			{ "pull", "load_image/battle_ui_info/pull" },
			{ "pull_weapon_icon", "load_image/battle_ui_info/pull_weapon_icon" },
			{ "pull_weapon_frame", "load_image/battle_ui_info/pull_weapon_frame" },
			{ "pull_weapon_gauge", "load_image/battle_ui_info/pull_weapon_gauge" },
			{ "pull_target_icon", "load_image/battle_ui_info/pull_target_icon" },
			{ "pull_target_gauge", "load_image/battle_ui_info/pull_target_gauge" },
			{ "pull_target_mark", "load_image/battle_ui_info/pull_target_mark" },
			{ "choice_00", "load_image/battle_ui_info/choice_00" },
			{ "choice_02", "load_image/battle_ui_info/choice_02" },
			{ "choice_10", "load_image/battle_ui_info/choice_10" },
			{ "choice_14", "load_image/battle_ui_info/choice_14" },
			{ "choice_25", "load_image/battle_ui_info/choice_25" },
			{ "wave_window", "load_image/battle_ui_info/wave_window" },
			{ "lockon_target", "load_image/battle_ui_info/lockon_target" },
			{ "wall", "load_image/battle_ui_info/wall" },
			{ "icon_treasure", "battle/ui/icon/icon_treasure00" },
			{ "icon_boost", "common/icon/doubleboost01" },

			{ "drop_0", "load_image/drop/000" },
			{ "drop_1", "load_image/drop/001" },
			{ "drop_2", "load_image/drop/002" },
			{ "drop_3", "load_image/drop/003" },
			{ "drop_4", "load_image/drop/004" },
			{ "drop_5", "load_image/drop/005" },
			{ "drop_100", "load_image/drop/100" },
			{ "drop_101", "load_image/drop/101" },
			{ "drop_102", "load_image/drop/102" },
			{ "drop_103", "load_image/drop/103" },
			{ "drop_20" + select_game_lv, "battle/drop/20" + select_game_lv },

			//車台座の画像
			{ "barrel_" + car_id, "load_image/unit_barrel/barrel" + Common.fillZero(car_id, 7) },
			//自機土台
			{ "player_site", "load_image/battle_ui_info/player_site" },
		};


		//使用される武器
		foreach( WeaponParam param in weaponParamList ) {
			// Weapon keys use the id, and paths use it zero-padded to six digits. Dictionary.Add
			// throws ArgumentException on a key that is already present, so weapon ids here must
			// be distinct.
			spriteUrlList.Add( "weapon_" + param.weapon_id, "load_image/weapon/weapon" + Common.fillZero(param.weapon_id, 6) );
		}

		//使用される敵
		foreach( uint enemyId in objectIdList ) {
			// Enemies that give the same keyNo share one set of three dead images. The check on
			// the _0 key skips sets that are already queued.
			byte keyNo	= Common.getDigitValue( enemyId, 3 );
			//同じ画像ならスキップ
			if( spriteUrlList.ContainsKey( "object_dead" + keyNo + "_0" ) == true ) {
				continue;
			}
			// Queues three images per set, with keys _0 to _2 and paths padded to 00 to 02.
			for( int j=0; j<3; j++ ) {
				spriteUrlList.Add( "object_dead" + keyNo + "_" + j, "load_image/object_dead/dead" + keyNo + "_" + Common.fillZero(j,2) );
			}
		}

		//チュートリアル時のみの画像
		if( select_game_lv == 1 ) {
			// The extra hand image is requested only when the selected game level is 1.
			spriteUrlList.Add( "hand", "load_image/battle_ui_info/hand" );
		}


		Dictionary<string, string>	textureUrlList	= new Dictionary<string, string>() {
			//プレイヤーのテクスチャ
			{ "unit_" + car_id + "_0", "load_image/unit/" + Common.fillZero(car_id, 7) + "_0" },
			{ "unit_" + car_id + "_1", "load_image/unit/" + Common.fillZero(car_id, 7) + "_1" },

			//エフェクト用画像
			{ "texture_coin00",		"load_image/texture/coin00" },
			{ "texture_krkr00",		"load_image/texture/krkr00" },
			{ "texture_hahen00",	"load_image/texture/hahen00" },
			{ "texture_bomb00",		"load_image/texture/bomb00" },
			{ "texture_kemu00",		"load_image/texture/kemu00" },
			{ "texture_kemu01",		"load_image/texture/kemu01" },
			{ "texture_fire00",		"load_image/texture/fire00" },
			{ "texture_cartridge00","load_image/texture/cartridge00" },
			{ "texture_mzlflash00",	"load_image/texture/mzlflash00" },
			{ "texture_thunder00",	"load_image/texture/thunder00" },
			{ "texture_flash00",	"load_image/texture/flash00" },
			{ "texture_slash00",	"load_image/texture/slash00" },

			//背景共通窓
			{ "common_window",		"common/window/slice_window001" },
		};

		foreach( uint enemyId in objectIdList ) {
			// Only the remainder mod 10000 picks the image, and its thousands digit decides the
			// set. For example, 120345 gives 345 and giftType 0, so images _0, _1 and _2 are
			// queued. 11234 gives 1234 and giftType 1, so only _1 and _2 are queued. Integer
			// division on the uint happens before FloorToInt.
			uint		lvAdjustId	= (uint)Mathf.FloorToInt( enemyId % 10000 );
			ushort		giftType	= (ushort)Mathf.FloorToInt( lvAdjustId / 1000 );
			if( giftType == 0 ) {
				textureUrlList.Add( "object_" + lvAdjustId + "_0", "load_image/object/" + Common.fillZero(lvAdjustId, 5) + "_0" );
			}
			// Unlike the sprite loop, nothing guards against repeats here, so two enemy ids with
			// the same remainder make Add throw ArgumentException.
			textureUrlList.Add( "object_" + lvAdjustId + "_1", "load_image/object/" + Common.fillZero(lvAdjustId, 5) + "_1" );
			textureUrlList.Add( "object_" + lvAdjustId + "_2", "load_image/object/" + Common.fillZero(lvAdjustId, 5) + "_2" );
		}

		//画像の一括リクエスト
		//SpriteRenderer用
		foreach( KeyValuePair<string, string> keyValue in spriteUrlList ) {
			// Each sprite is requested with optional extra data, currently only a pivot, from
			// setRequestSpriteAddData. Each completion goes to onEndLoadImage.
			string				url		= Common.GetDataImgServerURL( keyValue.Value );
			Dictionary<string, object>	addData	= setRequestSpriteAddData( keyValue.Key );
			DataLoaderMgr.GetInstance().requestLoad( DataLoaderMgr.EDataType.DATA_TYPE_IMG_SPRITE, keyValue.Key, url, addData, onEndLoadImage );
		}

		//スライスが必要な画像
		foreach( KeyValuePair<string, string> keyValue in textureUrlList ) {
			string				url		= Common.GetDataImgServerURL( keyValue.Value );
			// Textures carry no extra data. settingImage slices them later from the stored
			// Texture2D.
			DataLoaderMgr.GetInstance().requestLoad( DataLoaderMgr.EDataType.DATA_TYPE_IMG_TEXTURE, keyValue.Key, url, null, onEndLoadImage );
		}
	}

	//=================================================
	//個別のSprite追加情報を取得する
	//=================================================
	private Dictionary<string, object> setRequestSpriteAddData( string image_name ) {
		// Returns null for any name not listed, so no pivot entry is passed for those sprites.
		Dictionary<string, object>	addData	= null;
		// The HP gauge's pivot sits on its left edge, at normalised (0, 0.5), so horizontal
		// scaling keeps that edge fixed.
		if( image_name == "gauge_hp" ) {
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.0f, 0.5f) },
			};
		} else if( image_name == "player_site" ) {
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.5f, 0.0f) },
			};
		} else if( image_name == "pull" ) {
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.5f, 0.8f) },
			};
		} else if( image_name == "wall" ) {
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.5f, 1.0f) },
			};
		} else if( image_name == "bg_" + (UserData.GetInstance().SelectGameLv + 100) ) {
			//ゲームレベル100以上のものは親の位置を基準にする（これで手前と奥の背景が同位置になる）
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.5f, 1.0f) },
			};
		} else if( image_name == "hand" ) {
			addData	= new Dictionary<string, object>() {
				{ "pivot", new Vector2(0.5f, 1.0f) },
			};
		}
		return	addData;
	}

	//=================================================
	//サウンドロード
	//=================================================
	private void requestSoundLoad() {
		// Sound loading runs alongside image loading. checkLoadAllEnd waits for both.
		DebugLogger.Log( "requestSoundLoad" );
		//武器パラメータを取得
		List<WeaponParam>	weaponParamList = WeaponParamManage.GetInstance().getParam();

		//武器攻撃音＋武器着弾時音
		Dictionary<int, Dictionary<int, string>>	audioClipData = new Dictionary<int, Dictionary<int, string>>() {
			{ AudioSeType.OBJECT_DEAD, new Dictionary<int, string>() {
				{ 0, "se_object_dead_0" } }
			},
			{ AudioSeType.OBJECT_BOMB, new Dictionary<int, string>() {
				{ 0, "se_object_bomb_0" } }
			},
			{ AudioSeType.WEAPON_SHOT, new Dictionary<int, string>() {
				[(int)weaponParamList[0].type] = "se_weapon_" + weaponParamList[0].type,
				[(int)weaponParamList[1].type] = "se_weapon_" + weaponParamList[1].type }
			},
			{ AudioSeType.BULLET_HIT, new Dictionary<int, string>() {
				[(int)weaponParamList[0].attribute] = "se_hit_" + weaponParamList[0].attribute,
				[(int)weaponParamList[1].attribute] = "se_hit_" + weaponParamList[1].attribute }
			},
			{ AudioSeType.UI, new Dictionary<int, string>() {
				{ AudioSeType.BUTTON_NO, "se_ui_" + 1 } }
			},
			{ AudioSeType.EFFECT, new Dictionary<int, string>() {
				{ 0, "se_effect_1" },
				{ 1, "se_effect_2" },
				{ 2, "se_effect_3" } }
			},
		};
		// The outer key is the sound-effect category and the inner key is a slot number that maps
		// to a clip name. Shot and hit slots are keyed by the type and attribute of the first two
		// weapons, so the list needs at least two entries. Two equal keys leave a single slot,
		// because index initialisers overwrite. Each built clip is passed to entrySeClip.
		AudioClipMakeManage.GetInstance().Create( audioClipData, entrySeClip, this );
	}

	//=================================================
	//サウンドクリップを生成完了
	//=================================================
	public void entrySeClip( int audio_type, int no, AudioClip clip ) {
		DebugLogger.Log( "entrySeClip[" + audio_type + "][" + no + "]" );

		// Registers the clip under the same category and slot, which is how playSe later finds it.
		AudioManage.GetInstance().entrySeClip( audio_type, no, clip );
	}

	//=================================================
	//画像読み込み終了
	//=================================================
	private void onEndLoadImage( bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam ) {
		// Only successful loads are logged. Failures are picked up by checkLoadAllEnd through
		// isFailedLoading.
		if( isSuccess == true ) {
			DebugLogger.Log( "request Success : " + url );
		}
	}
	#endregion
	//=================================================
	//サウンド読み込み終了
	//=================================================
	private void onEndLoadSound( bool isSuccess, DataLoaderMgr.EDataType type, string url, object loadingData, object cbParam ) {
		if( isSuccess == true ) {
		}
	}

	#region ロードエラー
	//=================================================
	//ロードエラー時のデータ破棄
	//=================================================
	private void loadError() {
		//データ破棄設定
		DataLoaderMgr.GetInstance().free();
		// This is the callback given to LoadScene.loadError from both failure points. It frees the
		// loader, the file manager and every singleton that this scene's loading fills.
		LocalFileManage.GetInstance().Free();
		WaveData.GetInstance().Free();
		RewardManage.GetInstance().Free();
		BattleData.GetInstance().Free();
		StockImageData.GetInstance().free();
		WeaponParamManage.GetInstance().Free();
		CarData.GetInstance().Free();
		LocalDataBase.GetInstance().Free();
		DeadObjectManage.GetInstance().Free();
		ObjectImageSliceManage.GetInstance().Free();
	}
	#endregion

	//=================================================
	//画像の設定
	//=================================================
	private void settingImage( Dictionary<string, object>loadSprite, Dictionary<string, object>loadTexture ) {
		// Every lookup below uses the key strings from requestImageLoad. A missing key throws
		// KeyNotFoundException, and the casts expect Sprite for sprite keys and Texture2D for
		// texture keys.
		uint		car_id	= CarData.GetInstance().getSelectCarData().car_id;
		byte		select_game_lv	= UserData.GetInstance().SelectGameLv;

		//ゲームレベルの背景
		_bgSprite.sprite = (Sprite)loadSprite[ "bg_" + select_game_lv ];

		//デッドエンド時の背景
		_bgDeadEndSprite.sprite = (Sprite)loadSprite[ "bg_" + (select_game_lv + 100) ];
		// The dead-end background is shown only at the final point in settingTurningPoint, and
		// settingReturn hides it again.
		_bgDeadEndSprite.gameObject.SetActive( false );

		//車台を設定
		SpriteRendererFactory.setImageSpriteRenderer( "Barrel", (Sprite)loadSprite[ "barrel_" + car_id ] );

		//UI画像設定
		UIImageFactory.setImageUI( "Back", (Sprite)loadSprite[ "ui_back" ] );
		UIImageFactory.setImageUI( "TimeGauge", (Sprite)loadSprite[ "time_gauge" ] );

		//オブジェクトの画像をスライスして保存
		//SpriteRenderer用じゃなくてTexture2D状態で保存しておかなければならない
		List<uint>				objectIdList	= _battleData.getEnemyIdList();
		// Enemy textures are sliced under the same remainder mod 10000 id that was used to request
		// them.
		foreach( uint enemyId in objectIdList ) {
			uint		lvAdjustId	= (uint)Mathf.FloorToInt( enemyId % 10000 );
			ObjectImageSliceManage.GetInstance().KeepSliceObjectSprite( lvAdjustId, loadTexture );
		}

		//プレイヤーの画像をスライスして保存
		StockImageData.GetInstance().keepSliceSprite( "unit_" + car_id + "_0", (Texture2D)loadTexture[ "unit_" + car_id + "_0" ], 72, 96, new Vector2( 0.5f, 0.5f) );
		StockImageData.GetInstance().keepSliceSprite( "unit_" + car_id + "_1", (Texture2D)loadTexture[ "unit_" + car_id + "_1" ], 72, 96, new Vector2( 0.5f, 0.5f) );

		//背景窓画像をスライスして保存
		StockImageData.GetInstance().keepSliceSprite( "common_window", (Texture2D)loadTexture[ "common_window" ], 16, 16, new Vector2( 0.5f, 0.5f) );

		//動的に設定が必要なプレイヤー画像を設定しておく
		_battleData.setPlayerImage();

		//タイム文の設定
		_battleTimeManage	= Common.getGameObjectComponent<BattleTimeManage>( "TimeCanvas" );
		// _battleTimeManage is assigned here, so loadAllEndSetting can only call startGame after
		// settingImage has run.
		_battleTimeManage.setting();

		//武器毎の画像をスライスして保存
		foreach( KeyValuePair<string, Vector2>keyValue in _eachWeaponImageList ) {
			// Each entry's Vector2 gives two integer sizes for slicing, with a bottom-centre
			// pivot. Every key must also be present in loadTexture.
			StockImageData.GetInstance().keepSliceSprite( keyValue.Key, (Texture2D)loadTexture[ keyValue.Key ], (int)keyValue.Value.x, (int)keyValue.Value.y, new Vector2( 0.5f, 0.0f) );
		}

		//リザルトを消しておく
		_battleData.getResultManage().gameObject.SetActive( false );

		//報酬管理初期化
		RewardManage.GetInstance().setting();

		//プレイヤー設定
		_playerMove.settingBomb();
	}
	#region ターンポイント
	//=================================================
	//ターンポイントの設定
	//=================================================
	public void settingTurningPoint() {
		TextData		textData	= TextData.GetInstance();
		// All turning-point buttons are parented under Canvas/Button.
		Transform		parent		= Common.getChildGameObject( "Canvas", "Button" ).transform;
		//ボタン
		//現在のターンポイント情報
		//（ボタンでターンポイントを決める）
		if( WaveData.GetInstance().isFinalPoint() == false ) {
			// Non-final points offer three choices built from the current wave's info. Its weapon,
			// param_type and up_rate arrays need at least three entries, and button numbers 0 to 2
			// index them.
			BattleData.WaveTurningPointInfo	currentWaveTurnPointInfo	= _battleData.getWaveTurningPointInfo();
			for( int i=0; i<3; i++ ) {
				string				panelCategory	= textData.data[ "TurningPointCategory" + currentWaveTurnPointInfo.weapon[i] ];
				string				panelType		= textData.data[ "TurningPointType" + currentWaveTurnPointInfo.param_type[i] ];
				// The rate is shown as a percent change. up_rate 1.25 gives 25, so the text is
				// "25%" plus the up text. 0.8 gives -20, so the text uses the down text. Weapon 2
				// uses the repair text when the value is not negative.
				int					panelRisingRate	= Mathf.RoundToInt( (currentWaveTurnPointInfo.up_rate[i] - 1) * 100 );

				string		paramType	= string.Empty;
				if( panelRisingRate >= 0 ) {
					switch( currentWaveTurnPointInfo.weapon[i] ) {
					case 2:
						paramType	= panelRisingRate + "%" + textData.data[ "BATTLE_PANEL_REPAIR" ];
						break;
					default:
						paramType	= panelRisingRate + "%" + textData.data[ "BATTLE_PANEL_UP" ];
						break;
					}
				} else {
					paramType	= panelRisingRate + "%" + textData.data[ "BATTLE_PANEL_DOWN" ];
				}
				// The icon key joins weapon and parameter type. For example, weapon 1 with type 0
				// gives "choice_10", which is one of the sprites requested during loading.
				Sprite			sp = (Sprite)StockImageData.GetInstance().getLoadSpriteData( "choice_" + currentWaveTurnPointInfo.weapon[i] + currentWaveTurnPointInfo.param_type[i] );
				// The three choice buttons sit at x = -150, 0 and 150, all at y = 150.
				_turningButtonList.Add( makeSelectButton( i, 0, parent, sp, makePanelText(panelCategory, panelType, paramType), new Vector3(-150 + (i*150), 150, 0) ) );
			}
		//ファイナル
		} else {
			//最後の宝
			GameObject	go		= GameObjectFactory.create( "FinalTreasure", "UI", (int)Layer.UI, null );
			// The treasure sprite key is "drop_20" plus the level. Level 3 gives "drop_203", which
			// matches the key requested in requestImageLoad.
			_finalTreasure			= SpriteRendererFactory.addSpriteRenderer( go, (Sprite)StockImageData.GetInstance().getLoadSpriteData( "drop_20" + UserData.GetInstance().SelectGameLv ), Vector3.one, "UI", -1 );
			go.transform.position	= new Vector3( 0, 1, 0 );

			//ロード
			GameObject	load_eff_go		= PjCommon.loadParticle( "treasure_big", "UI", "UI", -1 );
			// A copy of the loaded particle object is created, parented under the treasure, placed
			// at local z 10 and started.
			GameObject	createdEffGo	= Instantiate( load_eff_go );
			createdEffGo.transform.SetParent( go.transform );
			createdEffGo.name				= "ParticleEff";
			createdEffGo.transform.localPosition	= new Vector3( 0, 0, 10 );
			_treasureEff	= createdEffGo.GetComponent<ParticleSystem>();
			_treasureEff.Play();

			// At the final point the dead-end background is shown behind the treasure.
			_bgDeadEndSprite.gameObject.SetActive( true );
		}

		//戻るボタン
		_turningButtonList.Add( makeSelectButton( 3, 1, parent, null, textData.data[ "TurningPointReturn" ], new Vector3(0, -300, 0) ) );

		//ボタン番号
		_selectTurningButtonNo	= -1;

		//タイムカウントスタート
		_battleTimeManage.startTimeCnt( onButtonReturn );
	}

	//=================================================
	//制限時間オーバー時の選択
	//=================================================
	private void onButtonReturn() {
		// Running out of time counts as pressing button 3, the return button.
		onButtonSelect( 3 );
	}

	//=================================================
	//ボタンを押された
	//=================================================
	private void onButtonSelect( int select ) {
		// The sound plays before the guard, so repeated presses still make a sound even though
		// they do nothing else.
		AudioManage.GetInstance().playSe( AudioSeType.UI, AudioSeType.BUTTON_NO );
		//選択しているなら何もしない
		if( _selectTurningButtonNo != -1 ) {
			// Only the first press counts. settingTurningPoint resets this to -1 for each turning
			// point.
			return;
		}
		_selectTurningButtonNo	= select;
		//タイムカウントストップ
		_battleTimeManage.stopTimeCnt();

		//ファイナル時以外（ターンポイント武器強化処理後リトライを選択しないようにする）
		if( WaveData.GetInstance().isFinalPoint() == false ) {
			//選択肢によるボタン表示（選択したボタン以外は個別の選択ボタン自体をディスエーブルに）
			for( int i=0; i<4; i++ ) {
				// This branch assumes the four buttons of a non-final point: 0 to 2 are choices
				// and 3 is return. The unchosen ones are disabled and the chosen one is marked,
				// and the list is then cleared for the next turning point.
				if( i != select ) {
					_turningButtonList[ i ].disble();
				} else {
					_turningButtonList[ i ].select();
				}
			}
			//リストクリア
			_turningButtonList.Clear();

			//武器強化
			if( select < 3 ) {
				// A choice from 0 to 2 applies its upgrade now, saves it for a retry, clears the
				// turning-point info and starts the car forward again.
				BattleData.WaveTurningPointInfo	currentWaveTurnPointInfo	= _battleData.getWaveTurningPointInfo();
				//現在の武器情報から調べる
				byte				weapon		= currentWaveTurnPointInfo.weapon[ select ];
				byte				paramType	= currentWaveTurnPointInfo.param_type[ select ];
				float				upRate		= currentWaveTurnPointInfo.up_rate[ select ];
				//パネルによるステータス上昇をおこなう
				_battleData.upgradeStatusInPanel( weapon, paramType, upRate, false );

				//強化した内容をパネルに保存しておく（リトライ時にそれを参照して再びすーじょーと）
				_battleData.saveSelectPanelInfo( weapon, paramType, upRate );

				//ターンポイントによる武器データ保存をクリア
				_battleData.clearWaveTurningPointInfo();

				//プレイヤーがリトライ走行開始
				_playerMove.changeMoveModeWaveLvUp( 18, 30 );
			//リトライ選択
			} else {
				//ファイナル以外でのリトライ
				_playerMove.changeMoveModeGoReturn();
			}
		//ファイナル時
		} else {
			// At the final point the list holds only the return button, at index 0. The treasure
			// fades out, its particles stop and the car heads back.
			StartCoroutine( fadeOutFinalTreasure() );
			_treasureEff.Stop();
			_turningButtonList[0].select();
			_playerMove.changeMoveModeGoReturn();
		}
	}

	//=================================================
	//個別の選択ボタン作成
	//選択肢部分の作成
	//=================================================
	private TurningButton makeSelectButton( int no, int type, Transform group_parent, Sprite sprite, string button_text, Vector3 pos ) {
		// The shadow sits 5 right and 8 down from the button, so it shows as a drop shadow.
		Vector3	adjPos	= pos;
		adjPos.x	+= 5;
		adjPos.y	-= 8;
		//ボタン画像を作成してみる
		Sprite	sp = Resources.Load<Sprite>( Common.GetResourcesUiButtonPath( "turning_point_button" + type ) );

		//パネルウィンドウ
		GameObject					go						= GameObjectFactory.create( "SelectGroup" + no, "UI", (int)Layer.UI, group_parent );
		Common.addComponent<RectTransform>( go );
		// The CanvasGroup on the group object is handed to TurningButton, which controls the whole
		// group through it.
		CanvasGroup					canvasGroup				= Common.addComponent<CanvasGroup>( go );

		//パネル影
		GameObject					shadow_go	= GameObjectFactory.create( "Select" + no + "Shadow", "UI", (int)Layer.UI, go.transform );
		Common.addComponent<RectTransform>( shadow_go );
		Image						shadowImage	= UIImageFactory.addImage( shadow_go, sp, Vector3.one, false );
		// The shadow uses the button sprite tinted to half-transparent black.
		shadowImage.color				= new Color(0,0,0,0.5f);
		shadow_go.transform.localPosition	= adjPos;

		//ボタン作成
		Button						button	= UIButtonFactory.create( "Select" + no, "UI", (int)Layer.UI, sp, button_text, 20, Color.white, Color.black, pos, go.transform, onButtonSelect, no );
		ColorBlock	colorBlock				= button.colors;
		// A white disabled colour means that disabling a button does not tint its graphic.
		colorBlock.disabledColor			= Color.white;
		button.colors						= colorBlock;
		TurningButton				turnBtnCs	= Common.addComponent<TurningButton>( button.gameObject );
		turnBtnCs.setting( no, canvasGroup, button );

		// Only choice buttons carry an icon. Their text moves down to y = -55 and the icon is
		// placed at y = 20, while the return button's text stays centred.
		if( sprite != null ) {
			//テキストを移動
			GameObject					textGo	= Common.getChildGameObject( button.transform, "Select" + no + "Text" );
			textGo.transform.localPosition		= new Vector3(0, -55, 0);

			GameObjectFactory.createGameObjectUIImage( "ButtonImage", "UI", (int)Layer.UI, sprite, Color.white, new Vector3(0, 20, 0), new Vector2(0.5f, 0.5f), Vector3.one, false, button.transform );
		}
		return turnBtnCs;
	}

	//=================================================
	//パネルのテキスト情報を作成
	//=================================================
	private string makePanelText( string category, string type, string rate ) {
		StringBuilder	sb = new StringBuilder();
		// The result is the type on one line, then the rate in red using a rich-text colour tag.
		sb.Append( string.Empty + type + "\n" );
		sb.Append( "<color=#ff5555>" + rate + "</color>" );
		return sb.ToString();
	}
	#endregion

	#region ゴール・リトライ時
	//=================================================
	//帰り設定
	//=================================================
	public void settingReturn() {
		//現在残りどれだけ帰るか走行距離を設定
		_remainingDistanceValue	= WaveData.GetInstance().getMileageForWaveLv();

		//始めにウェーブレベルを復活させた時に通常の背景を動かして背景を作り直しておく
		GameObject			go	= _bgSprite.gameObject;
		// BgScroll is added before Instantiate, so the copy placed at y = -9 also carries it and
		// both backgrounds scroll together.
		go.AddComponent<BgScroll>();
		Instantiate( go, new Vector3(0, -9, 0), Quaternion.identity );

		//走行距離情報
		GameObject					distance_go	= _remainingDistanceGroup.gameObject;
		// The distance window is created under _remainingDistanceGroup, so fading that group fades
		// the window and its 100 by 40 text.
		Transform					window		= GameObjectFactory.createGameObjectUIImage( "DistanceWindow", "UI", (int)Layer.UI, (Sprite)StockImageData.GetInstance().getLoadSpriteData( "wave_window" ), false, distance_go.transform ).transform;
		GameObject					distGo		= GameObjectFactory.createUI( "DistanceText", "UI", (int)Layer.UI, window );
		RectTransform				rect		= distGo.GetComponent<RectTransform>();
		rect.localPosition = Vector3.zero;
		rect.sizeDelta			= new Vector2(100, 40);
		// Uses the same whole-and-hundredths format as Update, so the first frame matches the
		// per-frame text.
		int							wholeMeters		= Mathf.FloorToInt( _remainingDistanceValue );
		int							hundredths		= Mathf.FloorToInt( (_remainingDistanceValue - wholeMeters) * 100 );
		string						text		= wholeMeters + "." + Common.fillZero(hundredths, 2) + " m";
		_remainingDistanceText					= UITextFactory.addText( distGo, text, 30, Color.white, Color.black, TextAnchor.MiddleCenter );
		_remainingDistanceText.alignment		= TextAnchor.MiddleCenter;

		window.localPosition				= new Vector3(0, 300, 0);

		//容量オーバーの場合ペナルティを追加する
		if( RewardManage.GetInstance().isCapacityOver() == true ) {
			// The penalty window appears only when the capacity is over. It is resized to 450 by
			// 85, placed at y = 220 and animated by showPenaltyWindow.
			GameObject					penalty_go	= _penaltyGroup.gameObject;
			window		= GameObjectFactory.createGameObjectUIImage( "PenaltyWindow", "UI", (int)Layer.UI, (Sprite)StockImageData.GetInstance().getLoadSpriteData( "wave_window" ), false, penalty_go.transform ).transform;
			distGo		= GameObjectFactory.createUI( "PenaltyText", "UI", (int)Layer.UI, window );
			rect		= distGo.GetComponent<RectTransform>();
			rect.localPosition	= new Vector3( 0, 20, 0 );
			rect.sizeDelta		= new Vector2( 350, 60 );
			Text	penarty_text	= UITextFactory.addText( distGo, TextData.GetInstance().data[ "BATTLE_CAPACITY_OVER" ], 30, Color.white, Color.black, TextAnchor.MiddleCenter );
			penarty_text.alignment	= TextAnchor.MiddleCenter;
			GameObjectFactory.createGameObjectUIText( "SpeedDown", "UI", (int)Layer.UI, TextData.GetInstance().data[ "BATTLE_CAPACITY_OVER_SPEED_DOWN" ], new Vector2( 350, 60 ), 40, TextAnchor.MiddleCenter, Color.white, new Vector3( 0, -18, 0 ), Vector2.one * 0.5f, Vector3.one, Color.red, window );
			((RectTransform)window).sizeDelta	= new Vector2( 450, 85 );
			window.localPosition	= new Vector3(0, 220, 0);
			StartCoroutine( showPenaltyWindow( window ) );
		}

		//走行物管理に移動用スクリプトの追加
		DeadObjectManage.GetInstance().addCompCarScrollScript();

		// Resetting the counter delays the first return spawn by 31 frames.
		_popWait				= 0;

		_bgDeadEndSprite.gameObject.SetActive( false );

		// The group starts fully transparent. Update fades it in while _settingReturnFlg is set
		// and _startReturnFlg is not.
		_distanceAlpha			= 0.0f;
		_remainingDistanceGroup.alpha	= _distanceAlpha;

		//update側フフラグ設定
		_settingReturnFlg		= true;
	}

	//=================================================
	//ゴール時
	//=================================================
	public void startReturn() {
		//update制御用フラグ設定
		_startReturnFlg			= true;
	}
	#endregion

	#region 宝
	
	//=================================================
	//ターンポイントでの宝がフェードアウト
	//=================================================
	private IEnumerator fadeOutFinalTreasure() {
		Color	color	= _finalTreasure.color;
		// The treasure holds for 20 frames and then loses 0.25 alpha per frame. From an alpha of 1
		// it disappears after four more frames.
		int		wait	= 20;
		// The loop ends once alpha reaches 0. The drop, 200 plus the level (203 at level 3), is
		// added only after the fade finishes.
		while( color.a > 0 ) {
			if( wait <= 0 ) {
				color.a	-= 0.25f;
				if( color.a <= 0 ) {
					color.a	= 0.0f;
				}
				//フェードアウトさせる
				_finalTreasure.color	= color;
			} else {
				wait--;
			}
			yield return null;
		}
		// フェーバー報酬はドロップの取り込みの方でやるので関係なくここでいい
		//報酬を追加
		RewardManage.GetInstance().addDrop( 200 + UserData.GetInstance().SelectGameLv );
	}
	#endregion

	#region ゲーム終了
	//=================================================
	//ゲーム終了リザルトシーンへ
	//=================================================
	private void endGameResult() {
		// Passed to scrollBrake in Update, so it runs once the car has stopped at zero remaining
		// distance.
		_battleData.getResultManage().endGame( ResultManage.ResultCode.GOAL );
	}

	//=================================================
	//ペナルティー演出
	//=================================================
	private IEnumerator showPenaltyWindow( Transform window ) {
		//演出の文言をフェードイン
		float	alpha	= 0.0f;
		// Fades in by 0.2 per frame, clamped at 1, which takes about five frames.
		while( alpha < 1.0f ) {
			alpha	+= 0.2f;
			if( alpha > 1.0f ) {
				alpha	= 1.0f;
			}
			_penaltyGroup.alpha	= alpha;
			yield return null;
		}
		//出っぱなし
		yield return new WaitForSeconds( 1.0f );

		Vector3		scale = window.localScale;

		//ウィンドウ縮小しつつフェードアウト
		while( alpha > 0.0f ) {
			// Fades out by 0.3 per frame: 1, 0.7, 0.4, 0.1, 0. Over those four frames the y scale
			// shrinks by 0.65 each time, from 1 to about 0.18.
			alpha	-= 0.3f;
			if( alpha < 0.0f ) {
				alpha	= 0.0f;
			}
			_penaltyGroup.alpha	= alpha;
			scale.y	*= 0.65f;
			window.localScale	= scale;
			yield return null;
		}
	}
	#endregion
}
