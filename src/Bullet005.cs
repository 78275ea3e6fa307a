/*
 * Lobbed shot that ignores enemies in flight. The shot setup fixes a landing time from distance
 * and speed. Each update moves the bullet, slows it by 0.96, spins it 33.5 degrees, and first
 * grows then shrinks the sprite. When the countdown reaches zero, it explodes in place through
 * hitMultiple, deals decayed area damage and shakes the screen.
 */
using UnityEngine;

/// <summary>
/// 弾
/// </summary>
public class Bullet005 : Bullet {

	private short _landingTime = 0;						// 着弾までの時間
	private short _landingHalfTime = 0;					// 着弾までの時間の半分
	private float _bulletRateScale = 0f;
	private Vector3 _bulletAddScale = Vector3.zero;
	private Vector3 _euler;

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

		// 位置移動
		pos += _shotMove;
		// Uses the same y-based z as the straight shots, offset by -1.5.
		pos.z = (Mathf.Floor( pos.y / 0.5f) * 0.5f) - 1.5f;
		transform.localPosition = pos;

		_euler.z += 33.5f;
		transform.localEulerAngles = _euler;

		// 大きさ
		if( _landingTime >= _landingHalfTime) {
			transform.localScale += _bulletAddScale;
			_bulletRateScale *= 0.38f;
		} else {
			transform.localScale -= _bulletAddScale;
			_bulletRateScale /= 0.42f;
		}
		_bulletAddScale += _baseScale * _bulletRateScale;

		_shotMove *= 0.96f;

		_landingTime--;

		if( _landingTime <= 0) {
			if( hitMultiple()) {
				// 爆発ダメージを与えて画面揺れ
				damageMultiple();
				Singleton<BattleData>.GetInstance().shakeScreen( _param.shake);
			}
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
	        _targetPos = target_pos;
			if( 0 < _param.width_shake) {
				// ばらける
				// ばらけ角
		        float distance = UnityEngine.Random.Range( 0, _param.width_shake);
				float angle = Random.Range( 0f, 360f) * Mathf.Deg2Rad;
				Vector2 base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
		        _targetPos = _targetPos + (base_pos_forward * distance);
			}
			// 同時発射弾数
			if( 1 < _param.once_attack_num) {
				// Volley shots only wait here; there is no fan, so each one aims at the target
				// with its own scatter.
				_shotWait = _param.once_attack_delay * (shot_cnt -1);
			}
		}
		{
			// The spin starts from the current rotation and accumulates from there.
			_euler = transform.localEulerAngles;
		}
		// 移動ベクトル計算
		_shotMove = (Vector3)Vector2.MoveTowards( Vector2.zero, (_targetPos - base_pos), _param.speed);
		float distance_limit = MathUtil.getDistance2D( base_pos, _targetPos);
		// Example: a distance of 3 at speed 0.2 gives 15 updates. _landingHalfTime is then
		// floor(8.25) = 8, so the sprite grows on 8 updates and shrinks on 7.
		_landingTime = (short)Mathf.CeilToInt( distance_limit / _param.speed);
		_landingHalfTime = (short)Mathf.FloorToInt( _landingTime * 0.55f);

        transform.localScale = _baseScale;
		_bulletAddScale = Vector3.zero;
		_bulletRateScale = 0.05f;

		// The first step is enlarged by 5 percent per half-time update, so a half time of 8 gives
		// 1.4 times speed.
		_shotMove *= 1.0f + _landingHalfTime * 0.05f;

        transform.localPosition = base_pos;
		_spriteImage.color = Color.white;

		gameObject.SetActive(true);
		_shotFlg = true;
	}
}
