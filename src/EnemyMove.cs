/*
 * Runs one pooled enemy through its lifecycle: wiring, reservation, setup, spawn, per-frame
 * movement, damage, death, explosion and deactivation for reuse. setupComponent and setGauge must
 * run before setup, which must run before pop, because those steps read the drop, gauge, smoke
 * particles and wave data. After pop, the owner calls manageUpdate each frame; it moves the enemy
 * by its AI type and scales _status.speed by the current MoveMode. Every damage path goes through
 * damage, which may call dead. dead starts waitBomb, which starts checkDeadBombAndReward, and that
 * ends by deactivating the object so OnDisable can reset it. _localPos holds the position; each
 * move adjusts it, recomputes z through changeSortingOrder and then writes it to the transform.
 */
using UnityEngine;
using System.Collections;

public class EnemyMove : MonoBehaviourCustom {
	/// <summary>
	/// Each AI update scales _status.speed by a factor chosen from this mode. changeMoveMode never
	/// leaves BrakeStop or DeadClash, so only pop and OnDisable can bring those back to Normal.
	/// </summary>
	private enum MoveMode
	{
		Normal,
		Brake,
		BrakeStop,
		LightClash,
		Clash,
		DeadClash,
		Stop,
	};

	/// <summary>
	/// manageUpdate hides and deactivates a moving enemy once MathUtil.isInDistance2D reports
	/// _localPos outside this distance.
	/// </summary>
	private const float HIDE_DISTANCE	= 8f;
	/// <summary>
	/// Number of AI frames a contact push lasts. updateAI multiplies it by 0.75 each frame, so
	/// about 0.056 of the push is left when it is zeroed.
	/// </summary>
	private const byte CONTACT_MOVE_TIME	= 10;
	public   float sortNo;

	private int _sortOrder = 999;
	private BattleData _battleData;										//	BattleDataクラスのインスタンス
	private WaveData _waveData;
	/// <summary>
	/// Damage flashes end on _defaultColor; hide applies the fully transparent _clearColor;
	/// damageAnim alternates the two damage colours.
	/// </summary>
	private Color _defaultColor	= new Color( 0.5f, 0.5f, 0.5f, 1f );	//	デフォルトカラー
	private Color _clearColor	= new Color( 0.5f, 0.5f, 0.5f, 0f );	//	透明カラー
	private Color _damageColor0	= new Color( 0.8f, 0.8f, 0.8f, 1f );	//	ダメージ色
	private Color _damageColor1	= new Color( 0.8f, 0.8f, 0.8f, 0.5f );	//	ダメージ色
	
	[SerializeField]
	private BattleData.WaveLvEnemyStatus _status = null;			//	ステータス

	private DeadObjectManage _deadObjectManage = null;	//	消滅オブジェクト管理クラス

	private SpriteRenderer _spriteRenderer;
	private Transform _playerTransform;									//	playerのトランスフォーム
	private Vector3 _playerPos;											//	playerの位置
	[SerializeField]
	private Vector3 _targetPos;											//	目標位置
	private Vector3 _localPos;											//	ローカル位置
	[SerializeField]
	private bool	_moveFlg;											//	移動フラグ
	[SerializeField]
	private Vector3 _movePos;											//	移動位置
	[SerializeField]
	private Vector3 _moveContactPos;									//	触れた時の移動位置
	/// <summary>
	/// Added to z by changeSortingOrder: -5 for trigger-collider enemies, 0 for solid ones.
	/// </summary>
	private float _subPosZ;
	/// <summary>
	/// Counts type-0 aiNo-0 movement frames, up to 20, to limit how long the enemy re-aims at the
	/// player.
	/// </summary>
	private byte _moveCnt;												//	移動カウント
	private byte _contactMoveCnt;										//	触れた時の移動カウント

	private EnemyManage _manage;							//	EnemyManageクラスのインスタンス
	private EnemyBomb _enemyBomb;							//	敵の自爆用クラス
	private EnemyGauge _enemyGauge;							//	敵ゲージ
	private EnemyDrop _enemyDrop;							//	敵ドロップ
	private EnemyKnocBack	_enemyKnocBack;					//	小突き戻りクラス

	private ParticleSystem _rewardCoinParticle;				//	報酬用コインパーティクル
	private ParticleSystem _bombParticle;					//	爆破用パーティクル
	private ParticleSystem[] _kemuParticle;					//	煙用パーティクル

	/// <summary>
	/// Stays -1 until entryDeadObj registers a dead object; passed to fadeOut on every
	/// manageUpdate.
	/// </summary>
	private int _deadObjectIndex;							//	消滅オブジェクト用インデックス

	private Collider2D _coll;								//	当たり判定
	private Rigidbody2D _rigidbody;							//	リジッドボディ

	private bool _deadFlg;									//	死亡フラグ
	private Coroutine _damageAnimCor;
	private SpriteAnimation _animManage;					//	アニメーション管理クラス

	/// <summary>
	/// Set by setupReserve and cleared by pop, hideDead and OnDisable, so a pooled enemy cannot be
	/// claimed twice.
	/// </summary>
	private bool _setupReserveFlg;							//	初期化予約フラグ

