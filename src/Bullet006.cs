/*
 * Drives a single homing shot through three timed phases: a sideways drift that slows while the
 * bullet turns toward a point ahead, a short pause and acceleration along its heading, and a final
 * run that turns to follow the live enemy transform. startLocOnShotBullet stores the target and
 * calls overtureLocOnShotBullet. bulletUpdate then runs oveUpdate, preUpdate and finUpdate in that
 * order on each step, and each acts only in its own MoveMode. When a phase's _moveModeime
 * countdown runs out, it calls the next phase's setup method. The leepAngleBullet and
 * finAngleBullet coroutines rotate the transform, and the update methods read that rotation to
 * build _shotMove, while a child smoke particle plays until a hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;		// List, Dictionaryを使用するときに必要

public class Bullet006 : Bullet {

	//--------------------------------------------------------------
	//	単弾・オートロックパーティクル型
	//--------------------------------------------------------------
	private const int OVE_MODE_TIME = 22;	// オーバチュア時間
	/// <summary>
	/// These counts, like OVE_MODE_TIME, are bulletUpdate steps loaded into _moveModeime and
	/// counted down while their mode runs.
	/// </summary>
	private const int PRE_MODE_TIME = 3;	// プレ時間
	private const int FIN_MODE_TIME = 30;	// フィナーレ時間

	//--------------------------------------------------------------
	//	専用変数
	//--------------------------------------------------------------
	// ターゲット
	private GameObject			_targetObj;
	private EnemyMove			_targetScript;
	private bool				_targetLost;		// ターゲットを見失ったか

	private int					_shotNo;			// 何発目か
	private MoveMode			_moveMode;			// ショットのモード
	private Vector2				_subTargetPos;
	private int					_moveModeime;
	private float				_dirSpeed;
	private Vector3				_scale;

	//
	private ParticleSystem		_roadEff;

	//--------------------------------------------------------------
	//	初期化
	//--------------------------------------------------------------
	void Awake() {
		// Hands the setup, per-step update and launch methods to the Bullet base through
		// setChildFnc.
		setChildFnc(setupBullet, bulletUpdate, startLocOnShotBullet);
	}

	//--------------------------------------------------------------
	//	弾の更新処理
	//--------------------------------------------------------------
	void bulletUpdate() {
		//--ターゲット確認
		if (_targetScript.isDead() == true) {
			_targetLost = true;
		}

		//--攻撃されていないときは以降処理をおこなわない
		if (_shotFlg == false) {
			return;
		}

		//--発射待機あり
		if (_shotWait > 0) {
			// preludeLocOnShotBullet reloads _shotWait, so this also pauses the bullet between
			// overture and prelude; the angle coroutines keep rotating it during the pause.
			_shotWait -= 1;
			return;
		}

		Vector3 pos = this.transform.localPosition;

		_backPos = pos;						// 安全な制作領域内に座標を戻したのでバックアップにストック

		//--している範囲外だったら隠す
		if (MathUtil.isInDistance2D(Vector2.zero, pos, HIDE_DISTANCE) == false) {
			hide();
		}

		//--ヒットした/プレ
		if (_hitFlg == true) {
			updateHitAnim();
			if (_roadEff.isPlaying == true) {
				_roadEff.Stop();
			}
			return;
		}

		//--各モードの処理
		oveUpdate();
		preUpdate();
		finUpdate();
		
		pos += _shotMove;

		// Depth follows y in 0.5 steps: y = 1.3 gives z = 1.0, and y = -0.2 gives z = -0.5.
		pos.z = Mathf.Floor(pos.y / 0.5f) * 0.5f;
		
		this.transform.localPosition = pos;
		
		transform.localScale = _scale;

		//--フィナーレかつターゲットを見失っていないとき当たり判定をチェック
		if (_moveMode == MoveMode.Finale && _targetLost == false) {
			if (checkHitMultiple(_targetObj, true) == true) {
				StopAllCoroutines();
				damageMultiple(true);
			}
		}
	}

	//--オーバチュアのモード
	private void oveUpdate() {
		if (_moveMode != MoveMode.Overture) {
			return;
		}
		// The sideways launch step shrinks to 78% each step, about 0.78^22 ≈ 0.4% of its start by
		// the end of the overture.
		_shotMove *= 0.78f;
		_moveModeime -= 1;
		
		// True once, on the second overture step (_moveModeime 20), starting a 20-frame turn
		// toward the point ahead while the drift continues.
		if (OVE_MODE_TIME - _moveModeime == 2) {
			StartCoroutine(leepAngleBullet(_subTargetPos, Mathf.FloorToInt(_moveModeime * 1.0f)));
		}

		if (_moveModeime <= 0) {
			preludeLocOnShotBullet(_shotNo, this.transform.localPosition, _targetObj);
		}
	}

	//--プレモード
	private void preUpdate() {
		if (_moveMode != MoveMode.Prelude) {
			return;
		}
	
		float angle = this.transform.localEulerAngles.z;
		
		_shotMove = MathUtil.getDirVector2(angle) * _param.speed * _dirSpeed;
		// Over the 3 prelude steps the multipliers used are 0.035, 0.049 and 0.070, leaving about
		// 0.098 for the first finale step.
		_dirSpeed *= 1.41f;

		_moveModeime -= 1;
		
		if (_moveModeime <= 0) {
			finaleLocOnShotBullet(_shotNo, this.transform.localPosition, _targetObj);
		}
	}

	//--フィナーレモード E
	private void finUpdate() {
		if (_moveMode != MoveMode.Finale) {
			return;
		}
	
		float angle = this.transform.localEulerAngles.z;

		// フィナーレ攻撃
		_shotMove = MathUtil.getDirVector2(angle) * _param.speed * _dirSpeed;
		// Coming from the prelude, the first finale step moves at about 0.098 × param.speed, and
		// the floor below then sets 1; the 5% decay acts only when _dirSpeed starts above 1.
		if (_dirSpeed > 1.0f) {
			_dirSpeed *= 0.95f;
		}
		if (_dirSpeed < 1.0f) {
			_dirSpeed = 1.0f;
		}

		_moveModeime -= 1;
		if (_moveModeime <= 0) {
			if (hitMultiple() == true) {
				damageMultiple(true);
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


		GameObject prefab = PjCommon.loadParticle("kemu", "Weapon", "Enemy", 0);
		GameObject child = (GameObject)Instantiate(prefab) as GameObject;
		child.transform.parent = this.transform;
		child.name = "ParticleKemu";
		child.transform.localPosition = new Vector3(0.0f, -0.25f, 1.01f);

		_roadEff = child.GetComponent<ParticleSystem>();
	}

	// 発射
	public void startLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		_targetObj = target;
		_targetScript = target.GetComponent<EnemyMove>();

		_targetPos = target.transform.localPosition;

		_shotNo = shot_cnt;

		overtureLocOnShotBullet(_shotNo, base_pos, _targetObj);			// 初弾の角度をセットするため
		
		this.transform.localPosition = base_pos;
		this.transform.localScale = Vector3.one;
		_scale = transform.localScale;
		_spriteImage.color = Color.white;

		this.gameObject.SetActive(true);
		_shotFlg = true;
		
		_targetLost = false;

		_roadEff.Play();
	}

	// オーバチュアモード
	private void overtureLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		float distance = Random.Range(1.0f, 4.0f);
		float angle = Random.Range(-20.0f, 20f);
		// An even roll gives angle + 90 and an odd one angle - 90; after the +90 below, the
		// direction lies within 20 degrees of 180 or 0, that is, left or right.
		angle = (Random.Range(0, 100) % 2 == 0) ? (angle + 90.0f) : (angle - 90.0f);

		angle += 90.0f;

		float rad = angle * Mathf.Deg2Rad;
		Vector2 dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
		
		_subTargetPos = base_pos + dir * distance;

		_moveModeime = OVE_MODE_TIME;
		_moveMode = MoveMode.Overture;

		// 初弾以下の発射までの時間
		if (_param.once_attack_num > 1) {
			// Shot k of a burst waits once_attack_delay × (k - 1) steps, so shot 1 leaves at once.
			_shotWait = _param.once_attack_delay * (shot_cnt-1);
		}

		this.transform.localEulerAngles = Vector3.zero;
		_shotMove = Vector2.MoveTowards(Vector2.zero, _subTargetPos - base_pos, _param.speed);

		distance = 10.0f;
		angle = Random.Range(-5.0f, 5.0f);
		// The new aim leans 10 degrees toward the sideways point's side of x = 0, with ±5 jitter:
		// for negative x it lands in 95..105 degrees, up and to the left.
		if (_subTargetPos.x < 0.0f) {
			angle += 10.0f;
		}
		else {
			angle -= 10.0f;
		}

		angle += 90.0f;


		rad = angle * Mathf.Deg2Rad;
		dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
		_subTargetPos = base_pos + dir * distance;
	}

	// プレオデュードモード
	private void preludeLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		
		_moveModeime = PRE_MODE_TIME;
		_moveMode = MoveMode.Prelude;

		// 初弾以下の発射までの時間
		if (_param.once_attack_num > 1) {
			// Uses shot_cnt rather than shot_cnt - 1, so even the first shot of a burst pauses
			// here for once_attack_delay steps.
			_shotWait = _param.once_attack_delay * (shot_cnt);
		}

		StartCoroutine(leepAngleBullet(_subTargetPos, Mathf.FloorToInt(_moveModeime * 1.0f)));
		
		_shotMove = Vector2.zero;
		_dirSpeed = 0.035f;
	}

	// フィナーレモード
	private void finaleLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		_subTargetPos = _targetPos;

		_moveModeime = FIN_MODE_TIME;
		_moveMode = MoveMode.Finale;
		

		StartCoroutine(finAngleBullet(_targetObj.transform, Mathf.FloorToInt(_moveModeime * 1.0f)));
		
		_shotMove = Vector2.zero;
	}

	// プレオデュード／フィナーレ戻りの処理
	private IEnumerator leepAngleBullet(Vector2 target, int time) {

		// The increment grows by 10% per frame: for time 3, the rates applied are 0, 0.33 and
		// 0.70, then rate clamps to 1 and the loop ends, leaving about 20% of the original angle
		// gap.
		float add_rate = (1.0f / time);
		float rate = 0.0f;
		
		float rotate = MathUtil.getFromToAngle(transform.localPosition, target);
		Vector3 euler = transform.localEulerAngles;

		do {
			if (_targetLost == true) {								// ターゲットを見失ったときは処理をやめる
				yield break;
			}
			if (_hitFlg == true) {
				yield break;
			}
			euler.z = Mathf.LerpAngle(euler.z, rotate, rate);	// 現在の角度から√角度までを、rateの割合で回転して返します。
			transform.localEulerAngles = euler;

			rate += add_rate;
			add_rate *= 1.1f;
			if (rate > 1.0f) {
				rate = 1.0f;
			}
			yield return null;
		} while (rate < 1.0f);
	}

	// フィナーレターゲット追跡の処理
	private IEnumerator finAngleBullet(Transform target, int time) {
		
		// rate grows linearly and clamps at 1, after which the heading snaps to the target each
		// frame; the loop ends only on target loss, a hit, or _shotFlg going false.
		float add_rate = (1.0f / time);
		float rate = 0.0f;
		
		do {
			// ターゲットを見失ったときは処理をやめる
			if (_targetLost == true) {
				yield break;
			}
			if (_hitFlg == true) {
				yield break;
			}
			float rotate = MathUtil.getFromToAngle(transform.localPosition, target.localPosition);
			Vector3 euler = transform.localEulerAngles;

			euler.z = Mathf.LerpAngle(euler.z, rotate, rate);	// 現在の角度から√角度までを、rateの割合で回転して返します。
			transform.localEulerAngles = euler;
			
			rate += add_rate;
			if (rate > 1.0f) {
				rate = 1.0f;
			}
			yield return null;
		} while (_shotFlg == true);
	}

	//--------------------------------------------------------------
	//	ショットのモード
	//--------------------------------------------------------------
	private enum MoveMode {
		None,
		Overture,
		Prelude,
		Finale,
	}
}
