/*
 * Turns touch drags into weapon fire for the player's unit. FixedUpdate polls TouchManage while
 * attacking is possible and resets the drag when that stops. Update reads the touch status: a new
 * touch selects the main weapon and aims it, dragging re-aims, and release fires the sub weapon
 * only if its gauge filled during the drag. setting builds the weapons, lock-on cursors,
 * sub-weapon UI and effects, and must run before the battle starts because Update and FixedUpdate
 * rely on what it creates. The static SubWeaponTarget and SubWeaponGauge classes hold the aiming
 * marker and gauge state that TouchManage and Update share.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*
申し訳ないが、コーディング規則を守りません。
private時は_を付けます　例）private	int	_array;
*/

/// <summary>
/// @brief 武器管理クラス
/// @detail
/// タッチ操作から弾の発射とロックオンを管理します。
/// </summary>
public class WeaponManage : MonoBehaviour
{
	// メンバ変数
	// セーブデータ
	private BattleData			_bd;								// バトルデータ
	/// <summary>
	/// Fetched in setting; FixedUpdate and Update call it once the game is running, so setting must
	/// have run by then.
	/// </summary>
	private	PlayerMove			_pm;								// プレイヤー管理クラス
	private	TouchManage			_touchManage;						// 弾発射指定処理
	// プライベート値
	private	int					_selectWeaponNo;					// 選択中の武器
	/// <summary>
	/// Indexed like the parameter list, so WEAPON_MAIN_INDEX and WEAPON_SUB_INDEX pick the main and
	/// sub weapon.
	/// </summary>
	private List<Weapon>		_weaponList;						// 武器一覧
	/// <summary>
	/// Shared cursor pool for both weapons; _lockOnIndex is reset to 0 before each lock-on pass and
	/// advanced by the addLockOn callback.
	/// </summary>
	private List<TargetCursor>	_lockOnCursorList;					// ロックオンカーソルリスト
	private int					_lockOnIndex;						// ロックオンカーソルリストのインデックス
	/// <summary>
	/// The isPossibleAttack result from the previous FixedUpdate, used to detect the change to
	/// impossible and to hide the guide hand.
	/// </summary>
	private	bool				_possibleAttackFlg;					// 攻撃可能処理のステップ
	/// <summary>
	/// Set by checkShot and cleared when the touch status is NONE or attacking becomes impossible;
	/// while it is true, Update tries to fire every frame and the weapon timers limit the rate.
	/// </summary>
	private bool				_shotFlg;							// 弾を発射するフラグ
	private Vector2				_shotTarget;						// ドラッグ先
	private Transform			_playerTransform;					// プレイヤートランスフォーム取得用
	private Transform			_barrelTransform;					// 砲身の方向
	private Vector3				_barrelPos;							// 砲身の位置
	private	ParticleSystem		_mzlflashEff;						// マズルフラッシュ
	/// <summary>
	/// Overwritten in setting with the number of weapon parameters.
	/// </summary>
	private int					_weaponNum	=	2;					// 所持武器数
	private	bool				isGameStart;						// バトル開始?
	private Coroutine			_lockOnShot;						// ロックオン攻撃コルーチン
	private GameObject			_playerSite;						// プレイヤー目標地点