	[SerializeField]
	private MoveMode moveMode = MoveMode.Normal;
	/// <summary>
	/// Resets per-spawn state so the pooled object can be reused: StopAllCoroutines ends any
	/// running flash, bomb wait, cleanup, wobble or speed coroutine, and the flags and mode go back
	/// to their defaults.
	/// </summary>
	private void OnDisable(){
		StopAllCoroutines();
		_damageAnimCor	= null;
		_setupReserveFlg	= false;
		_moveFlg			= false;
		_deadFlg			= false;
		_sortOrder = 999;
		moveMode			= MoveMode.Normal;
		_stopCriminal = null;
		if (_enemyGauge != null) {
			_enemyGauge.gameObject.SetActive (false);
		}
		if (_enemyDrop != null) {
			_enemyDrop.gameObject.SetActive (false);
		}
		if (_rewardCoinParticle != null) {
			_rewardCoinParticle.Clear (true);
		}
		if (_bombParticle != null) {
			_bombParticle.Clear (true);
		}
	}

	private void OnDestroy(){
		_status = null;
		_manage = null;
		_enemyBomb = null;
		_enemyGauge = null;
		_enemyDrop = null;
	}

	/// <summary>
	/// _rigidbody may be null here; setup adds or destroys it according to each spawn's status.
	/// </summary>
	private void Awake(){
		_spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		_enemyKnocBack = new EnemyKnocBack( gameObject );
		_coll = gameObject.GetComponent<Collider2D>();
		_rigidbody = gameObject.GetComponent<Rigidbody2D>();
		if (_animManage == null) {
			_animManage = new SpriteAnimation (gameObject);
		}
		_damageAnimCor	= null;
		_setupReserveFlg	= false;
		_battleData = null;
		_manage = null;
	}
	
	/// <summary>
	/// The frozen enemy this one ran into; while in Stop mode, manageUpdate waits for it to die.
	/// </summary>
	[SerializeField]
	private EnemyMove _stopCriminal;
	/// <summary>
	/// Branches are checked in order. A dead or DeadClash enemy turns its collider off. A "Unit"
	/// hit is a clash with the player. A non-frozen aiType-0 enemy stops only behind a frozen
	/// enemy. Any other moving enemy hitting an "Enemy" gets pushed away.
	/// </summary>
	private void OnCollisionEnter2D( Collision2D coll ){
		if (moveMode == MoveMode.DeadClash || _deadFlg) {
			_coll.enabled = false;
		} else if (coll.collider.tag == "Unit") {
			damageClash ();
		} else if (_status.aiType == 0) {
			if (!_status.posFleez) {
				_stopCriminal = coll.gameObject.GetComponent<EnemyMove> ();
				if (_stopCriminal.isFleez ()) {
					changeMoveMode (MoveMode.Stop);
				} else {
					_stopCriminal = null;
				}
			}
		} else if (coll.collider.tag == "Enemy" && _moveFlg) {
			Vector2 col_pos = (Vector2)coll.collider.transform.localPosition;
			// The push is applied at once and also stored, so updateAI keeps adding it, decaying,
			// for CONTACT_MOVE_TIME frames.
			_moveContactPos = _enemyKnocBack.clashKnockBack (_localPos, (Vector3)col_pos, _status.speed, _status.speed_base, 0.75f);
			_localPos += _moveContactPos;
			changeSortingOrder( ref _localPos );
			transform.localPosition = _localPos;

			// With knock_back_impact 0 the product is 0 and no knock-back starts.
			float knock_back = 5f * _status.knock_back_impact;
			if (knock_back > 0f) {
				_enemyKnocBack.knockBack (knock_back, col_pos, false);
			}
			_contactMoveCnt = CONTACT_MOVE_TIME;
		}
	}
	
	//================================================================================
	//	敵を更新処理する
	//================================================================================
	public void manageUpdate(){
		// Movement runs only when _moveFlg is set and the enemy is not blocked. A blocked enemy
		// switches back to Normal once its blocker reports isDead.
		if (_moveFlg && moveMode != MoveMode.Stop) {
			updateAI ();

			// An enemy that leaves the area without being killed may still count as a required
			// kill, so the player is moved to the same wave action that checkDeadBombAndReward
			// uses.
			if( !MathUtil.isInDistance2D( _localPos, HIDE_DISTANCE ) ){
				//	必ず撃破の場合
				if( _status.need_kill && _waveData.killNeedNextWaveLv() ){
					//	撃破数不足を追加
					_battleData.getPlayerMove().changeMoveModeWaveLvUp( 25, 0 );
				}
				hideDead();
			}
		} else if (moveMode == MoveMode.Stop && _stopCriminal.isDead ()) {
			changeMoveMode (MoveMode.Normal );
			_stopCriminal = null;
		}
		// These run even when the enemy is not moving, so dying or blocked enemies still animate,
		// explode and fade.
		_enemyKnocBack.knockBackUpdate();

		_animManage.animUpdate();
		_enemyBomb.bombUpdate();
		_enemyGauge.gaugeUpdate();
		_deadObjectManage.fadeOut( _deadObjectIndex );
	}
	
