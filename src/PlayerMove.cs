/*
 * Drives the player car through a per-frame movement state machine. Each changeMoveMode method
 * sets _moveMode, a start position, a velocity _addVec and a factor _addVecRate. Update then adds
 * the velocity to _nowPos and multiplies it by the factor each frame until the mode's frame count
 * ends. setting must run before collisions, damage or bomb, since it assigns _anim and _bd. The
 * class also keeps the HP gauge in step with CarData, flashes and shakes on enemy contact, ends
 * the game on bomb, and brakes the scroll on defeat.
 */
using System.Collections;
using UnityEngine;

public class PlayerMove : MonoBehaviourCustom {
	[SerializeField] private GaugeUI _hpGauge;
	[SerializeField] private UnityEngine.UI.Text _playerInfoText;
	/// <summary>
	/// The base gauge size is 100×7, and setting adds the HP-based width to x once.
	/// </summary>
	private Vector2 _gaugeSize = new Vector2(100, 7);

	private enum MoveMode {
		NONE,
		START,
		WAIT,
		WAVE_LV_UP,
		TURNING_POINT,
		GO_RETURN,
		RETURN
	}
	private MoveMode _moveMode;
	/// <summary>
	/// _moveModeCnt counts frames spent in the current mode, and _moveWait is the number of frames
	/// Update skips before moving.
	/// </summary>
	private int _moveModeCnt;
	private Vector3 _basePos;
	private Vector3 _nowPos;
	private Vector3 _addVec;
	private float _addVecRate;
	private int _moveWait;
	private SpriteAnimation _anim;
	private Vector3 _basePosReturn;
	private Coroutine _damageAnimCor;
	private ParticleSystem _bombParticle;
	private BattleData _bd;

	private void Start() {
		_moveMode = MoveMode.NONE;
		_basePos = new Vector3(0.0f, -1.5f, -1.5f);
		_basePosReturn = new Vector3(0, 0, 0);
		_moveWait = 0;
		_anim = null;
	}

	private void Update() {
		if(_anim != null) {
			_anim.animUpdate();
		}
		if(_moveWait > 0) {
			_moveWait--;
			return;
		}

		// START moves up 0.35 with decay 0.75 for 16 frames, about 0.35 × (1 − 0.75^16) / 0.25 ≈
		// 1.39 units, then switches to WAIT.
		if(_moveMode == MoveMode.START) { // スタート地点から到達地点まで移動
			_nowPos += _addVec;
			_addVec *= _addVecRate;
			setPos(_nowPos);

			_moveModeCnt++;
			if(_moveModeCnt > 15) {
				_moveMode = MoveMode.WAIT;
			}
		} else if(_moveMode == MoveMode.TURNING_POINT) { // 折り返し地点から到達地点まで移動
			_nowPos += _addVec;
			_addVec *= _addVecRate;
			setPos(_nowPos);

			_moveModeCnt++;
			if(_moveModeCnt > 20) {
				_moveMode = MoveMode.NONE;
			}
		} else if(_moveMode == MoveMode.WAVE_LV_UP) { // Lvアップ時の移動
			_nowPos += _addVec;
			_addVec *= _addVecRate;
			if((_moveModeCnt < 20 && _moveModeCnt % 2 == 0) || _moveModeCnt >= 20) {
				setPos(_nowPos);
			}

			_moveModeCnt++;
			if(_moveModeCnt > 50) {
				transform.localPosition = _basePos;
				_moveMode = MoveMode.NONE;
			}
		} else if(_moveMode == MoveMode.GO_RETURN) { // 折り返し移動（待機地点→到達地点）
			// Phases: frames 40 on fall with y set to −0.01 and speed growing by 1.2, drawn on
			// even frames. Frames 0 to 19 keep the start velocity with a slowly shrinking growth.
			// Frames 20 to 34 reverse x and damp by 0.67. Frames 35 to 39 hold still.
			if(_moveModeCnt >= 40) {
				if(_moveModeCnt == 40) {
					_addVec.y = -0.01f;
					_addVecRate = 1.2f;
				}
				_nowPos += _addVec;
				_addVec *= _addVecRate;
				if(_moveModeCnt % 2 == 0) {
					setPos(_nowPos);
				}
			} else if(_moveModeCnt < 20) {
				_nowPos += _addVec;
				_addVec *= _addVecRate;
				_addVecRate *= 0.999f;
				setPos(_nowPos);

				if(_moveModeCnt >= 10) {
					if(_moveModeCnt >= 10) {
						_addVec.x = 0.002f;
					}

					// Frames 10 to 19 add 1.1 to 11 degrees, 60.5 in all, and frames 20 to 34 add
					// 115.2 more, about 176 before the reset.
					Vector3 euler = transform.eulerAngles;
					euler.z += (_moveModeCnt - 9) * 1.1f;
					transform.eulerAngles = euler;
				}
			} else if(_moveModeCnt < 35) {
				if(_moveModeCnt == 20) {
					_addVec.x *= -0.37f;
				}
				if(_moveModeCnt < 35) {
					_nowPos += _addVec;
					_addVec *= 0.67f;
					setPos(_nowPos);
				}

				if(_moveModeCnt < 35) {
					Vector3 euler = transform.eulerAngles;
					euler.z += (35 - _moveModeCnt) * 0.96f;
					transform.eulerAngles = euler;
				}
			}

			_moveModeCnt++;
			// After 67 frames the car returns to _basePosReturn with zero rotation.
			if(_moveModeCnt > 66) {
				transform.localPosition = _basePosReturn;
				transform.eulerAngles = Vector3.zero;
				_moveMode = MoveMode.NONE;
			}
		} else if(_moveMode == MoveMode.RETURN) { // 到達地点から待機地点に戻る
		}
	}

