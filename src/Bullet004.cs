/*
 * Short-lived spray that is not stopped by hits. Each shot starts at 2.5 times speed with a random
 * rotation, then every update it slows by 0.96, grows by 1.025 and turns to a random angle. After
 * 20 updates it also slows by 0.9, grows by 1.02 and loses 0.1 alpha per update, and it hides once
 * alpha reaches zero. Overlap checks run without the hit effect, so each contact halves the speed,
 * deals undecayed area damage and pauses checks for 30 updates.
 */
using UnityEngine;

/// <summary>
/// 弾
/// </summary>
public class Bullet004 : Bullet {

	/// <summary>
	/// Its alpha counts down during the fade, and the bullet hides when the alpha reaches zero.
	/// </summary>
	private Color _imageColor;			// 一定距離を透明にするため
	private int _waitFadeOut = 0;		// フェードアウトの遅延
	private int _waitHit = 0;			// 当たり判定の遅延

	private void Awake() {
		setChildFnc( setupBullet, bulletUpdate, startShotBullet);
	}

	// 更新
	private void bulletUpdate() {
		if( ! _shotFlg) {
			return;
		}
		if( _shotWait > 0) {
			_shotWait--;
			return;
		}
		
		Vector3 pos = transform.localPosition;
		_backPos = pos;
		if( ! MathUtil.isInDistance2D( Vector2.zero, pos, HIDE_DISTANCE)) {
			// 範囲外
			hide();
		}
		
        if(_hitFlg) {
            updateHitAnim();
            return;
        }

		if( _imageColor.a <= 0) {
			// 目に見えない位置に来た
			hide();
		}
	
		// 位置移動
		pos += _shotMove;
		pos.z = Mathf.Floor( pos.y / 0.5f) * 0.5f;
		transform.localPosition = pos;

		_shotMove *= 0.96f;
		transform.localScale *= 1.025f;
		// フェードアウト加速
		if( _waitFadeOut <= 0) {
			_shotMove *= 0.9f;
			transform.localScale *= 1.02f;
			_imageColor.a -= 0.1f;
			_spriteImage.color = _imageColor;
		} else {
			_waitFadeOut--;
		}
		// 回転
		Vector3 eu = transform.localEulerAngles;
		eu.z = UnityEngine.Random.Range(0f, 360f);
		transform.localEulerAngles = eu;

		// 当たり判定
		if( _waitHit == 0) {
			if( checkHitMultiple(null, false)) {
				// ヒットしたら減速
				_shotMove *= 0.5f;
				// After a hit, checks resume on the 31st update, because 30 updates count _waitHit
				// down to 0 before the next test.
				_waitHit = 30;
				// Cuts the remaining pre-fade wait to at most 3 updates, so a bullet that touches
				// an enemy starts fading soon after.
				if( _waitFadeOut > 3) {
					_waitFadeOut = 3;
				}
				damageMultiple( false);
			}
		} else {
			_waitHit--;
		}
	}
	
	// パラメータを受け取る(ゲーム開始時)
	public void setupBullet( WeaponParam param, object image) {
		_param = param;
		_spriteImage = gameObject.GetComponent<SpriteRenderer>();
		_spriteImage.sprite = (Sprite)image;
		setupHitAnim();
	}
	// 弾発射
	public void startShotBullet(int shot_cnt, Vector2 base_pos, Vector2 target_pos) {
		// 方向計算
		{
	        // Unlike the straight shots, target_pos is used as given, so a near target can make
	        // the step shorter than speed * 2.5.
	        _targetPos = target_pos;
			if( 0 < _param.width_shake) {
				// ばらける
				float distance = 5f;
				float angle = (MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90) * Mathf.Deg2Rad;
				Vector2 base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
		        _targetPos = _targetPos + (base_pos_forward * distance);
				// ばらけ角
		        distance = UnityEngine.Random.Range( 0, _param.width_shake);
				angle = Random.Range( 0f, 360f) * Mathf.Deg2Rad;
				base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
		        _targetPos = _targetPos + (base_pos_forward * distance);
			}
			// 同時発射弾数
			if( 1 < _param.once_attack_num) {
				_shotWait = _param.once_attack_delay * (shot_cnt -1);
				
				// 扇状に発射
				float deg = MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90;
				deg -= (_param.once_attack_num -1) * 5;		// 半分でスタート
				deg += (_param.once_attack_num - shot_cnt) * 10;

				float distance = 5f;
				deg *= Mathf.Deg2Rad;
				Vector2 base_pos_forward = new Vector2( Mathf.Cos( deg), Mathf.Sin( deg));
		        _targetPos = _targetPos + (base_pos_forward * distance);
			}
		}
		{
			// 回転ランダム
			Vector3 eu = transform.localEulerAngles;
			eu.z = UnityEngine.Random.Range(0f, 360f);
			transform.localEulerAngles = eu;
		}
		// 移動ベクトル計算
        _shotMove = (Vector3)Vector2.MoveTowards( Vector2.zero, (_targetPos - base_pos), _param.speed * 2.5f);
        transform.localPosition = base_pos;
		// Scale and colour are restored here because updates grow the bullet and fade its alpha.
		transform.localScale = _baseScale;

		_imageColor = Color.white;
		_spriteImage.color = Color.white;

		gameObject.SetActive(true);
		_shotFlg = true;
		// The bullet stays at full alpha for 20 updates before fading. _waitHit 0 lets the first
		// moving update test for hits.
		_waitFadeOut = 20;
		_waitHit = 0;
	}
}