	//================================================================================
	//	AIを更新する
	//================================================================================
	private void updateAI(){
		// An aiType-0 aiNo-6 enemy returns here and skips decay, speed modes and the timer.
		if (_status.aiType == 0) {
			if( _status.aiNo == 6 ){
				return;
			}
			type0_AI ();
		} else {
			type1_AI ();
		}

		// Decays the stored contact push. Example: a push of 0.1 becomes 0.075 and then 0.056, and
		// it is zeroed when the counter reaches 0.
		if (_contactMoveCnt > 0) {
			_contactMoveCnt--;
			_moveContactPos *= 0.75f;
			if (_contactMoveCnt <= 0) {
				_moveContactPos = Vector3.zero;
			}
		}

		// Normal recovers 12% per frame, capped at speed_base: with base 1 and speed 0.5, the
		// speed goes 0.56, 0.627 and so on. Brake falls from full speed below 5% in about 49
		// frames, then returns to Normal. LightClash cuts speed once by 0.65.
		if (moveMode == MoveMode.Normal) {
			if (_status.speed < _status.speed_base) {
				changeSpeed (1.12f);
				if (_status.speed > _status.speed_base) {
					_status.speed = _status.speed_base;
				}
			}
		} else if (moveMode == MoveMode.Brake) {
			changeSpeed (0.94f);
			if (_status.speed < _status.speed_base * 0.05f) {
				changeMoveMode (MoveMode.Normal);
			}
		} else if (moveMode == MoveMode.BrakeStop) {
			changeSpeed (0.9f);
		} else if (moveMode == MoveMode.LightClash) {
			changeSpeed (0.65f);
			changeMoveMode (MoveMode.Normal);
		} else if (moveMode == MoveMode.Clash || moveMode == MoveMode.DeadClash) {
			changeSpeed (0.93f);
			// From full speed, DeadClash drops below half speed after about 10 frames at 0.93.
			// dead(0) then runs in DeadClash, so no score or reward is granted.
			if (moveMode == MoveMode.DeadClash && _status.speed < _status.speed_base * 0.5f) {
				dead (0);
			}
		}


		//	タイマー消滅
		if( _battleData.isGameModeGo() && _status.need_kill && _waveData.isNextWaveLv() ){
			deadTimer();	//	タイマー消滅
		}
	}
	
	//================================================================================
	//	AIの更新:プレイヤー行動:静止
	//================================================================================
	private void type0_AI(){
		//	作成した弾丸オブジェクトを描画(位置情報更新)する
		if( !MathUtil.isInDistance2D( _localPos, _targetPos, 0.1f ) ){
			_movePos = Vector2.MoveTowards( _localPos, _targetPos, _status.speed );
			_localPos = _movePos + _moveContactPos + (Vector3)_enemyKnocBack.knockBackVec;
			_localPos.z = Mathf.Floor( _localPos.y / 0.5f ) * 0.5f + _subPosZ;
			changeSortingOrder( ref _localPos );
			transform.localPosition = _localPos;

			// On moving frames 0, 5, 10 and 15 the target is re-aimed at the player with up to
			// ±0.35 x jitter, so there are four re-aims in total.
			if( _status.aiType == 0 && _status.aiNo == 0 && _moveCnt < 20 ){
				if( _moveCnt % 5 == 0 ){
					_playerPos = _playerTransform.position;
					_targetPos = _playerPos;
					_targetPos.x += Random.Range( -0.35f, 0.35f );
				}
				_moveCnt++;
			}
		} else {
			_moveFlg = false;
		}
	}
	
	//================================================================================
	//	AIの更新:モブ:行動
	//================================================================================
	private void type1_AI(){

		// aiNo 6 only scrolls with the car speed. Other numbers recompute their heading only in
		// Normal mode; in other modes they keep the last _movePos, which changeSpeed keeps scaling
		// down.
		if (_status.aiNo == 6) {
			_localPos.y += Singleton<CarData>.GetInstance ().getSpeed ();
			changeSortingOrder( ref _localPos );
			transform.localPosition = _localPos;
		} else {
			//	作成した弾丸オブジェクトを描画(位置情報更新)する
			if (moveMode == MoveMode.Normal) {
				float speed = _status.speed;
				// getFromToAngle plus 90 degrees is turned into a unit vector; for example, an
				// angle of 0 gives the heading (0, 1).
				float rotate = MathUtil.getFromToAngle (_localPos, _targetPos) + 90f;
				rotate *= Mathf.Deg2Rad;
				Vector3 move_vec = new Vector2 (Mathf.Cos (rotate), Mathf.Sin (rotate));
				_movePos = move_vec * speed;
			}
			_localPos += _movePos + _moveContactPos + (Vector3)_enemyKnocBack.knockBackVec;
			_localPos.y += Singleton<CarData>.GetInstance ().getSpeed ();
			changeSortingOrder( ref _localPos );
			transform.localPosition = _localPos;

			// Below y -7 every enemy enters DeadClash. Between -7 and -6, aiNo 1 brakes instead.
			// Because DeadClash is sticky, repeated calls on later frames change nothing.
			if( _localPos.y < -6f ){
				if (_localPos.y < -7f) {
					changeMoveMode (MoveMode.DeadClash);
				} else if (_status.aiNo == 1) {
					changeMoveMode (MoveMode.Brake);
				} else {
					changeMoveMode (MoveMode.DeadClash);
				}
			}
			// Smoke follows enemy and car speed, with the car part (speed × 20) capped at 3.5.
			// Example: car 0.1 and enemy 0.05 give startSpeed 1 + 0.015 + 2 = 3.015 and alpha
			// 0.15.
			for (int i = 0; i < _kemuParticle.Length; i++) {
				float car_speed = Singleton<CarData>.GetInstance ().getSpeed () * 20f;
				if (car_speed > 3.5f) {
					car_speed = 3.5f;
				}
				_kemuParticle [i].startSpeed = 1f + _status.speed * 0.3f + car_speed;
				Color col = _kemuParticle [i].startColor;
				col.a = _status.speed * 0.3f * 10f;
				_kemuParticle [i].startColor = col;
			}
		}
	}
	
