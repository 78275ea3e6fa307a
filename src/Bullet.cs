/*
 * Base behaviour for reusable projectiles whose type-specific setup, shot start and update are
 * delegates that a subclass registers through setChildFnc. An owner calls setup once, then
 * startShot or startLockOnShot for each firing, then manageUpdate on each update until hide
 * deactivates the object. _hitFlg switches a bullet from flight to its hit effect, and
 * _damageTarget holds a pending single-target hit. Hits are found by a raycast along one step, by
 * a circle overlap, or by a timed blast, and damage is sent to enemies with SendMessage.
 */
using UnityEngine;

/// <summary>
/// 弾数の管理
/// </summary>
public class Bullet : MonoBehaviourCustom {

	// 弾の子供が使う関数ポインタ
	public delegate void setupChild( WeaponParam param, object image);                  // ゲーム開始時に呼ばれる
	public delegate void startLockOnShotChild(int shot_cnt, Vector2 base_pos, GameObject target); // 発射時に呼ばれる
    public delegate void startShotChild(int shot_cnt, Vector2 base_pos, Vector2 target_pos);      // 発射時に呼ばれる
	public delegate void updateChild();      // 更新時に呼ばれる
	
	// 弾の子供が使う関数ポインタ
	private setupChild			setupChildFnc = null;
	/// <summary>
	/// setup and manageUpdate call their delegates with no null check, so setChildFnc must run
	/// before either of them.
	/// </summary>
	private updateChild			updateChildFnc = null;
	private startShotChild      startShotChildFnc = null;
	private startLockOnShotChild startLockOnShotChildFnc = null;
	
	// 弾で使う値
	protected WeaponParam _param = null;
	
	// ゲームデータ
	protected BattleData _battleData = null;
	
	// No
	protected int			_bulletIndex = 0;
	
	// 弾画像
	protected SpriteRenderer _spriteImage = null;            // 画像
	/// <summary>
	/// Set to half the sprite rect's diagonal times 0.01, so a 64 by 64 rect gives about 0.45.
	/// checkHitMultiple scales it by _param.size to get its overlap radius.
	/// </summary>
	protected float			_spriteSize = 0f;               // 画像の大きさ
	
	// 弾を打ち出すまでの遅延
	protected int			_shotWait = 0;
	
	// 打ち出された弾かどうか
	[SerializeField]
	protected bool _shotFlg = false;

    // 弾(打ち出す弾とは別)
    protected ParticleSystem _hitParticle = null;               // 当たった時のエフェクトのパーティクル
    [SerializeField] protected bool _hitFlg = false;            // 当たったフラグ
    /// <summary>
    /// playHitEff copies this into _hitTimeCnt, and updateHitAnim hides the bullet when that count
    /// reaches zero, so the effect lasts at most 90 updates.
    /// </summary>
    protected short HIT_EFF_TIME = 90;                        // 当たったエフェクトの表示時間
	protected short _hitTimeCnt = 0;                     // 当たったエフェクトの時間のカウント
	
	// バックポジション(レイが当たるポイント)
	protected Vector3	_backPos = Vector3.zero;            // 当たり判定計算用
	protected Vector3	_checkBackPos = Vector3.zero;       // バグ回避
	
	// 移動量
	protected Vector3	_shotMove = Vector3.zero;
	// 狙うポイント
	protected Vector2	_targetPos = Vector2.zero;
	
	// ロックオン用
	protected GameObject	_damageTarget = null;
	
	// 存在チェック用
	protected float HIDE_DISTANCE = 6f;
	
	// 拡大縮小用
	protected Vector3 _baseScale = Vector3.one;

	// ヒットストップ被害者
	protected bool _hitStopFlg = false;

	private bool _addCompCarScrollScript = false;

	// レイヤーマスク
	protected int LAYER_MASK_ENEMY =  0;
	
	// 子から呼び出して設定
	protected void setChildFnc( setupChild setup_fnc, updateChild update_fnc, startShotChild shot_fnc) {
		// Each overload clears the other shot delegate, so only one of startShot and
		// startLockOnShot reaches the subclass.
		setupChildFnc = setup_fnc;
		updateChildFnc = update_fnc;
		startShotChildFnc = shot_fnc;
		startLockOnShotChildFnc = null;
	}
	// 自動追尾
	protected void setChildFnc( setupChild setup_fnc, updateChild update_fnc, startLockOnShotChild lockon_shot_fnc) {
		setupChildFnc = setup_fnc;
		updateChildFnc = update_fnc;
		startShotChildFnc = null;
		startLockOnShotChildFnc = lockon_shot_fnc;
	}

