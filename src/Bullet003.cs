/*
 * Explosive straight shot. Its aim is built like the other straight shots, but the sprite angle is
 * taken before the fan offset, and for volleys it comes from the fan angle. Each update it moves
 * by _shotMove and tests a circle overlap with checkHitMultiple. On contact it plays the hit
 * effect, deals area damage with distance decay through damageMultiple, and shakes the screen by
 * _param.shake.
 */
using UnityEngine;

/// <summary>
/// 弾
/// </summary>
public class Bullet003 : Bullet {

    private void Awake() { setChildFnc(setupBullet, bulletUpdate, startShotBullet); }
	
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
		pos.z = Mathf.Floor( pos.y / 0.5f) * 0.5f;
		transform.localPosition = pos;
		// Passing null makes any enemy overlap a hit. Passing true starts the hit effect and sets
		// _hitFlg, so later updates run only updateHitAnim.
		if( checkHitMultiple(null, true)) {
			// 爆発ダメージを与えて画面揺れ
			damageMultiple();
			Singleton<BattleData>.GetInstance().shakeScreen( _param.shake);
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

		// The sprite faces the scattered target; the fan below replaces this angle only for
		// volleys.
		angle = MathUtil.getFromToAngle( base_pos, _targetPos);
		// 同時発射弾数
		if( 1 < _param.once_attack_num) {
			_shotWait = _param.once_attack_delay * (shot_cnt -1);
			
			// 扇状に発射
			float deg = MathUtil.getFromToAngle( Vector2.zero, (_targetPos - base_pos)) + 90;
			deg -= (_param.once_attack_num -1) * 5;		// 半分でスタート
			deg += (_param.once_attack_num - shot_cnt) * 10;

			// The fan heading minus the 90 degrees added above becomes the sprite angle, so each
			// volley bullet is rotated by its own fan offset.
			angle = deg - 90;
			
			float distance = 5f;
			deg *= Mathf.Deg2Rad;
			base_pos_forward = new Vector2( Mathf.Cos( deg), Mathf.Sin( deg));
            _targetPos = _targetPos + (base_pos_forward * distance);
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