	/// <summary>
	/// BrakeStop and DeadClash are never overwritten here.
	/// </summary>
	private void changeMoveMode( MoveMode mode ){
		if (moveMode != MoveMode.BrakeStop && moveMode != MoveMode.DeadClash) {
			moveMode = mode;
		}
	}
	
	/// <summary>
	/// Scaling _movePos as well slows enemies that are coasting on a kept step vector outside
	/// Normal mode.
	/// </summary>
	private void changeSpeed( float rate ){
		_status.speed *= rate;
		_movePos *= rate;
	}
	
	//================================================================================
	//	コンポーネントをセットアップする
	//================================================================================
	public void setupComponent( int list_index ){
		// One-time wiring. It requires children named "Bomb", "ParticleCoin", "ParticleBomb" and
		// "ParticleKemu", a parent holding EnemyManage, and a scene object named "OwnUnit".
		GameObject enemy_drop = GameObjectFactory.create( "EnemyDrop", "Enemy", 11, transform );
		SpriteRenderer enemy_drop_sprite_renderer = SpriteRendererFactory.addSpriteRenderer( enemy_drop, null, Vector3.one, "EnemyUI", 5 );
		_enemyDrop = Common.addComponent<EnemyDrop>( enemy_drop );
		_enemyDrop.setup( enemy_drop_sprite_renderer );

		GameObject bomb_obj = Common.getChildGameObject( transform, "Bomb" );
		_enemyBomb = new EnemyBomb( bomb_obj, this );
		bomb_obj.SetActive( false );

		_rewardCoinParticle = Common.getChildComponent<ParticleSystem>( transform, "ParticleCoin" );
		_bombParticle = Common.getChildComponent<ParticleSystem>( transform, "ParticleBomb" );
		_bombParticle.transform.SetParent( bomb_obj.transform );
		ParticleSystem kemu = Common.getChildComponent<ParticleSystem>( transform, "ParticleKemu" );
		// GetComponentsInChildren also returns the ParticleKemu system itself, and pop and hide
		// address element 0.
		_kemuParticle = kemu.GetComponentsInChildren<ParticleSystem>();
		_enemyBomb.setup( _bombParticle );

		GameObject manage_obj = gameObject.transform.parent.gameObject;
		_manage = manage_obj.GetComponent<EnemyManage>();
		
		_playerTransform = GameObject.Find( "OwnUnit" ).transform;

		_battleData = Singleton<BattleData>.GetInstance();
		_waveData = Singleton<WaveData>.GetInstance();
		_deadObjectManage = Singleton<DeadObjectManage>.GetInstance();

		_deadObjectIndex = -1;
	}
	
	//================================================================================
	//	セットアップ出来るか設定予約する
	//================================================================================
	public bool setupReserve(){
		// Refuses a dead or already reserved enemy; a successful call marks it reserved until pop
		// or hideDead clears the mark.
		if( _deadFlg || _setupReserveFlg ){
			return false;
		}

		_setupReserveFlg = true;

		return true;
	}

	//================================================================================
	//	セットアップ予約をしているかを返す
	//================================================================================
	public bool isReserve(){
		return _setupReserveFlg;
	}

	//================================================================================
	//	セットアップする
	//================================================================================
	public void setup( uint object_id, ushort ai, float pop_x, float pop_y, float pop_range, byte need_kill, int drop_id ){
		if( _playerTransform == null ){
			//	playerのトランスフォームを取得
			_playerTransform = GameObject.Find( "OwnUnit" ).transform;
		}
		//	playerの位置を取得
		_playerPos = _playerTransform.position;

		// A fresh status is built on every spawn because speed and hp are changed in place during
		// play. aiNo is the value modulo 1000, so an ai of 1006 gives aiNo 6.
		_status = new BattleData.WaveLvEnemyStatus( _waveData.getEnemyParam( object_id ) );
		_status.ai = ai;
		_status.aiType = Common.getDigitValue( ai, 5 );
		_status.aiNo = (ushort)Mathf.FloorToInt(ai % 1000);
		_status.need_kill = (need_kill == 0 ) ? false : true;
		_status.drop_id = drop_id;

		//	出現位置をずらす
		float length = Random.Range( 0f, pop_range );
		float random_rotate = ( Random.Range( -45f, 45f ) + 90f ) * Mathf.Deg2Rad;
		Vector3 random_pos = new Vector2( Mathf.Cos( random_rotate ), Mathf.Sin( random_rotate ) );
		Vector3 pop_pos = new Vector3( pop_x, pop_y, 0f );
		pop_pos += random_pos * length;
		transform.localPosition = pop_pos;
		
		//	回転の初期化
		transform.rotation = Quaternion.identity;
		//	スケールの初期化
		transform.localScale = Vector3.one;

		//	死亡フラグを初期化
		_deadFlg = false;

		//	画像サイズを取得
		_coll.enabled = true;
		((CircleCollider2D)_coll).radius = Singleton<ObjectImageSliceManage>.GetInstance().getCollRadius( _status.image_id );
		_coll.offset = Singleton<ObjectImageSliceManage>.GetInstance().getCollOffset( _status.image_id );
		// Enemies whose object_collider is 0 become triggers and sit 5 units lower in z.
		if (_status.object_collider == 0) {
			_subPosZ = -5f;
			_coll.isTrigger = true;
		} else{
			_subPosZ = 0f;
			_coll.isTrigger = false;
		}

		//	リジッドボディの作成処理
		if (_status.posFleez || _status.speed_base == 0f || _status.aiType == 1 ) {
			if (_rigidbody == null) {
				_rigidbody = Common.addComponent<Rigidbody2D> (gameObject);
			}
			_rigidbody.constraints = RigidbodyConstraints2D.FreezeRotation;
			_rigidbody.mass = 100f;
			_rigidbody.gravityScale = 0;
			transform.rotation = Quaternion.identity;
		} else {
			if( _rigidbody != null ){
				Destroy( _rigidbody );
			}
			_rigidbody = null;
		}

		//	ノックバックをリセット
		_enemyKnocBack.reset();
		//	ゲージをセットアップ
		_enemyGauge.setting( _status );
		_enemyDrop.setting( _status.drop_id );

		// Sprite sets follow the pattern "object_<image_id>_<n>": 0 is the entry animation, 1 the
		// loop and 2 the death. An entry animation holds movement until endStartAnim runs.
		if( _status.entryAnimFlg ){
			byte animWait = Singleton<ObjectImageSliceManage>.GetInstance().getAnimWait( _status.image_id, 0 );
			_animManage.setImage( Singleton<StockImageData>.GetInstance().getSliceSprite( "object_" + _status.image_id + "_0" ), false, false, 0, animWait );
			_animManage.setSpriteInfo( tag, "Enemy", 0 );
			_animManage.setAnimEndAction( endStartAnim );
			_moveFlg = false;
		} else {
			byte animWait = Singleton<ObjectImageSliceManage>.GetInstance().getAnimWait( _status.image_id, 1 );
			_animManage.changeImage( Singleton<StockImageData>.GetInstance().getSliceSprite( "object_" + _status.image_id + "_1" ), true, false, 0, animWait );
			_animManage.setSpriteInfo( tag, "Enemy", 0 );
			_animManage.setAnimEndAction( null );
			_moveFlg = true;
		}
		_animManage.setColor( _defaultColor, _clearColor );

		// Measured after the image is assigned; damage passes it to isInArea.
		_status.size = Common.getSpriteSize( _spriteRenderer.sprite );
	}
	
