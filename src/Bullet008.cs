/*
 * Fires a spinning, non-homing shot that flies a fixed short distance, swelling and then shrinking
 * on the way, and fades out if it lands without a hit. startShotBullet works out the aim point,
 * burst fan, starting spin, landing step count and scale-rate values. bulletUpdate then moves,
 * spins and rescales the bullet on each step, runs the hit check with no specific target, and
 * fades and hides the bullet after landing.
 */
using UnityEngine;

public class Bullet008 : Bullet {
    
	//--------------------------------------------------------------
	//	単弾非追尾型(クォーター)
	//--------------------------------------------------------------
	
	//--------------------------------------------------------------
	//	専用変数
	//--------------------------------------------------------------
	private short			_landingTime;
	private short			_landingHalfTime;
	private float			_bulletRateScale;
	private float			_bulletRateScaleMul;
	private Vector3			_bulletAddScale = Vector3.zero;
	
	private Vector3			_euler;
	
	private Color			_imageColor;

    //--------------------------------------------------------------
    //	初期化
    //--------------------------------------------------------------
    void Awake () {
		setChildFnc(setupBullet, bulletUpdate, startShotBullet);
	}
	
    //--------------------------------------------------------------
    //	弾の更新処理
    //--------------------------------------------------------------
    void bulletUpdate () {
		//--攻撃されていないときは以降処理をおこなわない
		if (_shotFlg == false) {
			return;
		}
		
		//--発射待機あり
		if (_shotWait > 0) {
			_shotWait -= 1;
			return;
		}
		
        Vector3 pos = this.transform.localPosition;

        _backPos = pos;						// 安全な制作領域内に座標を戻したのでバックアップにストック

		//--している範囲外だったら隠す
		if (MathUtil.isInDistance2D(Vector2.zero, pos , HIDE_DISTANCE) == false) {
			hide();
		}
	
		//--ヒットしたら
		if (_hitFlg == true) {
			// After a hit the sprite fades by 0.1 per step while the hit animation plays.
			if (_imageColor.a > 0.0f) {
				_imageColor.a -= 0.1f;
				_spriteImage.color = _imageColor;
			}
			
			updateHitAnim ();

			return;
		}

		pos += _shotMove;

		pos.z = Mathf.Floor(pos.y / 0.5f) * 0.5f;

		this.transform.localPosition = pos;

		//--回転
		_euler.z += 33.5f;
		transform.localEulerAngles = _euler;

		//--着弾までの中間より前は拡大して後半縮小
		if (_landingTime >= _landingHalfTime) {
			transform.localScale += _bulletAddScale;
			_bulletRateScale *= _bulletRateScaleMul;
		}
		else {
			transform.localScale -= _bulletAddScale;
			_bulletRateScale /= _bulletRateScaleMul;
		}
		_bulletAddScale += (_baseScale * _bulletRateScale);
		
		
		//--移動
		_shotMove *= 0.96f;
		
		//--着弾したら
		if (checkHitMultiple(null, true) == true) {
			damageTarget ();
			Singleton<BattleData>.GetInstance().shakeScreen(_param.shake);
		}
		
		
		//--着弾不発
		_landingTime -= 1;			
		// After landing the bullet keeps moving and spinning while alpha falls by 0.1 per step, so
		// it lasts about ten more steps unless its scale turns negative first.
		if (_landingTime <= 0) {
			Vector3 scale = transform.localScale;
			
			//--色変更
			_imageColor.a -= 0.1f;
			_spriteImage.color = _imageColor;
			
			//--最後は消す
			if (_imageColor.a <= 0.0f || scale.x < 0.0f || scale.y < 0.0f) {
				hide();
			}
		}
    }

	//--------------------------------------------------------------
	//	弾の種類ごとの専用処理
	//--------------------------------------------------------------

	// 設定
	public void setupBullet(WeaponParam param, object image) {
		_param = param;
		
		_spriteImage = gameObject.GetComponent<SpriteRenderer>();
		
		_spriteImage.sprite = image as Sprite;

		setupHitAnim ();
	}

    // 発射
    public void startShotBullet(int shot_cnt, Vector2 base_pos, Vector2 target_pos) {
		_targetPos = target_pos;

		float fromToAngle = (MathUtil.getFromToAngle(Vector2.zero, _targetPos - base_pos) + 90.0f);

		float rad = fromToAngle * Mathf.Deg2Rad;
		Vector2 dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
		// The aim is reset to 3 units from the launch point toward the requested target, so the
		// range is fixed whatever the target's distance.
		_targetPos = base_pos + dir * 3.0f;

		// 撃つ方向をちょっとばらす

		// 振れ幅
		if (_param.width_shake > 0.0f) {
			float add_distance = Random.Range(0.0f, _param.width_shake);
			float add_rad = Random.Range(0.0f, 360.0f) * Mathf.Deg2Rad;
			dir = new Vector2(Mathf.Cos(add_rad), Mathf.Sin(add_rad));
			_targetPos = _targetPos + dir * add_distance;
		}

		if (_param.once_attack_num > 1) {
			_shotWait = _param.once_attack_delay * (shot_cnt-1);

			fromToAngle = MathUtil.getFromToAngle(Vector2.zero, _targetPos - base_pos) + 90.0f;
			fromToAngle -= (_param.once_attack_num - 1) * 5.0f;
			fromToAngle += (_param.once_attack_num - shot_cnt) * 10.0f;

			float distance = 5.0f;
			rad = (fromToAngle * Mathf.Deg2Rad);
			dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
			_targetPos = _targetPos + dir * distance;
		}

		_euler = transform.localEulerAngles;
		_euler.z = Random.Range(0.0f, 360.0f);
		transform.localEulerAngles = _euler;

		_shotMove = Vector2.MoveTowards(Vector2.zero, _targetPos - base_pos, _param.speed);

		float distanceAll = MathUtil.getDistance2D(base_pos, _targetPos);
		// In steps: 3 units at speed 0.1 gives 30, and the midpoint is floor(30 × 0.55) = 16.
		_landingTime = (short)Mathf.CeilToInt(distanceAll / _param.speed);
		_landingHalfTime = (short)Mathf.FloorToInt(_landingTime * 0.55f);

		transform.localScale = _baseScale;
		_bulletAddScale = Vector3.zero;
		_bulletRateScale = 0.05f;
		_bulletRateScaleMul = 0.38f;

		// Boosts the start speed by 5% per midpoint step (1.8 times for 16); the 0.96 drag per
		// step then slows it.
		_shotMove *= (1.0f + (_landingHalfTime * 0.05f));
		
		_imageColor = Color.white;
		_spriteImage.color = Color.white;
		
		this.transform.localPosition = base_pos;

		_spriteImage.color = Color.white;
		this.gameObject.SetActive(true);
		_shotFlg = true;
	}
}