	// --- デストラクタ ---
	private void OnDestroy()
    {
		// _weaponList exists from Awake, but the cursor list only exists after setting.
		_weaponList.Clear();
		_weaponList	= null;
		if	( _lockOnCursorList != null )
		{
			_lockOnCursorList.Clear();
			_lockOnCursorList	= null;
		}
	}
    // --- Awake関数 ---
    void Awake()
    {
		_bd	= Singleton<BattleData>.GetInstance();						// セーブデータ取得
		Singleton< DataLoaderMgr >.GetInstance().setup( this );
		_touchManage	= new TouchManage();							// 弾発射指定処理
		_weaponList		= new List<Weapon>();							// 武器一覧
	}
    /// <summary>
    /// @brief 更新前1回目の関数
    /// </summary>
    void Start()
    {
		// setting and checkShot use these transforms, so they are looked up here; FindChild
		// searches only the direct children of OwnUnit.
		_playerTransform	= GameObject.Find("OwnUnit").transform;		// プレイヤートランスフォーム取得
		_barrelTransform	= _playerTransform.FindChild("Barrel");		// 同砲身トランスフォーム取得
    }
    // *** 更新毎に1回呼ばれる関数 ***
    void FixedUpdate()
    {
		if	( _bd == null )
		{
			return;
		}
		// Cached for Update and selectWeapon, which check this value instead of querying
		// BattleData again.
		isGameStart	= _bd.isGameNow();
		if	( !isGameStart )
		{
			return;
		}
        // The touch is only polled while attacking is possible, so no drag progress or gauge fill
        // happens otherwise.
        bool    is_possible_attack = _pm.isPossibleAttack();                // 攻撃可能状態かチェック
		if	( is_possible_attack )
		{
			// タッチ状態調査
			if	( _touchManage != null )
			{
				_touchManage.check();
			}
		}
        else
		{
			// Runs only on the step where attacking changes from possible to impossible: the
			// pending shot is dropped, the drag is cancelled (which also resets the gauge and
			// target marker) and the main weapon is selected again.
			if	( is_possible_attack != _possibleAttackFlg )
			{
				_shotFlg	= false;
				_touchManage.cancel();

				selectWeapon( GameLib.Def.WEAPON_MAIN_INDEX );
			}
		}
		_possibleAttackFlg	= is_possible_attack;
	}
    /// <summary>
    /// @brief 更新毎に1回呼ばれる関数
    /// </summary>
    void Update()
    {
		if	( !isGameStart || !_pm.isPossibleAttack() )
		{
			return;
		}
		// The status is whatever the most recent check left, since FixedUpdate can run zero or
		// several times between frames.
		if	( _touchManage.status == TouchManage.TouchStatus.NONE )
		{	// ボタン押されていないなら
			_shotFlg	= false;
			if	( _playerSite.activeSelf )
			{	// アクティブなら
				_playerSite.SetActive( false );
			}
		}
		else if	( _touchManage.status == TouchManage.TouchStatus.SET_UP )
		{	// 画面タッチ開始
			// Every new touch starts with the main weapon, shows the aim site and aims at once.
			selectWeapon(GameLib.Def.WEAPON_MAIN_INDEX);
			_playerSite.SetActive( true );
			checkShot();
		}
		else if	( _touchManage.status == TouchManage.TouchStatus.FIRE )
		{
			checkShot();
		}
		else if	( _touchManage.status == TouchManage.TouchStatus.FIRE_END )
		{
			// On release the sub weapon fires only if the gauge filled; checkShot sets _shotFlg so
			// the block below fires it this same frame. cancel then sets the status to NONE, so a
			// release is handled only once.
			if	( SubWeaponGauge.isGaugeMax() )
			{
				selectWeapon(GameLib.Def.WEAPON_SUB_INDEX);
				checkShot();
			}
			_touchManage.cancel();
		}
		// 弾発射判定
		if	( _shotFlg )
		{
			bool	isShot			= false;
			// 0 fires at the aimed point; 1 and 2 lock on around the barrel; 3 and 4 lock on
			// around the aimed point.
			byte	lock_on_type	= _weaponList[_selectWeaponNo].getWeaponLockOnType();
			if	( lock_on_type == 0 )
			{
				isShot	= _weaponList[_selectWeaponNo].startShot( _barrelPos, _shotTarget );
			}
			else
			{
				// Cursors are reused from the start of the pool on every pass.
				_lockOnIndex	= 0;
				if	( lock_on_type == 1 || lock_on_type == 2 )
				{
					_weaponList[_selectWeaponNo].addLockOn( _barrelPos, lock_on_type, addLockOn );
				}
				else if	( lock_on_type == 3 || lock_on_type == 4 )
				{
					// Types 3 and 4 become 1 and 2, which Weapon.addLockOn sorts as nearest-first
					// and farthest-first.
					_weaponList[_selectWeaponNo].addLockOn( _shotTarget, lock_on_type - 2, addLockOn );
				}
				isShot	= _weaponList[_selectWeaponNo].startLockOnShot( _barrelPos );
			}
			// The flash plays only for the main weapon, only when it really fired, and only if
			// setting created the effect.
			if	( ( _selectWeaponNo == GameLib.Def.WEAPON_MAIN_INDEX ) && ( isShot ) && ( _mzlflashEff != null ) )
			{
				_mzlflashEff.Play();
			}
			// The barrel is turned toward the aimed point every frame a shot is pending, whether
			// or not a bullet left.
			float	angle	= MathUtil.getFromToAngle( _barrelPos, _shotTarget );
			Vector3	e		= _barrelTransform.localEulerAngles;
			e.z             = angle;
			_barrelTransform.localEulerAngles	= e;
		}
	}