	// 初期設定
	public void setup( int no, WeaponParam param, object image, GameObject hit_eff_go) {
		_bulletIndex = no;
		_baseScale = transform.localScale;
        // _hitParticle must be set before setupChildFnc, because subclass setup calls
        // setupHitAnim, which scales this particle.
        _hitParticle = hit_eff_go.GetComponent<ParticleSystem>();
		setupChildFnc( param, image);
		_damageTarget = null;
		_battleData = Singleton< BattleData>.GetInstance();
		// A single bit at the Enemy layer index (layer 8 gives 256), used to limit raycasts and
		// overlaps to that layer.
		LAYER_MASK_ENEMY = 1 << LayerMask.NameToLayer( "Enemy");
	}

	// 発射時
	public void startShot(int shot_cnt, Vector2 base_pos, Vector2 target_pos) {
		// Both ray origins start at the muzzle, so the first raycast of a shot does not begin
		// where the previous shot ended.
		_backPos = base_pos;
		_checkBackPos = base_pos;
		// 移動量の計算に使う一時的な速度(ラクストラ対策)
		_param.speed = _param.speed_base;
		if( null != startShotChildFnc) {
			startShotChildFnc( shot_cnt, base_pos, target_pos);
		}
		_hitParticle.transform.localPosition = Vector3.zero;
	}
	// 発射時自動追尾は移動量の計算に速度がない
	public void startLockOnShot(int shot_cnt, Vector2 base_pos, GameObject target) {
		_backPos = base_pos;
		_checkBackPos = base_pos;
		_param.speed = _param.speed_base;
		if( null != startLockOnShotChildFnc) {
			startLockOnShotChildFnc( shot_cnt, base_pos, target);
		}
		_hitParticle.transform.localPosition = Vector3.zero;
	}

	// 存在チェック
	public bool isShort() {
		return _shotFlg;
	}
	public void hide() {
		_shotFlg = false;
		_hitFlg = false;
        if( null != _hitParticle) {
	        _hitParticle.Clear();
	        _hitParticle.Stop();
        }
        _damageTarget = null;
        gameObject.SetActive( false);
	}
	
	// 仕方ないのでBulletの管理者から弾を使う時に呼ぶ
	public Bullet getBase() {
		return this;
	}
    // ヒットアニメのセットアップ
    protected void setupHitAnim() {
        _hitParticle.transform.localScale = Vector3.one * _param.bomb_image_rate;
        _spriteSize = MathUtil.getDistance2D( _spriteImage.sprite.textureRect.size) * 0.01f * 0.5f;
    }

	// 更新
	public void manageUpdate() {
		updateChildFnc();
	}
	
	// ヒットアニメ更新
	protected bool updateHitAnim() {
		bool ret = false;
		
        // Hides the bullet once a triggered particle has stopped with no live particles left, or
        // once its playback time reaches its duration.
        if( _hitFlg && !_hitParticle.isPlaying && !_hitParticle.IsAlive()) {
            // 爆発エフェクト終わったら消す
            hide();
        } else if( _hitParticle.time >= _hitParticle.duration) {
            // 爆発エフェクト終わったら消す
            hide();
        }

        // 硬直時間
        _hitTimeCnt--;
        // After HIT_EFF_TIME calls the bullet hides even if the particle is still alive. hide may
        // run more than once in a single call.
        if( 0 >= _hitTimeCnt) {
            hide();
        }

        if (ret) {
            // ヒット
            hide();
        }
		return ret;
	}
	// 簡易当たり判定(ゲームオブジェクトを指定しない場合、当たったゲームオブジェクトのコンポーネント全てにダメージを送る)
	protected bool checkHitSimple( GameObject target = null) {
        if(_hitFlg) {
            return false;
        }

		Vector3 pos = transform.position;
		bool ret = false;
        // 移動前の位置から移動後の位置で当たり判定
		{
			float distance = _param.speed;
			
			if( _battleData.isInArea( (Vector2)pos)) {
				RaycastHit2D ray = Physics2D.Raycast( _checkBackPos, _shotMove, distance, LAYER_MASK_ENEMY);
				if( null != ray.collider) {
                    // 当たったオブジェクトが指定したターゲットである or 指定なし
                    if( ray.transform.gameObject == target || null == target) {
                        _hitFlg = true;
                        _spriteImage.color = Color.clear;
						_damageTarget = null;
						transform.position = ray.point;
					    playHitEff();
                        if(ray.transform.gameObject.activeSelf) {
                            ray.transform.SendMessage( "damageBullet", _param);
                        }
    					ret = true;
					}
				}
            }
		}
		// _backPos holds the position before the latest move. As a result, the ray in the update
		// that moves the sprite to p(n) starts at p(n-2), one step behind the sprite.
		_checkBackPos = _backPos;
        return ret;
    }
	// ロックオン弾用ヒット処理
	protected void hitSimple( GameObject target) {
		if( _battleData.isInArea( (Vector2)transform.position)) {
			_hitFlg = true;
            _spriteImage.color = Color.clear;
			_damageTarget = null;
            playHitEff();
            if( target.activeSelf) {
                target.SendMessage( "damageBullet", _param);
            }
		}
	}
	// 強化弾が使う当たり判定
	protected bool checkHitMultiple( GameObject target = null, bool hit_eff_play = true) {
        if( _hitFlg) {
            return false;
        }

        Vector3 pos = transform.position;
		bool ret = false;
		if( _battleData.isInArea( (Vector2)pos)) {
			Collider2D[] colliders = Physics2D.OverlapCircleAll( (Vector2)pos, _spriteSize * _param.size, LAYER_MASK_ENEMY);
			if( colliders.Length > 0) {
				if( null == target) {
					// 指定ターゲットがないもの
					ret = true;
					_damageTarget = colliders[0].gameObject;
				} else {
					// 指定ターゲットがあるもの
					Collider2D col;
					int i;
					int max = colliders.Length;
					for( i = 0; i < max; i++) {
						col = colliders[i];
						if( col.gameObject == target) {
							ret = true;
							break;
						}
					}
					_damageTarget = null;
				}
				// ヒットしたので動きを止めて爆発させる
				if( ret && hit_eff_play) {
                    _hitFlg = true;
                    _spriteImage.color = Color.clear;
                    playHitEff();
				}
			}
		}
		return ret;
	}
	