	/// <summary>
	/// The first call builds the animation and gauge. hp_max / 4000 × 250 + 50 is clamped with
	/// bounds 50 and 300: hp 2000 gives 175, so the gauge is 275 wide. Later calls only swap and
	/// restart the sprite.
	/// </summary>
	public void setting(string name) {
		if(_anim == null) {
			_anim = new SpriteAnimation(gameObject);
			_anim.setImage(Singleton<StockImageData>.GetInstance().getSliceSprite(name), true, false);
			_anim.startAnim();

			CarData.Data data = Singleton<CarData>.GetInstance().getSelectCarData();
			float hpGaugeWidth = (float)data.hp_max / 4000f * 250f + 50f;
			Common.Clamp(ref hpGaugeWidth, 50f, 300f);
			_gaugeSize.x += hpGaugeWidth;

			_hpGauge.setting(data.hp_max, _gaugeSize);

			_playerInfoText.text = "Lv " + data.lv + " : " + data.name;

			_bd = Singleton<BattleData>.GetInstance();
		} else {
			_anim.changeImage(Singleton<StockImageData>.GetInstance().getSliceSprite(name), true, false);
			_anim.startAnim();
		}
	}

	public void settingBomb() { // 自車爆発設定
		GameObject obj = PjCommon.loadParticle("player_bomb", "Unit", "Object", 0);
		GameObject go = Instantiate(obj) as GameObject;
		go.transform.parent = transform;
		go.name = "ParticlePlayerBomb";
		_bombParticle = go.GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// A second call does nothing, because the object is already inactive. Reparenting the particle
	/// lets it keep playing after the car is deactivated.
	/// </summary>
	public void bomb() { // 自車爆発処理
		if(!gameObject.activeSelf) {
			return;
		}

		if(_damageAnimCor != null) {
			StopCoroutine(_damageAnimCor);
		}
		_bombParticle.transform.SetParent(transform.parent, true);
		_bombParticle.Play();
		_bd.getResultManage().endGame(ResultManage.ResultCode.ENEMY_WIN);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Attacks are allowed only in WAIT or RETURN.
	/// </summary>
	public bool isPossibleAttack() {
		if(_moveMode == MoveMode.WAIT || _moveMode == MoveMode.RETURN) {
			return true;
		}

		return false;
	}

	public void changeMoveModeStart() { // 開始位置から到達地点まで移動
		_moveMode = MoveMode.START;
		_moveModeCnt = 0;
		_moveWait = 0;
		_nowPos = transform.localPosition;
		_addVec = new Vector3(0.0f, 0.35f, 0.0f);
		_addVecRate = 0.75f;
	}

	public void changeMoveModeTurningPoint() { // 折り返し地点から到達地点まで移動
		_moveMode = MoveMode.TURNING_POINT;
		_moveModeCnt = 0;
		_moveWait = 0;
		_nowPos = transform.localPosition;
		_addVec = new Vector3(0.0f, 0.3f, 0.0f);
		_addVecRate = 0.88f;
	}

	/// <summary>
	/// The delay passed to WaveData includes move_wait, and the start velocity scales with the
	/// car's speed rate.
	/// </summary>
	public void changeMoveModeWaveLvUp(int wait = 25, int move_wait = 0) { // Lvアップ時の移動
		_moveMode = MoveMode.WAVE_LV_UP;
		_moveModeCnt = 0;
		_moveWait = move_wait;
		_nowPos = transform.localPosition;
		_addVec = new Vector3(0.0f, 0.01f, 0.0f);
		_addVec *= Singleton<CarData>.GetInstance().getSpeedRate();
		_addVecRate = 1.2f;

		Singleton<WaveData>.GetInstance().goNextWaveLv(wait + _moveWait, this);
	}

	public void changeMoveModeGoReturn() { // 待機地点→到達地点
		_moveMode = MoveMode.GO_RETURN;
		_moveModeCnt = 0;
		_moveWait = 0;
		_nowPos = transform.localPosition;
		_addVec = new Vector3(0.0f, 0.01f, 0.0f);
		_addVec *= Singleton<CarData>.GetInstance().getSpeedRate();
		_addVecRate = 1.2f;

		Singleton<WaveData>.GetInstance().goReturn(55, this);
	}

	/// <summary>
	/// Update has no movement for RETURN, so the car stays at _basePosReturn while attacks are
	/// allowed.
	/// </summary>
	public void changeMoveModeReturn() { // 到達地点→待機地点
		_moveMode = MoveMode.RETURN;
		_moveModeCnt = 0;
		_moveWait = 0;
		transform.localPosition = _basePosReturn;
		_nowPos = _basePosReturn;
		_addVec = new Vector3(0.0f, -0.3f, 0.0f);
		_addVecRate = 0.75f;
	}

	public void scrollBrake(UnityEngine.Events.UnityAction action = null) { // 敗北時のスクロール減速
		_moveMode = MoveMode.NONE;
		StartCoroutine(scrollBrakeCor(action));
	}
	/// <summary>
	/// brake_rate starts at 0.85 and shrinks by 0.92 each frame. The car moves down by the gap
	/// between base and braked speed. The check follows the yield, so the last position is shown
	/// before the callback runs and the car is hidden.
	/// </summary>
	private IEnumerator scrollBrakeCor(UnityEngine.Events.UnityAction action) {
		CarData car = Singleton<CarData>.GetInstance();
		float brake_rate = 0.85f;

		while(true) {
			float changed_speed = car.brake(brake_rate);
			brake_rate *= 0.92f;
			_nowPos = transform.localPosition;
			_nowPos.y -= car.getBaseSpeed() - changed_speed;
			setPos(_nowPos);
			yield return null;
			if(Mathf.Approximately(changed_speed, 0f)) {
				break;
			}
		}

		if(action != null) {
			action.Invoke();
		}
		gameObject.SetActive(false);
	}

	public void resetPos() {
		_moveMode = MoveMode.NONE;
		transform.localPosition = _basePos;
	}

	/// <summary>
	/// Depth follows vertical position by copying y into z.
	/// </summary>
	private void setPos(Vector3 pos) {
		pos.z = pos.y;
		transform.localPosition = pos;
	}

	/// <summary>
	/// Only one flash runs at a time, but each contact shakes the screen with strength 4 plus the
	/// impact speed.
	/// </summary>
	private void OnCollisionEnter2D(Collision2D coll) {
		if(coll.gameObject.tag == "Enemy") {
			if(gameObject.activeSelf) {
				if(_damageAnimCor == null) {
					_damageAnimCor = StartCoroutine(damageAnim());
				}

				_bd.shakeScreen(4 + coll.relativeVelocity.magnitude);
			}
		}
	}

	public void setHp(uint value) {
		CarData car_data = Singleton<CarData>.GetInstance();
		car_data.setHp(value);
		_hpGauge.changeValue(value);
	}

	public void recoveryHp(uint value) {
		_hpGauge.addChangeValue(value);
	}

	/// <summary>
	/// The gauge and CarData are reduced together, and on death the car's speed is braked to zero.
	/// </summary>
	public void damage(long power) {
		_hpGauge.subValue(power);

		CarData car = Singleton<CarData>.GetInstance();
		car.damage(power);
		if(car.isDead()) {
			car.brake(0);
		}
	}

	/// <summary>
	/// Runs for 6 frames. div_value is 2, 2, 3, 3, 4, 5, so frames 0, 3, 4 and 5 are translucent
	/// and frames 1 and 2 are white. The car alternates ±0.01 in x, and if another mover shifted
	/// it, that position becomes the new base.
	/// </summary>
	private IEnumerator damageAnim() {
		int cnt = 0;
		int div_value = 2;
		Color clear_color = Color.white;
		clear_color.a = 0.25f;
		Vector3 pos = transform.localPosition;
		Vector3 base_pos = pos;

		while(cnt < 6) {
			div_value = Mathf.FloorToInt(2f + cnt * 0.65f);
			if(cnt % div_value == 0) {
				_anim.getSpriteRenderer().color = clear_color;
			} else {
				_anim.getSpriteRenderer().color = Color.white;
			}

			if(transform.localPosition != pos) {
				base_pos = transform.localPosition;
			}
			pos = base_pos;
			if(cnt % 2 == 0) {
				pos.x = base_pos.x - 0.01f;
			} else {
				pos.x = base_pos.x + 0.01f;
			}
			transform.localPosition = pos;

			cnt++;
			yield return null;
		}
		// Restore the unshaken position so the shake leaves no drift.
		if(transform.localPosition != pos) {
			base_pos = transform.localPosition;
		}
		transform.localPosition = base_pos;
		if(gameObject.activeSelf) {
			_anim.getSpriteRenderer().color = Color.white;
		}

		// Clearing the handle lets the next enemy contact start a new flash.
		_damageAnimCor = null;
	}
}