	// ロックオンを追加する
	void addLockOn( GameObject target )
	{
		// Called by Weapon.addLockOn once per locked enemy; parenting the cursor to the enemy
		// makes it follow that enemy.
		_lockOnCursorList[_lockOnIndex].transform.SetParent( target.transform );
		_lockOnCursorList[_lockOnIndex].settingTarget( Vector3.zero );
		_lockOnCursorList[_lockOnIndex].on();
		_lockOnCursorList[_lockOnIndex].offTimer();
		_lockOnIndex	++;
	}

	// 弾を射出ターゲットを設定
	void checkShot()
	{
		// Aims from the barrel's world position and also moves the sub-weapon marker, which
		// switches it on.
		_barrelPos						= _barrelTransform.position;
		// ターゲット方向を取得
		_shotTarget						= _touchManage.getTargetPos( _barrelPos );

		SubWeaponTarget.setPos(_shotTarget);
		_shotFlg                        = true;
	}

    /// <summary>
    /// 使用する武器を切り替える関数
    /// </summary>
    /// <param name="no"></param>
    public void selectWeapon(int no)
    {
		// Ignored before the game starts, so the selection made in FixedUpdate has no effect until
		// then.
		if	( !isGameStart )
		{
			return;
		}
		// A stored lock-on coroutine is stopped and its weapon's targets released before the
		// selection changes.
		if	( _lockOnShot != null )
		{
			_weaponList[_selectWeaponNo].clearLockOn();
			StopCoroutine( _lockOnShot );
			_lockOnShot	= null;
		}
		_selectWeaponNo = no;
    }
	/// <summary>
	/// 武器の初期設定
	/// </summary>
	public void setting( Dictionary<string, object> load_sprite, Dictionary<string, object> load_texture )
	{
		GameObject	prefab_weapon	= (GameObject)Resources.Load( "Prefabs/Weapon" );
		GameObject	prefab_cursor	= (GameObject)Resources.Load( "Prefabs/TargetCursor" );
		List<WeaponParam>	param_list	=	Singleton<WeaponParamManage>.GetInstance().getParam();
		// One weapon is built for each parameter entry, in list order.
		_weaponNum	= param_list.Count;
        for	( int i = 0; i < _weaponNum; i ++ )						// 武器数分ループ
        {
			// The same name is used for the bullet prefab path and, in Weapon.setup, for the
			// component lookup, so both must match.
			string	class_name	= "Bullet" + Common.fillZero( param_list[i].type, 3 );
			GameObject	prefab	= (GameObject)Resources.Load( "Prefabs/" + class_name );
			GameObject	weapon	= (GameObject)Object.Instantiate( prefab_weapon, Vector3.zero, Quaternion.identity );
			weapon.transform.parent			= this.transform;
			weapon.transform.localPosition	= Vector3.zero;
			weapon.name						= "Weapon" + Common.fillZero( i, 2 );
			_weaponList.Add( weapon.GetComponent< Weapon >() );			// 武器スクリプト保存
			// The key must exist in load_sprite, as must "player_site" and "pull" below; the
			// Dictionary indexer throws KeyNotFoundException otherwise.
			string			texture_key		= "weapon_" + param_list[i].weapon_id;
			_weaponList[i].setup( i, param_list[i], load_sprite[texture_key], prefab, class_name );
		}
		// プレイヤー目標地点
		_playerSite	= GameObjectFactory.create( "PlayerSite", "Player", 5, _barrelTransform );
		SpriteRendererFactory.addSpriteRenderer( _playerSite, (Sprite)load_sprite["player_site"], Vector3.one, "UI", -2 );
		// ロックオンカーソルセット
		int	lock_on_num				= param_list[GameLib.Def.WEAPON_MAIN_INDEX].lock_on_num + param_list[GameLib.Def.WEAPON_SUB_INDEX].lock_on_num;
		_lockOnCursorList			= new List<TargetCursor>();
		for	( int i = 0; i < lock_on_num; i ++ )						// ロックオン数分ループ
		{
			GameObject		cursor	= (GameObject)Object.Instantiate( prefab_cursor, Vector3.zero, Quaternion.identity );
			cursor.transform.SetParent( this.transform );
			cursor.name				= "LocOnCursor" + Common.fillZero( i, 3 );
			TargetCursor	script	= cursor.GetComponent< TargetCursor >();
			script.settingSprite( (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "lockon_target" ), "EnemyUI", 3 );
			script.off();
			_lockOnCursorList.Add( script );
		}
        //爆弾範囲サークル
		CreateCircleMesh	circle_range	= null;
		// The range circle is created only for a grenade sub weapon, with radius bomb_range *
		// bomb_image_rate; otherwise it stays null and SubWeaponTarget skips all circle handling.
		if	( param_list[GameLib.Def.WEAPON_SUB_INDEX].type == GameLib.Def.WEAPON_TYPE_GRENADE )
		{
			GameObject	cm	= GameObjectFactory.create( "BombRange", "Weapon", 13, this.transform );
			circle_range	= cm.AddComponent< CreateCircleMesh >();
			circle_range.makeMesh( 360f, param_list[GameLib.Def.WEAPON_SUB_INDEX].bomb_range * param_list[GameLib.Def.WEAPON_SUB_INDEX].bomb_image_rate, Color.red, 0f, 0f, 0.35f );
		}
		// A scene object named SubWeaponCanvas must exist; GameObject.Find returns null otherwise
		// and this line throws.
		Transform	canvas_tr	= GameObject.Find("SubWeaponCanvas").transform;
		SubWeaponTarget.setting( canvas_tr, circle_range, param_list[GameLib.Def.WEAPON_SUB_INDEX] );
		SubWeaponGauge.setting( canvas_tr, param_list[GameLib.Def.WEAPON_SUB_INDEX].reload );
		// ドラッグ先参照のプレハブロード
		_touchManage.setting( _playerTransform, (Sprite)load_sprite["pull"] );
		// Scales how far the aimed point lies from the barrel compared with the drag length.
		_touchManage.pullRangeRate	= Singleton< CarData >.GetInstance().getPullRangeRate();
		// マズルフラッシュエフェクト
		GameObject		mzlflashEffPrefab	= PjCommon.loadParticle( "mzlflash", "Enemy", "Enemy", 0 );
		_mzlflashEff	= null;
		// The flash is created only when the main weapon's attribute is 0, so _mzlflashEff stays
		// null for other attributes.
		if	( param_list[GameLib.Def.WEAPON_MAIN_INDEX].attribute == 0 )
		{
			GameObject	mzlflashEffObj	= (GameObject)GameObject.Instantiate( mzlflashEffPrefab );
			mzlflashEffObj.transform.parent	= _barrelTransform;
			mzlflashEffObj.name				= "ParticleMzlflash";
			mzlflashEffObj.transform.localPosition	= new Vector3( 0f, 0.4f, 1f );
			_mzlflashEff			= mzlflashEffObj.GetComponent<ParticleSystem>();					// パーティクルシステム保存
		}
		// 再設定もあり
		_bd				= Singleton<BattleData>.GetInstance();			// セーブデータ取得
		_pm				= _bd.getPlayerMove();							// プレイヤー管理クラス取得

		// The guide hand is shown only on the easy level.
		if	( Singleton<UserData>.GetInstance().SelectGameLv == GameLib.Def.GAME_LV_EASY )
		{
			GameObject	handObj	= GameObjectFactory.create( "GuideHand", "UI", (int)Layer.UI, this.transform );
			SpriteRenderer	hand_sr	= SpriteRendererFactory.addSpriteRenderer( handObj, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "hand" ), Vector3.one, "UI", -1 );
			StartCoroutine( guidHandMove( handObj.transform, hand_sr ) );
		}
	}

	// アクティブな弾があったら
	public bool isShotActive()
	{	
		// True at the first weapon with an active bullet; an empty weapon list gives false.
		bool isShotActive	= false;
		foreach	( Weapon wp in _weaponList )
		{
			isShotActive	= wp.isShotActive();
			if	( isShotActive )
			{
				break;	
			}
		}
		return	isShotActive;
	}

	// アクティブな弾を消す
	public void hideWeaponBuletAll()
	{
		foreach	( Weapon wp in _weaponList )
		{
			// Inactive weapon objects are skipped, so their bullets are left as they are.
			if	( wp.gameObject.activeSelf )
			{	// アクティブなら
				wp.hideBuletAll();
			}
		}
	}

	// ガイドハンド
	private IEnumerator	guidHandMove( Transform hand_tr, SpriteRenderer hand_sr )
	{
		// Starts invisible at the base position and waits until the game is running.
		Vector3		base_pos	= new Vector3( 0.2f, -1.9f, 0f );
		Vector3		pos			= base_pos;
		hand_tr.localPosition	= base_pos;
		float		alpha		= 0f;
		Color	color	= hand_sr.color;
		color.a		= alpha;
		hand_sr.color		= color;
		while	( !_bd.isGameNow() )
		{
			yield return	null;
		}

		// 動かす
		while	( _bd.isGameNow() )
		{
			// While hidden, the hand is checked again every frame without moving.
			if	( isGuidHandHide() )
			{	// 表示停止してるなら
				yield return	null;
			}
			else
			{
				// After a 1.5 second pause the hand slides down 25 frames by 0.05, 1.25 units in
				// all (y from -1.9 to -3.15), and fades in by 0.25 per frame, reaching full
				// opacity after 4 frames.
				yield return	new WaitForSeconds( 1.5f );
				for	( int i = 0; i < 25; i ++ )
				{
					if	( isGuidHandHide() )
					{	// 表示停止
						break;
					}
					pos.y		-=	0.05f;
					hand_tr.localPosition	= pos;
					
					if		( alpha < 1f )
					{
						alpha	+=	0.25f;
						if	( alpha > 1f )
						{
							alpha	= 1f;
						}
						color.a		= alpha;
						hand_sr.color		= color;
					}
					yield return	null;
				}
				// Then it fades out over 10 frames by 0.1 each, clamped at 0; either loop stops
				// early if the hand becomes hidden.
				for	( int i = 0; i < 10; i ++ )
				{
					if	( isGuidHandHide() )
					{	// 表示停止
						break;
					}
					if		( alpha > 0f )
					{
						alpha	-=	0.1f;
						if	( alpha < 0f )
						{
							alpha	= 0f;
						}
						color.a		= alpha;
						hand_sr.color		= color;
					}
					yield return	null;
				}
				// Every cycle, finished or interrupted, ends invisible at the base position.
				alpha				= 0f;
				hand_sr.color		= Color.clear;
				pos					= base_pos;
				hand_tr.localPosition	= pos;
			}
		}
	}
	/// <summary>
	/// The hand is hidden while a shot is pending or attacking is impossible.
	/// </summary>
	private	bool	isGuidHandHide()
	{
		if	( _shotFlg || !_possibleAttackFlg )
		{
			return	true;
		}
		return	false;
	}

	// 副武器ターゲット
	static private class SubWeaponTarget
	{
		/// <summary>
		/// All state here is static and shared; setting must run before setPos, on, off or setGauge
		/// are used.
		/// </summary>
		static private TargetCursor	_shotTargetScript;
		static private	Image		_shotTargetGauge;					// 副武器ターゲットゲージ
		static private	Image		_shotTargetMark;					// 副武器ターゲットマーク
		static private	Transform	_circleRangeTransform;				// 爆撃範囲サークルゲームオブジェクト
		static private	CreateCircleMesh	_circleRange;				// 爆撃範囲サークル
		static private WeaponParam	_weaponParam;

		// ターゲット設定
		static public void	setting( Transform canvas_tr, CreateCircleMesh circle_range, WeaponParam weapon_param )
		{
			GameObject	target	= GameObjectFactory.create( "WeaponTargetSite", "Weapon", 5, canvas_tr );
			_shotTargetScript	= Common.addComponent< TargetCursor >( target );
			UIImageFactory.addImage( target, null, Vector3.one, false );
			_shotTargetScript.settingImage( (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_target_icon" ) );
			target	= GameObjectFactory.create( "WeaponTargetGauge", "Weapon", 5, _shotTargetScript.transform );
			_shotTargetGauge	= UIImageFactory.addImage( target, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_target_gauge" ), Vector3.one, false );
			_shotTargetGauge.type			= Image.Type.Filled;
			_shotTargetGauge.fillMethod	= Image.FillMethod.Radial360;										// 360°
			_shotTargetGauge.fillOrigin	= 2;																// Topスタート
			_shotTargetGauge.fillClockwise	= true;															// 時計回り
			_shotTargetGauge.fillAmount	= 0f;
			target	= GameObjectFactory.create( "WeaponTargetMark", "Weapon", 5, _shotTargetScript.transform );
			_shotTargetMark	= UIImageFactory.addImage( target, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_target_mark" ), Vector3.one, false );
			_circleRange	= circle_range;
			// The circle transform and parameters are stored only when a circle exists, and every
			// method checks _circleRange before using them.
			if	( _circleRange != null )
			{
				_circleRangeTransform	= circle_range.transform;
				_weaponParam			= weapon_param;
			}

			// The marker starts hidden.
			off();
		}
		static public void	setGauge( float rate ) 
		{
			_shotTargetGauge.fillAmount	= rate;
			// Once full, the mark stays enabled until off is called.
			if	( rate >= 1 )
			{
				_shotTargetMark.enabled = true;
			}
		}
		static public	void	setPos( Vector2 pos )
		{
			_shotTargetScript.settingTarget(pos);
			if	( _circleRange != null )
			{
				_circleRangeTransform.localPosition	= pos;
			}
			on();
		}
		static public	void	on()
		{
			_shotTargetScript.on();
			// With a full gauge and a bomb circle, the cursor is hidden and the circle is scaled
			// by bomb_range_rate and faded in instead.
			if	( (_circleRange != null) && SubWeaponGauge.isGaugeMax() )
			{	// サブ武器ゲージMAXなら爆撃範囲表示
				_shotTargetScript.off();
				_circleRangeTransform.localScale	= Vector3.one * _weaponParam.bomb_range_rate;
				_circleRange.feadIn();
			}
		}
		static public	void	off()
		{
			_shotTargetScript.off();
			_shotTargetMark.enabled	= false;
			if	( _circleRange != null )
			{
				_circleRange.feadOut();
			}
		}
	}

	// サブ武器ゲージ
	static private class SubWeaponGauge
	{
		static private CanvasGroup	_group;
		static private Image		_subWeaponIcon;						// サブ武器ゲージのアイコン
		static private Image		_subWeaponGauge;					// サブ武器ゲージ
		/// <summary>
		/// Gauge length in check steps, twice the sub weapon's reload value.
		/// </summary>
		static private ushort		_reloadTime;						// ゲージ溜まる時間
		static private ushort		_cntTime;							// ゲージ溜まってる時間
		// サブ武器の設定
		static public void		setting( Transform canvas_tr, ushort reload_time )
		{
			GameObject	manage		= GameObjectFactory.create( "SubWeaponManage", "Weapon", 5, canvas_tr );
			_group	= Common.addComponent< CanvasGroup >( manage );
			_group.alpha			= 0f;
			GameObject	icon		= GameObjectFactory.create( "SubWeaponIcon", "Weapon", 5, _group.transform );
			_subWeaponIcon		= UIImageFactory.addImage( icon, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_weapon_icon" ), Vector3.one, false );
			_subWeaponIcon.color	= Color.black;
			icon.transform.localPosition	= new Vector3( 0f, 130f, 0f );
			GameObject	frame		= GameObjectFactory.create( "SubWeaponFrame", "Weapon", 5, _group.transform );
			UIImageFactory.addImage( frame, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_weapon_frame" ), Vector3.one, false );
			frame.transform.localPosition	= new Vector3( 0f, 70f, 0f );
			GameObject	gauge		= GameObjectFactory.create( "SubWeaponGauge", "Weapon", 5, _group.transform );
			_subWeaponGauge		= UIImageFactory.addImage( gauge, (Sprite)Singleton< StockImageData >.GetInstance().getLoadSpriteData( "pull_weapon_gauge" ), Vector3.one, false );
			_subWeaponGauge.type			= Image.Type.Filled;
			_subWeaponGauge.fillMethod	= Image.FillMethod.Radial180;										// 180°
			_subWeaponGauge.fillOrigin	= 0;																// Bottom
			_subWeaponGauge.fillClockwise	= true;															// 時計回り
			_subWeaponGauge.fillAmount	= 0f;
			gauge.transform.localPosition	= new Vector3( 0f, 70f, 0f );
			// One step is counted per setPos call while dragging; with a reload of 30, 60 calls
			// fill the gauge.
			_reloadTime		= (ushort) Mathf.RoundToInt( reload_time * 2 );
			_cntTime		= 0;
		}
		// 座標獲得
		static public Vector2	getPos()
		{
			return _group.transform.position;
		}
		// 座標設定
		static public	void	setPos( Vector2 pos )
		{
			// The gauge group fades in by 0.1 per call, so it is fully visible after about 10 drag
			// steps.
			if	( _group.alpha < 1f )
			{
				_group.alpha	+= 0.1f;
			}
			_group.transform.position	= pos;
			_cntTime	++;
			// The count is held at the maximum, so it cannot grow past _reloadTime, and the icon
			// turns white when full.
			if	( _cntTime >= _reloadTime )
			{
				_cntTime					= _reloadTime;
				_subWeaponIcon.color	= Color.white;
			}
			// For example, a count of 30 out of 60 gives 0.5, which sets both this gauge and the
			// target ring to half.
			float	rate		= (float)_cntTime / (float)_reloadTime;
			_subWeaponGauge.fillAmount		= rate;
			SubWeaponTarget.setGauge( rate );
		}
		static public	void	hide()
		{
			// Called from TouchManage.cancel, so every drag starts the gauge from empty.
			_group.alpha			= 0f;
			_cntTime				= 0;
			_subWeaponGauge.fillAmount	= 0f;
			_subWeaponIcon.color	= Color.black;
		}

		static public	bool	isGaugeMax()
		{
			return	( _cntTime >= _reloadTime );
		}
	}

	// ドラッグ処理
	private class TouchManage
	{
		// --- タッチ状態のenum ---
		internal enum TouchStatus
		{
			NONE,						// ボタンが押されていない
			SET_UP,						// 画面タッチ開始
			FIRE,						// 発射状態
			FIRE_END,					// 発射後
		}
		
	    /// <summary>
	    /// A drag must move more than this many world units from the touch start before the status
	    /// becomes FIRE.
	    /// </summary>
	    private	const	float		FIRE_DISTANCE	=	0.1f;			// 弾の発射位置から現在の位置の距離
	    private bool				_isTouch;							// タッチ有無
		private int					_touchCount;						// タッチ数
		private int					_touchCountBack;					// 前回のタッチ数
		internal TouchStatus		status;								// ボタンの状態
		private float				_triggerDis;						// 発射位置と今の距離
		private Vector3				_triggerBasePoint;					// 発射基準位置
		private Vector3				_triggerPoint;						// 発射した位置
		private Vector3				_targetPoint;						// 発射した方向
		private GameObject			_pullObj;							// ターゲット位置画像
		/// <summary>
		/// Set from CarData in setting.
		/// </summary>
		internal	float			pullRangeRate	= 1f;				// 引っ張る範囲
		/// <summary>
		/// check ignores input until setting has created the pull image.
		/// </summary>
		private	bool				_settingFlg;						// セットアップフラグ

		public void	setting( Transform pull_parent, Sprite pull_image )
		{
			_pullObj	= GameObjectFactory.create( "TouchPull", "Player", 0, pull_parent );
			SpriteRendererFactory.addSpriteRenderer( _pullObj, pull_image, Vector3.one, "Default", 0 );
			_pullObj.SetActive( false );
			_settingFlg	= true;
		}
		
		public void cancel()
		{
	        // Resets the drag and hides the gauge and target marker; Update calls it after a
	        // release and FixedUpdate calls it when attacking becomes impossible.
	        _isTouch            = false;
			_touchCount			= 0;
			_touchCountBack		= 0;
			_triggerDis			= 0f;
			if	( _pullObj.activeSelf )
			{	// アクティブなら
				_pullObj.SetActive( false );
			}
			SubWeaponGauge.hide();
			SubWeaponTarget.off();
			status				= TouchStatus.NONE;
		}

		public void check()
		{
			if	( !_settingFlg )
			{
				return;
			}
			// The current touch count is compared with the previous one to tell a new touch (0
			// before, >0 now), a held touch (both >0) and a release (0 now while touching).
			_touchCountBack	= _touchCount;								// 前回の画面タッチ数として保存
			_touchCount		= Input.touchCount;							// 現在の画面タッチ数を取得
			// 画面タッチ終了
			if		( ( _touchCount == 0 ) && ( _isTouch ) )
			{
				_isTouch    = false;
				if	( _pullObj.activeSelf )
				{	// アクティブなら
					_pullObj.SetActive( false );
				}
				status			= TouchStatus.FIRE_END;
			}
			// 画面タッチ開始
	        else if	( ( _touchCount > 0 ) && ( _touchCountBack == 0 ) )
			{
				_isTouch		= true;
				// The position comes from Input.mousePosition, converted to world space with the
				// main camera.
				_triggerBasePoint	= Camera.main.ScreenToWorldPoint( Input.mousePosition );
				_triggerPoint	= _triggerBasePoint;
				status			= TouchStatus.SET_UP;
			}
			// 画面タッチ中
	        else if	( ( _touchCount > 0 ) && ( _touchCountBack != 0 ) )
			{
				// Each held step also feeds the sub-weapon gauge and moves it under the finger.
				_triggerPoint	= Camera.main.ScreenToWorldPoint( Input.mousePosition );
				// サブ武器ゲージの座標を保存
				SubWeaponGauge.setPos(_triggerPoint);
				// Until the finger moves more than FIRE_DISTANCE from the start point the status
				// stays SET_UP.
				if	( !MathUtil.isInDistance2D( _triggerBasePoint, _triggerPoint, FIRE_DISTANCE ) )
				{
					if	( !_pullObj.activeSelf )
					{	// 非アクティブなら
						_pullObj.SetActive( true );
					}
					status		= TouchStatus.FIRE;
				}
			}
		}

		// ドラッグ先取得
		public Vector2		getTargetPos( Vector2 base_pos )
		{
			// The pull image is turned to the angle from the finger to base_pos and stretched to
			// 0.8 times the drag distance.
			float	angle	= MathUtil.getFromToAngle( _triggerPoint, base_pos );
			Vector3	e		= _pullObj.transform.localEulerAngles;
			e.z				= angle;
			_pullObj.transform.localEulerAngles	= e;

			// 弾発射目標位置
			_triggerDis		= MathUtil.getDistance2D( base_pos, _triggerPoint );
			// 距離に合わせて線を作る
			_pullObj.transform.localScale	= new Vector3( 1f, _triggerDis * 0.8f, 1f );
			// The aimed point lies dis = drag distance * pullRangeRate from base_pos, in the
			// direction angle + 90 degrees; a 1.5 unit drag with rate 2 puts it 3 units away.
			float	dis		= _triggerDis * pullRangeRate;
			float	radian	= ( angle + 90f ) * Mathf.Deg2Rad;
			Vector2	unitVec	= new Vector2( Mathf.Cos( radian ), Mathf.Sin( radian ) );
			_targetPoint	= base_pos + unitVec * dis;
			// A point outside the box x in [-2.25, 2.25], y in [-4, 4] is replaced, for each edge
			// it passes, by MathUtil.intersectLines of that edge and the line from base_pos to the
			// point.
			if	( _targetPoint.x > 2.25f )
			{
				_targetPoint	= MathUtil.intersectLines( new Vector2( 2.25f, 4f ), base_pos, new Vector2( 2.25f, -4f ), _targetPoint );
			}
			if	( _targetPoint.x < -2.25f )
			{
				_targetPoint	= MathUtil.intersectLines( new Vector2( -2.25f, -4f ), base_pos, new Vector2( -2.25f, 4f ), _targetPoint );
			}
			if	( _targetPoint.y > 4f )
			{
				_targetPoint	= MathUtil.intersectLines( new Vector2( -2.25f, 4f ), base_pos, new Vector2( 2.25f, 4f ), _targetPoint );
			}
			if	( _targetPoint.y < -4f )
			{
				_targetPoint	= MathUtil.intersectLines( new Vector2( -2.25f, -4f ), base_pos, new Vector2( 2.25f, -4f ), _targetPoint );
			}
			return	_targetPoint;
		}
	}
}