	// 動かないタイプのヒット
	protected bool hitMultiple() {
        if( _hitFlg) {
            return false;
        }
        _hitFlg = true;
        _spriteImage.color = Color.clear;
        playHitEff();
		return true;
	}
	
	// 強化弾ヒット終わり
	protected void damageMultiple( bool decay_flg = true) {
		float damage_size = _param.bomb_range * _param.bomb_image_rate;
		Vector2 base_hit_pos = transform.position;
		Collider2D[] colliders = Physics2D.OverlapCircleAll( base_hit_pos, damage_size, LAYER_MASK_ENEMY);
		if( colliders.Length > 0) {
			foreach( Collider2D cl in colliders) {
                if(cl.gameObject.activeSelf) {
				    // ダメージ減衰計算
				    float decay_rate = 1;
                    if( decay_flg) {
					    float base_decay_rate = 1.4f;
					    float distance = MathUtil.getDistance2D( (Vector2)cl.transform.position, base_hit_pos);
					    // With a blast radius of 2, an enemy 1 unit away gets 1.4 - 0.5 = 0.9, and
					    // one 0.5 away gets 1.15, clamped to 1. Enemies whose centres are 1.4
					    // radii or more away get zero or less and are skipped. Without decay_flg,
					    // every rate is 1.
					    decay_rate = base_decay_rate - distance / damage_size;
					    if( decay_rate > 1) {
						    decay_rate = 1f;
					    }
    				}
    				// 自然消滅以下
				    if( 0 < decay_rate) {
					    // Written into _param just before each message, so each receiver reads its
					    // own rate.
					    _param.decayRate = decay_rate;
					    cl.gameObject.SendMessage( "damageBulletMultiple", _param);
				    }
                }
			}
			_damageTarget = null;
		}
	}
	
	// ロックオン弾ヒット終わり
	protected void damageTarget() {
		if( null != _damageTarget) {
            if( _damageTarget.activeSelf) {
                _damageTarget.SendMessage( "damageBullet", _param);
            }
			_damageTarget = null;
		}
	}

    // 爆発エフェクトを動かす
    private void playHitEff() {
        if(!_hitParticle.gameObject.activeSelf) {
            _hitParticle.gameObject.SetActive( true);
        }
		if( _battleData.isGameModeGo() == false) {
			if (_addCompCarScrollScript == false) {
				_addCompCarScrollScript = true;
				_hitParticle.gameObject.AddComponent<CarSpeedScroll>();
			}
		}
        transform.rotation = Quaternion.identity;
        _hitParticle.transform.rotation = Quaternion.identity;
        _hitParticle.transform.localPosition = Vector3.zero;
        _hitParticle.Play();
        _hitTimeCnt = HIT_EFF_TIME;
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe( AudioSeType.BULLET_HIT, _param.attribute);
    }
}