	//================================================================================
	//	出現の初期化処理
	//================================================================================
	public void pop(){
		// Chooses the target from aiType and aiNo. Unlisted aiNo values keep the previous
		// _targetPos.
		_localPos = transform.localPosition;
		_playerPos = _playerTransform.position;
		if( _status.aiType == 0 ){
			if( _status.aiNo == 0 ){
				_targetPos = _playerPos;
				_targetPos.x += Random.Range( -0.35f, 0.35f );

				//	目的位置の角度を求める
				float rotate = MathUtil.getFromToAngle( _targetPos, _localPos );
				//	ローカル角度に反映
				Vector3 euler = transform.localEulerAngles;
				euler.z = rotate;
				transform.localEulerAngles = euler;
			} else if( _status.aiNo == 1 ){
				// The target is the unit direction times 10, an absolute point, not an offset from
				// the enemy.
				float rotate_rb = MathUtil.getFromToAngle( _playerPos, _localPos ) + 90;
				rotate_rb *= Mathf.Deg2Rad;
				Vector3 move_vec = new Vector2( Mathf.Cos( rotate_rb ), Mathf.Sin( rotate_rb ) );

				_targetPos = move_vec * 10f;

				//	目的位置の角度を求める
				float rotate = MathUtil.getFromToAngle( _localPos, _targetPos );
				//	ローカル角度に反映
				Vector3 euler = transform.localEulerAngles;
				euler.z = rotate;
				transform.localEulerAngles = euler;
			} else if( _status.aiNo == 2 ){	//	下通過
				_targetPos = _localPos;
				_targetPos.y = -10f;
			} else if( _status.aiNo == 3 ){	//	上通過
				_targetPos = _localPos;
				_targetPos.y = 10f;
			} else if( _status.aiNo == 4 ){	//	右通過
				_targetPos = _localPos;
				_targetPos.x = 10f;
			} else if( _status.aiNo == 5 ){	//	左通過
				_targetPos = _localPos;
				_targetPos.x = -10f;
			} else if( _status.aiNo == 6 ){	//	停まり
				_targetPos = _localPos;
				_status.speed = 0f;
			}
		} else {
			if( _status.aiNo == 0 ){
				_targetPos = _playerPos;
				_targetPos.x -= Random.Range( -0.35f, 0.35f );
				_targetPos.y -= 5f;
			} else if( _status.aiNo == 1 ){	//	通過退避
				_targetPos = _localPos;
				_targetPos.y = -10f;
			} else if( _status.aiNo == 6 ){	//	停まり
				_targetPos = _localPos;
				_status.speed = 0f;
			}
		}
		// Copies y into z on the target and the first step before any movement.
		_targetPos.z = _targetPos.y;
		_moveContactPos = Vector2.zero;
		_movePos = Vector2.MoveTowards( _localPos, _targetPos, _status.speed );
		_movePos.z = _movePos.y;

		_setupReserveFlg	= false;
		_moveCnt			= 0;
		_contactMoveCnt		= 0;
		_stopCriminal = null;
		moveMode			= MoveMode.Normal;
		//	ゲームオブジェクトをアクティブに
		gameObject.SetActive( true );

		_animManage.startAnim();
		// In go mode a need_kill enemy either vanishes at once, if the next wave level is already
		// reached, or adds to the required-kill count. Otherwise smoke starts, and for aiNo other
		// than 6 the target-wobble and speed-drift coroutines start.
		if( _battleData.isGameModeGo() ){
			if( _status.need_kill ){
				if( _waveData.isNextWaveLv() ){
					//	消滅
					hideDead();
				} else {
					//	必ず撃破が必要な敵の数を加算
					_waveData.addNeedNextWaveLv();
				}
			}
		} else {
			for (int i = 0; i < _kemuParticle.Length; i++) {
				// Example: enemy speed 0.05 with car speed 0.1 gives startSpeed 1 + 0.05 + 2 =
				// 3.05 and alpha 0.5.
				_kemuParticle [i].startSpeed = 1f + _status.speed * 1f + Singleton<CarData>.GetInstance().getSpeed() * 20f;
				Color col = _kemuParticle [i].startColor;
				col.a = _status.speed * 10f;
				_kemuParticle [i].startColor = col;
			}
			_kemuParticle [0].Play ();
			if (_status.aiNo != 6) {
				StartCoroutine (moveTarget ());
				StartCoroutine (changeSpeed ());
			}
		}
		
		changeSortingOrder( ref _localPos );
		transform.localPosition = _localPos;
	}
	
