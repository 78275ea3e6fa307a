/*
 * Moves a straight shot. The shot setup keeps only the aim direction, scatters and fans the
 * target, rotates the sprite and stores the step for each update. Each update then advances by
 * that step, hides the bullet once it is HIDE_DISTANCE from the local origin, and raycasts for a
 * hit. After a hit, only the hit animation runs.
 */
using UnityEngine;

/// <summary>
/// 弾
/// </summary>
public class Bullet002 : Bullet {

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
		// This pre-move position becomes a later ray origin for checkHitSimple.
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
		pos.z = Mathf.Floor( pos.y / 0.5f) * 0.5f;
		transform.localPosition = pos;
		checkHitSimple();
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
		_targetPos = target_pos;
		float angle = MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90;
		angle = angle * Mathf.Deg2Rad;
		Vector2 base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
        _targetPos = base_pos + (base_pos_forward * 5f);

		if( 0 < _param.width_shake) {
			// ばらける
			float distance = 5f;
			angle = (MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90) * Mathf.Deg2Rad;
			base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
            _targetPos = _targetPos + (base_pos_forward * distance);
			// ばらけ角
            distance = UnityEngine.Random.Range( 0, _param.width_shake);
			angle = Random.Range( 0f, 360f) * Mathf.Deg2Rad;
			base_pos_forward = new Vector2( Mathf.Cos( angle), Mathf.Sin( angle));
            _targetPos = _targetPos + (base_pos_forward * distance);
		}

		// 同時発射弾数
		if( 1 < _param.once_attack_num) {
			// With shot_cnt 1 the bullet leaves at once, and each later bullet of the volley waits
			// once_attack_delay more updates.
			_shotWait = _param.once_attack_delay * (shot_cnt -1);
			
			// 扇状に発射
			float deg = MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90;
			// Starts the fan at half its total width: with 5 bullets, shot_cnt 5 is 20 degrees to
			// one side, shot_cnt 1 is 20 degrees to the other, and each bullet steps 10 degrees.
			deg -= (_param.once_attack_num -1) * 5;		// 半分でスタート
			deg += (_param.once_attack_num - shot_cnt) * 10;
			
			float distance = 5f;
			deg *= Mathf.Deg2Rad;
			base_pos_forward = new Vector2( Mathf.Cos( deg), Mathf.Sin( deg));
            _targetPos = _targetPos + (base_pos_forward * distance);
			angle = MathUtil.getFromToAngle( base_pos, _targetPos);
		} else {
			angle = MathUtil.getFromToAngle( base_pos, _targetPos);
		}
		Vector3 eu = transform.localEulerAngles;
		eu.z = angle;
		transform.localEulerAngles = eu;
		// 移動ベクトル計算
        _shotMove = (Vector3)Vector2.MoveTowards( Vector2.zero, (_targetPos - base_pos), _param.speed);
        transform.localPosition = base_pos;
		_spriteImage.color = Color.white;

		gameObject.SetActive(true);
		_shotFlg = true;
	}
}
