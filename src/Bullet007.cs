/*
 * Fires a single homing shot that swells, dashes and shrinks as it closes on an enemy, leaving a
 * fading afterimage trail. startLocOnShotBullet sets the launch rotation and aim points.
 * bulletUpdate then runs oveUpdate, preUpdate and finUpdate on each step, and each phase's
 * countdown calls the next phase's setup method. Every step's move is capped at three times
 * param.speed. The old and new position, scale and rotation go to the nested RoadManage, which
 * cycles ten Road sprites that fade through coroutines started on this bullet. Hits are checked
 * only after the finale has shrunk the bullet back to param.size.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;		// List, Dictionaryを使用するときに必要

public class Bullet007 : Bullet {

	//--------------------------------------------------------------
	//	単弾・オートロック高機動型
	//--------------------------------------------------------------
	private const int OVE_MODE_TIME = 1;	// オーバチュア時間
	private const int PRE_MODE_TIME = 8;	// プレ時間
	private const int FIN_MODE_TIME = 60;	// フィナーレ時間

	/// <summary>
	/// RoadManage fills two Road slots per step, so the ring holds the last five steps.
	/// </summary>
	private const int ROAD_NUM = 10;		// 軌跡数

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
	/// <summary>
	/// Mirrors the heading written by the angle coroutines; it is passed to the trail as the new
	/// rotation.
	/// </summary>
	private Vector3				_euler;

	private RoadManage				_roadManage;

	//--------------------------------------------------------------
	//	初期化
	//--------------------------------------------------------------
	void Awake() {
		setChildFnc(setupBullet, bulletUpdate, startLocOnShotBullet);
	}

	//--------------------------------------------------------------
	//	終了
	//--------------------------------------------------------------
	void OnDisable() {
		// RoadManage.reset also stops every coroutine on this bullet, so disabling it ends both
		// the turning and the trail fades.
		_roadManage.reset();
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
			_shotWait -= 1;
			return;
		}

		Vector3 pos = this.transform.localPosition;

		_backPos = pos;						// 安全な制作領域内に座標を戻したのでバックアップにストック

		//--している範囲外だったら隠す
		if (MathUtil.isInDistance2D(Vector2.zero, pos, HIDE_DISTANCE * 12.0f) == false) {
			hide();
		}

		//--ヒットした/プレ
		if (_hitFlg == true) {
			updateHitAnim();
			return;
		}

		//--各モードの処理
		oveUpdate();
		preUpdate();
		finUpdate();

		pos += _shotMove;
		// Caps each step at three times param.speed from the step's start position, however large
		// the prelude speed has grown.
		pos = Vector2.MoveTowards(_backPos, pos, _param.speed * 3.0f);

		Vector3 backScale = this.transform.localScale;
		Vector3 backEuler = this.transform.localEulerAngles;
		// Sends this step's start and end states to the trail before the transform moves, so the
		// midpoint sprite can blend position, scale and rotation.
		_roadManage.setPos(_backPos, pos, backScale, _scale, backEuler, _euler);

		// Depth is fixed at -5 rather than derived from y.
		pos.z = -5.0f;
		this.transform.localPosition = pos;
		
		transform.localScale = _scale;

		// Unity's Vector3 == compares approximately, and finUpdate clamps _scale to exactly
		// param.size, so hits are checked only after the shrink has finished.
		if (_moveMode == MoveMode.Finale && _targetLost == false && _scale == Vector3.one * _param.size) {
			if (checkHitMultiple(_targetObj, true) == true) {
				damageMultiple(true);
			}
		}
	}

	//--オーバチュアのモード
	private void oveUpdate() {
		if (_moveMode != MoveMode.Overture) {
			return;
		}
		// With OVE_MODE_TIME 1 the overture lasts one step: a 9-frame turn toward the point near
		// the target, one drift step at 63%, and a 25% swell.
		if (_moveModeime == 1) {
			float angle = MathUtil.getFromToAngle(this.transform.localPosition, _subTargetPos);
			StartCoroutine(leepAngleBullet(angle, 9));
		}
		_shotMove *= 0.63f;
		_scale *= 1.25f;
		_moveModeime -= 1;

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
		// No param.speed factor here: _dirSpeed is itself the step length and grows by 51% per
		// step.
		_shotMove = MathUtil.getDirVector2(angle) * _dirSpeed;
		_dirSpeed *= 1.51f;
		// From launch size 1: 1.25 after the overture, then × 1.13^8 (about 2.66) over the
		// prelude, giving about 3.32.
		_scale *= 1.13f;
	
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
		// _dirSpeed carries over from the prelude after growing about 27 times (1.51^8); above 1
		// it loses 5% per step, easing toward plain param.speed.
		if (_dirSpeed > 1.0f) {
			_dirSpeed *= 0.95f;
		}
		if (_dirSpeed < 1.0f) {
			_dirSpeed = 1.0f;
		}

		// Shrinks 12% per step until clamped at param.size: from about 3.32 with size 1, the clamp
		// takes hold on the 10th finale step (3.32 × 0.88^10 ≈ 0.92).
		_scale *= 0.88f;
		if (_scale.x < 1.0f * _param.size) {
			_scale = Vector3.one * _param.size;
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
		_spriteImage.sortingLayerName = "WeaponEff";

		setupHitAnim ();

		// The trail is built from the sprite just assigned, so setupBullet must run before
		// startLocOnShotBullet or OnDisable, which both use _roadManage.
		_roadManage = new RoadManage(_spriteImage.sprite, transform, this);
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
		_euler = transform.localEulerAngles;
		_spriteImage.color = Color.white;

		this.gameObject.SetActive(true);
		_shotFlg = true;
		
		_targetLost = false;

		// Clears trail sprites left from a previous shot; this comes after the overture setup,
		// which starts no coroutine that reset would stop.
		_roadManage.reset();
	}

	// オーバチュアモード
	private void overtureLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		float distance = Random.Range(2.0f, 4.0f);
		float angle = Random.Range(-20.0f, 20);
		angle = (Random.Range(0, 100) % 2 == 0) ? (angle + 90.0f) : (angle - 90.0f);

		angle += 90.0f;

		float rad = angle * Mathf.Deg2Rad;
		Vector2 dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
		
		_subTargetPos = base_pos + dir * distance;

		_moveModeime = OVE_MODE_TIME;
		_moveMode = MoveMode.Overture;

		float finAngle = MathUtil.getFromToAngle(base_pos, _subTargetPos);

		// 初弾以下の発射までの時間
		if (_param.once_attack_num > 1) {
			_shotWait = _param.once_attack_delay * (shot_cnt-1);

			// Angle
			angle = MathUtil.getFromToAngle(Vector2.zero, _subTargetPos - base_pos) + 90.0f;
			// Fans a burst 10 degrees apart: with once_attack_num 3, shots 1, 2 and 3 get +10, 0
			// and -10 degrees, and each aim point moves 5 more units along its fanned angle.
			angle -= (_param.once_attack_num - 1) * 5.0f;
			angle += (_param.once_attack_num - shot_cnt) * 10.0f;
			// Removing the 90 added for the cos/sin direction gives the value used as the z
			// rotation, matching getFromToAngle's convention.
			finAngle = angle - 90.0f;

			distance = 5.0f;
			rad = (angle * Mathf.Deg2Rad);
			dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
			_subTargetPos = _subTargetPos + dir * distance;
		}

		Vector3 euler = this.transform.localEulerAngles;
		euler.z = finAngle;
		this.transform.localEulerAngles = euler;
		
		_euler = euler;

		// The opening step is at most 0.45 × param.speed toward the (possibly fanned) aim point.
		_shotMove = Vector2.MoveTowards(Vector2.zero, _subTargetPos - base_pos, _param.speed * 0.45f);

		distance = 10.0f;
		angle = Random.Range(30.0f, 50.0f);
		// Integer Random.Range(0, 2) returns 0 or 1 and picks which side of the launch-to-target
		// line the 30 to 50 degree offset falls on.
		angle = (Random.Range(0, 2) == 0) ? (angle * 1.0f) : (angle * -1.0f);

		angle = MathUtil.getFromToAngle(base_pos, _targetPos) + 90.0f + angle;

		rad = angle * Mathf.Deg2Rad;
		dir = new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
		// Aim for the overture turn: 10 units from the target's launch-time position, off to one
		// side.
		_subTargetPos = _targetPos + dir * distance;
	}

	// プレオデュードモード
	private void preludeLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		
		_moveModeime = PRE_MODE_TIME;
		_moveMode = MoveMode.Prelude;

		_dirSpeed = 0.035f;

		// The prelude starts at half the length of the current _shotMove, as measured by
		// MathUtil.getDistance2D.
		_dirSpeed = MathUtil.getDistance2D(Vector2.zero, _shotMove) * 0.5f;
	}

	// フィナーレモード
	private void finaleLocOnShotBullet(int shot_cnt, Vector2 base_pos, GameObject target) {
		_subTargetPos = _targetPos;

		_moveModeime = FIN_MODE_TIME;
		_moveMode = MoveMode.Finale;

		StartCoroutine(finAngleBullet(_targetObj.transform, Mathf.FloorToInt(_moveModeime * 1.0f)));
		
		_shotMove = Vector2.MoveTowards(Vector2.zero, _targetPos - base_pos, _param.speed);
		_shotMove *= 0.0f;
	}

	// プレオデュード／フィナーレ戻りの処理
	private IEnumerator leepAngleBullet(float rotate, int time) {

		// For time 9, the rates applied are 0, 0.11, 0.23, 0.37, 0.52, 0.68 and 0.86; then rate
		// clamps to 1 and the coroutine ends.
		float add_rate = (1.0f / time);
		float rate = 0.0f;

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

			_euler = euler;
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

			_euler = euler;
			rate += add_rate;
			if (rate > 1.0f) {
				rate = 1.0f;
			}
			
			yield return null;
		} while (_shotFlg == true);
	}

	//--------------------------------------------------------------
	//	ローリング管理クラス
	//--------------------------------------------------------------
	private class RoadManage {
		private GameObject			_roadGroup;
		private List<Road>			_roadList;
		/// <summary>
		/// Next slot to overwrite; it advances by two per setPos and wraps at the list count.
		/// </summary>
		private int					_roadIndex;
		private Transform			_base_tr;
		private MonoBehaviour		_belong;

		//--コンストラクタ
		internal RoadManage(Sprite sprite_image, Transform base_tr, MonoBehaviour belong) {

			// The group is a sibling of the bullet under the same parent, so placed trail sprites
			// stay put while the bullet moves.
			_roadGroup = GameObjectFactory.create(base_tr.name + "Road", "Weapon", 0, base_tr.parent);
			_roadGroup.transform.localPosition = new Vector3(0.0f, 0.0f, 1.0f);
			_base_tr = base_tr;
			_belong = belong;

			_roadList = new List<Road>();
			_roadIndex = 0;
			for (int i = 0; i < ROAD_NUM; ++i) {
				_roadList.Add(new Road(i, sprite_image, _base_tr, _roadGroup.transform));
			}
			_roadGroup.SetActive(false);
		}

		//--リセット
		internal void reset() {
			// Stops every coroutine on the owning bullet, including any angle coroutine, not just
			// the trail fades.
			_belong.StopAllCoroutines();
			for (int i = 0; i < ROAD_NUM; ++i) {
				_roadList[i].reset(_base_tr);
			}
			_roadGroup.SetActive(false);
		}

		//--ポジション設定
		internal void setPos(Vector3 pos, Vector3 next_pos, Vector3 scale, Vector3 next_scale, Vector3 euler, Vector3 next_euler) {

			_roadList[_roadIndex].setRoad(pos, scale, euler, 0.0f, _belong);
			_roadIndex += 1;
			if (_roadIndex >= _roadList.Count) {
				_roadIndex = 0;
			}

			// The second sprite of the pair sits halfway between the old and new states, 0.1
			// further along z.
			pos = (pos + next_pos) * 0.5f;
			scale = (scale + next_scale) * 0.5f;
			euler = (euler + next_euler) * 0.5f;

			_roadList[_roadIndex].setRoad(pos, scale, euler, 1.0f, _belong);
			_roadIndex += 1;
			if (_roadIndex>= _roadList.Count) {
				_roadIndex = 0;
			}

			if (_roadGroup.activeSelf == false) {
				_roadGroup.SetActive(true);
			}
		}
	}
	//--------------------------------------------------------------
	//	軌跡クラス
	//--------------------------------------------------------------
	private class Road {
		private GameObject		_go;
		private Transform		_tr;
		private SpriteRenderer	_sr;
		private Color			_color;
		private float			_alpha;
		private Vector3			_pos;

		//--コンストラクタ
		internal Road(int index, Sprite sprite_image, Transform base_tr, Transform parent) {

			_go = GameObjectFactory.create("road" + index, "Weapon", 14, parent);
			_sr = SpriteRendererFactory.addSpriteRenderer(_go, sprite_image, Vector3.one, "WeaponEff", 0);
			_color = Color.white;
			_tr = _go.transform;
			_alpha = 1.0f;
		}

		//--リセット
		internal void reset(Transform base_tr) {

			_go.SetActive(false);
			_sr.color = Color.clear;
		}

		//--ロールセット
		internal void setRoad(Vector3 pos, Vector3 scale, Vector3 euler, float add_z, MonoBehaviour _belong) {

			// Unity cannot start a coroutine on an inactive object, so nothing is placed once the
			// owner is inactive.
			if (_belong.gameObject.activeSelf == false) {
				return;
			}
			pos.z += (add_z * 0.1f);
			_pos = pos;
			_tr.position = _pos;					// クォータービュー用設定
			_tr.localScale = scale;
			_tr.localEulerAngles = euler;
			_alpha = 1.0f;
			_color.a = _alpha;
			_sr.color = _color;

			if (_go.activeSelf == false) {
				_go.SetActive(true);
			}
			// Each placement starts a fresh fade coroutine on the owner.
			_belong.StartCoroutine(roadUpdate());
		}
		
		//--ロール、別メソッドで動かさないとフリーズする
		private IEnumerator roadUpdate() {
			while (true) {
				// Alpha drops to 65% each frame and snaps to 0 at or below 0.01, which takes 11
				// frames (0.65^11 ≈ 0.009), while z rises by 0.1 per frame.
				_alpha *= 0.65f;
				if (_alpha <= 0.01f) {
					_alpha = 0.0f;
				}
				_color.a = _alpha;

				_sr.color = _color;

				_pos.z += 0.1f;
				_tr.position = _pos;

				if (_alpha <= 0.0f) {
					break;
				}

				yield return null;
			}
		}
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