	/// <summary>
	/// Called when the entry animation ends; it switches to the looping set 1 and allows movement.
	/// </summary>
	private void endStartAnim(){
		byte animWait = Singleton<ObjectImageSliceManage>.GetInstance().getAnimWait( _status.image_id, 1 );
		_animManage.changeImage( Singleton<StockImageData>.GetInstance().getSliceSprite( "object_" + _status.image_id + "_1" ), true, false, 0, animWait );
		_animManage.setAnimEndAction( null );
		_animManage.startAnim();
		
		//	移動OK
		_moveFlg = true;
	}
	
	/// <summary>
	/// Must run before setup, because setup calls _enemyGauge.setting.
	/// </summary>
	public void setGauge( EnemyGauge gauge ){
		_enemyGauge = gauge;
		_enemyGauge.entry( this );
	}
	
	//================================================================================
	//	弾丸によるダメージを与える
	//================================================================================
	public void damageBullet( WeaponParam weapon_param ){
		damage( weapon_param.power, weapon_param.attribute, weapon_param.knock_back );
	}
	
	/// <summary>
	/// The cast truncates: power 10 with decayRate 0.55 deals 5. A result of 0 is rejected by
	/// damage.
	/// </summary>
	public void damageBulletMultiple( WeaponParam weapon_param ){
		ushort bullet_power = (ushort)( weapon_param.power * weapon_param.decayRate );
		float knock_back = weapon_param.knock_back * weapon_param.decayRate;
		damage( bullet_power, weapon_param.attribute, knock_back );
	}
	
	//================================================================================
	//	爆発によるダメージを与える
	//================================================================================
	public void damageBomb( int power ){
		// Attribute 1 with no knock-back.
		damage( power, 1, 0f );
	}
	
	//================================================================================
	//	衝突によるダメージを与える
	//================================================================================
	public void damageClash(){
		// Pushes the enemy away from the player, locks it in DeadClash and deals hp_max with
		// attribute -1, which skips attribute scaling. Being in DeadClash before dead runs means
		// no reward is granted. If damage returns early, the DeadClash slowdown still kills the
		// enemy. The player then takes this enemy's power, and the battle ends if the player dies.
		if( _deadFlg ){
			return;
		}
		_moveContactPos = _enemyKnocBack.clashKnockBack( _localPos, (Vector3)(Vector2)_playerTransform.position, _status.speed, _status.speed_base, 0.8f);
		_localPos += _moveContactPos;
		changeSortingOrder( ref _localPos );
		transform.localPosition = _localPos;
		_contactMoveCnt = CONTACT_MOVE_TIME;
		
		changeMoveMode( MoveMode.DeadClash );

		//	最大HP値をダメージ量に
		int power = Mathf.FloorToInt( _status.hp_max * 1f );
		//	弾丸によるダメージ
		damage( power, -1, 3f );
		
		//	主人公HPを削る
		_battleData.playerDamage( _status.power );
		
		if( _battleData.isPlayerDead() ) 
		{	//	主人公が死んだ
			//	リザルト:戦闘敗北へ
			_manage.resultEnemyWin();
		}
	}

	//================================================================================
	//	ダメージを与える
	//================================================================================
	public void damage( long power, short attr, float knock_back ){
		//	死亡したなら処理を行わない
		if (_deadFlg)
			return;
		//	未入力防止
		if( power <= 0 ){
			return;
		}

		//	位置がフレーム内かを調べる
		if( !_battleData.isInArea( _localPos, _status.size ) ){
			return;
		}
		//	リザルトに入る時のダメージ
		if( _battleData.isRewardConfirm() ){
			return;
		}
		//	属性による威力の計算
		if( attr != -1 ){
			power = _status.getDamageAttributeCalculation( power, (byte)attr );
		}

		// Example: hp 30 and power 45 give -15, clamped to 0, and dead(45) runs. hp 100 and power
		// 30 leave 70, start a flash and update the gauge.
		long set_hp = _status.hp - power;
		if ( set_hp <= 0) {
			set_hp = 0;
			//	死亡処理
			dead( power );
		} else {
			if (_damageAnimCor == null) {
				_damageAnimCor = StartCoroutine( damageAnim() );
			}
			//	ゲージの値更新
			_enemyGauge.updateHp( (uint)set_hp );
		}
		// Knock-back applies even on a killing hit if the enemy is moving, and the resulting speed
		// is held at no less than 25% of base.
		if (_moveFlg) {
			knock_back *= _status.knock_back_impact;
			if (knock_back > 0) {
				_enemyKnocBack.knockBack (knock_back, _targetPos, false);
				_status.speed *= _enemyKnocBack.getKnocBackSpeedRate ();
				if (_status.speed < _status.speed_base * 0.25f) {
					_status.speed = _status.speed_base * 0.25f;
				}
			}
		}

		// hp is written last; set_hp has already been clamped to at least 0.
		_status.hp = (uint)set_hp;
	}

	/// <summary>
	/// div_value rises with cnt, so over six frames the colours run 0, 1, 1, 0, 0, 0. Clearing
	/// _damageAnimCor at the end lets the next hit flash again.
	/// </summary>
	private IEnumerator damageAnim(){
		int cnt = 0;
		int div_value = 2;
		while( cnt < 6 ){
			div_value = Mathf.FloorToInt( 2 + cnt * 0.65f );
			if( cnt % div_value == 0 ){
				_spriteRenderer.color = _damageColor0;
			} else {
				_spriteRenderer.color = _damageColor1;
			}
			cnt++;
			yield return null;
		}
		_spriteRenderer.color = _defaultColor;
		_damageAnimCor	= null;
	}

	//================================================================================
	//	死亡処理
	//================================================================================
	public void dead( long power ){
		//	既に死亡しているなら処理を行わない
		if( _deadFlg ){
			return;
		}

		if( _damageAnimCor != null ){
			StopCoroutine( _damageAnimCor );
			_damageAnimCor	= null;
		}
		_animManage.stopAnim();
		_coll.enabled	= false;
		_deadFlg = true;
		if (moveMode != MoveMode.DeadClash) {
			//	死亡数の加算
			_battleData.addObjectDead( _status.deadImageNo );

			if( _status.reward_type == 0 && _status.reward_num > 0 ){
				_rewardCoinParticle.transform.rotation = Quaternion.identity;
				_rewardCoinParticle.Play();
				StartCoroutine( seCoin() );
			}

			_enemyDrop.animStart();
			RewardManage reward = SingletonMonoBehaviour<RewardManage>.GetInstance ();
			reward.addScore( _status.id, _status.score, _localPos );

			reward.addDrop( _status.drop_id );
			if( _status.reward_type == 0 ){
				reward.addGold( _status.reward_num );
			}
		}
		// Has no effect when the mode is already DeadClash or BrakeStop.
		changeMoveMode( MoveMode.Clash );

		StartCoroutine( waitBomb() );

		//	SEを再生
		SingletonMonoBehaviour<AudioManage>.GetInstance().playSe( AudioSeType.OBJECT_DEAD, 0 );
	}

	//================================================================================
	//	タイマー死亡処理
	//================================================================================
	public void deadTimer(){
		// Only marks the enemy; the DeadClash slowdown in updateAI kills it.
		if( !_deadFlg ){
			changeMoveMode( MoveMode.DeadClash );
		}
	}

	/// <summary>
	/// Ignored for dead or blocked enemies.
	/// </summary>
	public void brakeStop(){
		if (!_deadFlg && moveMode != MoveMode.Stop) {
			changeMoveMode( MoveMode.BrakeStop );
		}
	}

	public bool isDead(){
		return _deadFlg;
	}
	
	//================================================================================
	//	消滅オブジェクト生成要求
	//================================================================================
	private void entryDeadObj(){
		// The returned index is what manageUpdate passes to fadeOut.
		Vector2 pivot_move = Singleton<ObjectImageSliceManage>.GetInstance().getPivotMove( _status.image_id );
		_deadObjectIndex = _deadObjectManage.entryAddObj( gameObject, _status.deadImageNo, pivot_move );
	}
	
	/// <summary>
	/// Waits max(bomb_wait, death animation length) frames less one, since the loop pre-decrements:
	/// a wait of 5 yields 4 frames. Then it explodes if bomb_range is positive, otherwise it hides.
	/// A DeadClash explosion is shown without dealing damage.
	/// </summary>
	private IEnumerator waitBomb(){
		//	ゲージを消去
		_enemyGauge.gameObject.SetActive( false );	//	ゲージを非表示
		//	爆発フレームに移行
		byte animWait = Singleton<ObjectImageSliceManage>.GetInstance().getAnimWait( _status.image_id, 2 );
		_animManage.changeImage( Singleton<StockImageData>.GetInstance().getSliceSprite( "object_" + _status.image_id + "_2" ), true, false, 0, animWait );
		_animManage.startAnim();
		int anim_time = _animManage.getAnimTime();
		
		//	待ち時間の取得
		int wait = _status.bomb_wait;
		if( wait < anim_time ){
			wait = anim_time;
		}

		if( wait > 0 || _status.bomb_range > 0f ){
			while( (wait -= 1) > 0 ){
				yield return null;
			}
			//	爆発処理
			if (_status.bomb_range > 0f) {
				_battleData.shakeScreen(_status.shake);
				_status.speed = 0f;
				bool damage_flg = true;
				if (moveMode == MoveMode.DeadClash) {
					damage_flg = false;
				}
				_enemyBomb.deadBomb (_status.power, _status.bomb_image_rate, _status.bomb_range, damage_flg);
				//	SEを再生
				SingletonMonoBehaviour<AudioManage>.GetInstance ().playSe (AudioSeType.OBJECT_BOMB, 0);
			} else {
				hide();
			}
		} else {
			//	消し込みで終了する
			hide();
		}

		
		//	消滅オブジェクト情報を生成要求をする
		entryDeadObj();

		//	消去処理まで待つ
		StartCoroutine( checkDeadBombAndReward() );
	}
	
	//================================================================================
	//	消去処理
	//================================================================================
	private IEnumerator checkDeadBombAndReward(){
		//	爆発終了まで待つ
		//	リソース解放でエラーになる可能性有り
		if( _enemyBomb.isBomb() ){
			while( !_enemyBomb.isBombDead() ){
				yield return null;
			}
		}

		//	必ず撃破の場合
		if( _status.need_kill ){
			//	必要数が減ってなく、プレイヤーが生存していたら
			if( !_battleData.isPlayerDead() && _waveData.killNeedNextWaveLv() ){
				//	撃破数不足
				//	撃破時間
				byte action_id = 25;
				//	敵の上で戦闘
				byte fixed_position = 0;
				_battleData.getPlayerMove().changeMoveModeWaveLvUp( action_id, fixed_position );
			}
		}
		//	処理待ち処理
		bool bomb_flg = _enemyBomb.isBomb();
		while( _enemyDrop.isAnim() || _enemyBomb.isBomb() || _rewardCoinParticle.isPlaying || _rewardCoinParticle.IsAlive() ){
			//	爆発中なら、爆発終了時に必ず非表示にする
			if( bomb_flg && _enemyBomb.isBomb() ){
				//	コインパーティクルが再生中なら、停止させる
				_rewardCoinParticle.Stop();
			}
			yield return null;
		}

		//	ドロップアイテムゲームオブジェクトを非アクティブに
		_enemyDrop.gameObject.SetActive( false );
		//	ゲームオブジェクトを非アクティブに
		gameObject.SetActive( false );
	}

	//================================================================================
	//	移動速度変更処理
	//================================================================================
	private IEnumerator changeSpeed(){
		int cnt = 0;
		float speed_rate = 1f;
		int turn_time = 10;
		while( !_deadFlg ){
			_status.speed *= speed_rate;
			cnt++;
			if( cnt == turn_time * 1 ){
				speed_rate *= 1.002f;
			} else if( cnt == turn_time * 3 ){
				speed_rate /= 1.002f;
			} else if( cnt == turn_time * 5 ){
				cnt = 0;
			}
			if (moveMode == MoveMode.BrakeStop || moveMode == MoveMode.Clash || moveMode == MoveMode.DeadClash) {
				break;
			}
			yield return null;
		}
	}

	//================================================================================
	//	目標地点を移動処理
	//================================================================================
	private IEnumerator moveTarget(){
		int cnt = 0;
		float add_x = 0.025f;
		int turn_time = 20;
		while( !_deadFlg ){
			_targetPos.x += add_x;
			cnt++;
			if( cnt == turn_time * 1 ){
				add_x *= -1f;
			} else if( cnt == turn_time * 3 ){
				add_x *= -1f;
			} else if( cnt == turn_time * 4 ){
				cnt = 0;
			}

			//	目的位置の角度を求める
			float rotate = MathUtil.getFromToAngle( _targetPos, _localPos );
			//	ローカル角度に反映
			Vector3 euler = transform.localEulerAngles;
			euler.z = rotate;
			transform.localEulerAngles = euler;
			if (moveMode == MoveMode.BrakeStop || moveMode == MoveMode.Clash || moveMode == MoveMode.DeadClash) {
				break;
			}
			yield return null;
		}
	}

	//================================================================================
	//	コインSE
	//================================================================================
	private IEnumerator seCoin(){
		// After one second, plays four effect sounds, each picking se_no 0 to 2, with gaps of 10
		// to 19 frames.
		yield return new WaitForSeconds( 1f );
		byte coin_se_times = 4;
		for( int i=0; i<coin_se_times; i++ ){
			int se_no = Random.Range( 0, 3 );
			SingletonMonoBehaviour<AudioManage>.GetInstance().playSe( AudioSeType.EFFECT, se_no );
			
			//	待ち時間
			int wait_frame = Random.Range( 10, 20 );
			for( int m=0; m<wait_frame; m++ ){
				yield return null;
			}
		}
	}

	//================================================================================
	//	非表示に
	//================================================================================
	public void hide(){
		_spriteRenderer.color = _clearColor;
		_coll.enabled = false;
		_enemyKnocBack.reset();
		_kemuParticle[0].Stop();
	}

	/// <summary>
	/// The activeSelf checks skip objects that are already inactive.
	/// </summary>
	public void hideDead(){
		hide();

		_setupReserveFlg = false;

		//	ドロップアイテムゲームオブジェクトを非アクティブに
		if ( _enemyDrop.gameObject.activeSelf )
			_enemyDrop.gameObject.SetActive( false );
		//	ゲームオブジェクトを非アクティブに
		if ( gameObject.activeSelf )
			gameObject.SetActive( false );
	}

	/// <summary>
	/// Read by other enemies in OnCollisionEnter2D to decide whether to stop behind this one.
	/// </summary>
	public bool isFleez(){
		return _status.posFleez;
	}
	
	//================================================================================
	//	リジッドボディの出力を抑える
	//================================================================================
	private void sleepRigid2D(){
	}

	/// <summary>
	/// ソート順序の変更
	/// </summary>
	private void changeSortingOrder( ref Vector3 pos ){
		pos.z = Mathf.Floor( pos.y / 0.2f ) * 0.2f + _subPosZ;
	}
}
