/*
 * Runs the transition between waves: a wipe image slides down to cover the screen, the field is
 * cleared, and the next state is chosen and set up before the wipe slides away. goNextWaveLv,
 * goReturn and wipeStartResumeFlg set _waveMoveFlg and start a cover coroutine on the given
 * component. The cover step then starts a moveWipeEnd coroutine for fever, return, final point,
 * turning point or next wave, each of which clears _waveMoveFlg at its end. setting() must run
 * before any of these, since it finds the wipe and the wave window and creates the trigger wall.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
//==============================
// ウェーブデータ
//==============================
public class WaveData : Singleton<WaveData>
{
	// 帰り→次のウェーブ移行演出の速度最小値
	private const float WIPE_SPEED_MIN = 1.8f;

	/// <summary>
	/// Enemy status list for the current stage; each setup coroutine replaces it from BattleData.
	/// </summary>
	private List<BattleData.WaveLvEnemyStatus> _enemyParamBase;
	private TriggerWallManage _triggerWall;
    private BattleData _bd;
	private Transform _waveChangeWipe;
	/// <summary>
	/// Kills still needed before the next wave; addNeedNextWaveLv raises it and killNeedNextWaveLv
	/// lowers it.
	/// </summary>
	private short _untilNextWaveNum;
	private bool _nextWaveLvFlg;
	private bool _waveMoveFlg;
	/// <summary>
	/// When false, the next cover step skips the turning-point lookup once. It becomes false after
	/// a turning point and true again on the next transition without one.
	/// </summary>
	private bool _turningPointCheckFlg = true;
	private bool _finalPointFlg;
	private bool _resumeFlg;
	private bool _resumeReturnModeFlg;
	/// <summary>
	/// A struct stored by value; setting() is called through this field, so the references it
	/// stores stay in the field.
	/// </summary>
	private WaveWindow _waveWindow;

	public void setting(MonoBehaviour belong)
	{
		_bd = Singleton<BattleData>.GetInstance();
		_waveChangeWipe = GameObject.Find("WaveChangeWipe").transform;

		_enemyParamBase = _bd.getEnemyStatus();
		
		Image img = _waveChangeWipe.GetComponent<Image>();
		img.sprite = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("wave_wipe");
		img.SetNativeSize();
		_waveChangeWipe.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		_waveChangeWipe.gameObject.SetActive(false);

		_waveWindow.setting(belong);

		GameObject go = GameObjectFactory.create("TriggerWallManage", "Enemy", 12, null);
		_triggerWall = Common.addComponent<TriggerWallManage>(go);
		// The trigger wall is placed at world y 4 with no parent.
		go.transform.position = new Vector3(0.0f, 4.0f, 0.0f);

		_finalPointFlg = false;
		_turningPointCheckFlg = true;

	}

	public void waveWindowOnDisplayAndHide(MonoBehaviour belong)
	{
		_waveWindow.displayWindow();
		_waveWindow.hideWindow();
	}

	private void resetAllInfo()
	{
		if (_enemyParamBase != null) {
			_enemyParamBase.Clear();
		}
		_enemyParamBase = null;
	}

	public BattleData.WaveLvEnemyStatus getEnemyParam(uint id)
	{
		int value = 0;
		// A linear search; if no id matches, value stays 0 and the first entry is returned, and an
		// empty list throws.
		for (int cnt = 0, length = _enemyParamBase.Count; cnt < length; cnt++) {
			if (_enemyParamBase[cnt].id == id) {
				value = cnt;
				break;
			}
		}
		return _enemyParamBase[value];
	}

	public List<BattleData.WaveLvEnemyStatus> getEnemyParam()
	{
		return _enemyParamBase;
	}

	public List<BattleData.WaveLvEnemyInfo> getPopEnemyInfo()
	{
		return _bd.getEnemyPopInfo();
	}

	public void addNeedNextWaveLv()
	{
		_untilNextWaveNum++;
	}

	public bool killNeedNextWaveLv()
	{
		// Kills made during a transition are ignored and return false.
		if (!_waveMoveFlg) {
			_untilNextWaveNum--;
			// Example: with the counter at 2, two kills outside a transition bring it to 1 and
			// then 0; the second kill sets the flag and returns true.
			if (_untilNextWaveNum <= 0) {
				_untilNextWaveNum = 0;
				_nextWaveLvFlg = true;
			}
			return isNextWaveLv();
		}
		return false;
	}

	public bool isNextWaveLv()
	{
		bool isNext = false;
		if (_nextWaveLvFlg && _untilNextWaveNum <= 0) {
			isNext = true;
		}
		return isNext;
	}

	private void resetUntilNextNum()
	{
		_untilNextWaveNum = 0;
		_nextWaveLvFlg = false;
	}

	/// <summary>
	/// レジュームモード開始
	/// </summary>
	public void wipeStartResumeFlg(bool turning_check, bool final_point, bool return_mode, MonoBehaviour belong)
	{
		// The restored turning-point, final-point and return-mode states replace the stored ones
		// before the cover step reads them.
		_turningPointCheckFlg = turning_check;
		_finalPointFlg = final_point;
		_resumeReturnModeFlg = return_mode;
		_resumeFlg = true;
		_waveMoveFlg = true;
		// With no wait and wipe_lock set, the wipe appears already covering the screen, with no
		// slide-in.
		belong.StartCoroutine(moveWipeStart(0, true, belong));
	}

	public void goNextWaveLv(int wait, MonoBehaviour belong)
	{
		_resumeFlg = false;
		_waveMoveFlg = true;
		belong.StartCoroutine(moveWipeStart(wait, false, belong));
		// The wall fades while the wipe comes down, and the cover step hides it once the screen is
		// covered.
		_triggerWall.fadeOut();
	}

	public void goReturn(int wait, MonoBehaviour belong)
	{
		_waveMoveFlg = true;
		_bd.clearWaveTurningPointInfo();
		belong.StartCoroutine(moveWipeStartReturn(wait, belong));
	}

	public bool isFinalPoint()
	{
		return _finalPointFlg;
	}

	private void wipeSpeedAcc(ref float speed)
	{
		// The reverse of wipeSpeedDec: speed grows by 1/0.78, about 1.28 times per frame, giving
		// 1.8, 2.31, 2.96 and so on.
		speed = speed / 0.78f;
		if (speed < WIPE_SPEED_MIN) {
			speed = WIPE_SPEED_MIN;
		}
	}

	private void wipeSpeedDec(ref float speed)
	{
		// Starting from 200, the steps are 200, 156, about 121.7 and so on, never below 1.8.
		speed = speed * 0.78f;
		if (speed < WIPE_SPEED_MIN) {
			speed = WIPE_SPEED_MIN;
		}
	}

	private IEnumerator moveWipeStart(int wait, bool wipe_lock, MonoBehaviour belong)
	{
		for (int cnt = 0; cnt < wait; cnt++) {
			yield return null;
		}

		if (wipe_lock) {
			_waveChangeWipe.localPosition = Vector3.zero;
			_waveChangeWipe.gameObject.SetActive(true);
		} else {
			float wipe_speed = 200.0f;
			Vector3 pos = _waveChangeWipe.localPosition;
			pos.y = 900;
			_waveChangeWipe.localPosition = pos;
			_waveChangeWipe.gameObject.SetActive(true);
			// From y 900 the wipe lands at 700, 544 and about 422; the loop stops at the first y
			// at or below 0, so it can end slightly under 0.
			while (pos.y > 0.0f) {
				pos.y -= wipe_speed;
				wipeSpeedDec(ref wipe_speed);
				_waveChangeWipe.localPosition = pos;
				yield return null;
			}
		}

		// With the screen covered, the wall, dead objects, enemies and bullets are hidden before
		// the next state is set up.
		_triggerWall.delete();
		Singleton<DeadObjectManage>.GetInstance().hideAll();
		_bd.getEnemyManage().hideAll();
		_bd.hideWeaponBuletAll();

		// フィーバー開始判定
		if (_bd.getFeverIconManage().isFeverReady()) {
			// A ready fever takes precedence over turning points and wave checks. StartCoroutine
			// runs the fever coroutine up to its first yield, so the fever has started and its
			// enemies are set before saveFeverInfo.
			belong.StartCoroutine(moveWipeEndFever());
			_bd.saveFeverInfo();
		} else {
			// フィーバー終了判定
			if (_bd.getFeverIconManage().isFever()) {
				_bd.getFeverIconManage().endFever();
				_bd.saveFeverInfo();

				SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.BATTLE_GO);
			}

			BattleData.WaveTurningPointInfo turning_point = null;
			if (_turningPointCheckFlg) {
				// A non-null result means a turning point applies, and its coroutine is started
				// below.
				turning_point = _bd.setWaveTurningPointInfo();
			}
			if (turning_point == null) {
				_turningPointCheckFlg = true;
				// A resume keeps the restored _finalPointFlg; only a normal transition asks
				// GameLvData whether this is the return wave.
				if (!_resumeFlg) {
					_finalPointFlg = Singleton<GameLvData>.GetInstance().checkReturnWave();
				}
				
				// Return mode from a resume comes before the final point, and the final point
				// comes before a plain next wave.
				if (_resumeReturnModeFlg) {
					_bd.changeGameModeReturn();
					belong.StartCoroutine(moveWipeEndReturn());
				} else if (_finalPointFlg) {
					belong.StartCoroutine(moveWipeEndFinalPoint());
				} else {
					belong.StartCoroutine(moveWipeEndNextWave());
					_waveWindow.displayWindow();
				}
			} else {
				belong.StartCoroutine(moveWipeEndTurningPoint());
			}
		}
		
		// レジュームの時はいらない
		if (!_resumeFlg) {
			// This runs after the chosen end coroutine has reached its first yield, so a next
			// wave's wave number and enemy setup are already applied when saved.
			_bd.saveDefaultInfo();
		}
	}

	private IEnumerator moveWipeStartReturn(int wait, MonoBehaviour belong)
	{
		for (int cnt = 0; cnt < wait; cnt++) {
			yield return null;
		}

		// フェードオッ→
		float wipe_speed = 200.0f;
		Vector3 pos = _waveChangeWipe.localPosition;
		pos.y = 900;
		_waveChangeWipe.localPosition = pos;
		_waveChangeWipe.gameObject.SetActive(true);
		while (pos.y > 0.0f) {
			pos.y -= wipe_speed;
			wipeSpeedDec(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}

		Singleton<DeadObjectManage>.GetInstance().hideAll();
		_bd.getEnemyManage().hideAll();
		_bd.hideWeaponBuletAll();

		DebugLogger.Log("帰りモードへ");

		// The mode changes first; moveWipeEndReturn then sets up the return enemies up to its
		// first yield, before saveDefaultInfo below.
		_bd.changeGameModeReturn();
		belong.StartCoroutine(moveWipeEndReturn());

		_bd.saveDefaultInfo();
	}

	private IEnumerator moveWipeEndNextWave()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.BATTLE_GO);

		if (!_resumeFlg) {
			// A resume keeps the saved wave number instead of advancing it.
			Singleton<UserData>.GetInstance().nextWave();
		}
		
		_bd.setEnemyPopByWave();
		_bd.setEnemyStatus();
		_enemyParamBase = _bd.getEnemyStatus();

		yield return null;
		
		_bd.getPlayerMove().resetPos();
		resetUntilNextNum();
		// Enemies appear only after the player position and the kill counter have been reset.
		_bd.getEnemyManage().popEnemy(0.0f);
		_triggerWall.display();

		// ドロップ情報の公開
		SingletonMonoBehaviour<RewardManage>.GetInstance().drawDropInfo();

		float wipe_speed = WIPE_SPEED_MIN;
		Vector3 pos = _waveChangeWipe.localPosition;
		// Slides from the covered position down to y -900, speeding up each frame.
		while (pos.y > -900.0f) {
			pos.y -= wipe_speed;
			wipeSpeedAcc(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}

		_waveChangeWipe.gameObject.SetActive(false);
		_bd.getPlayerMove().changeMoveModeStart();

		_waveWindow.hideWindow();
		
		// Clearing the flag lets killNeedNextWaveLv count kills again.
		_waveMoveFlg = false;
	}

	private IEnumerator moveWipeEndTurningPoint()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.BATTLE_GO);

		// Makes the cover step after this turning point skip the lookup once.
		_turningPointCheckFlg = false;
		_bd.getBattleManage().settingTurningPoint();

		yield return null;

		_bd.getPlayerMove().resetPos();

		// ドロップ情報の公開
		SingletonMonoBehaviour<RewardManage>.GetInstance().drawDropInfo();

		float wipe_speed = WIPE_SPEED_MIN;
		Vector3 pos = _waveChangeWipe.localPosition;
		while (pos.y > -900.0f) {
			pos.y -= wipe_speed;
			wipeSpeedAcc(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}
		
		_waveChangeWipe.gameObject.SetActive(false);
		// Turning point and final point leave the trigger wall hidden; only next wave and fever
		// call display().
		_bd.getPlayerMove().changeMoveModeTurningPoint();
		_waveMoveFlg = false;
	}

	private IEnumerator moveWipeEndFinalPoint()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.BATTLE_GO);

		_bd.getBattleManage().settingTurningPoint();

		yield return null;

		_bd.getPlayerMove().resetPos();

		// ドロップ情報の公開
		SingletonMonoBehaviour<RewardManage>.GetInstance().drawDropInfo();

		float wipe_speed = WIPE_SPEED_MIN;
		Vector3 pos = _waveChangeWipe.localPosition;
		while (pos.y > -900.0f) {
			pos.y -= wipe_speed;
			wipeSpeedAcc(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}
		
		_waveChangeWipe.gameObject.SetActive(false);
		_bd.getPlayerMove().changeMoveModeTurningPoint();
		_waveMoveFlg = false;
	}

	private IEnumerator moveWipeEndReturn()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.BATTLE_RETURN);

		_bd.setPlayerImage();
		_bd.setEnemyPopByMileage();
		_bd.setEnemyStatus();
		_enemyParamBase = _bd.getEnemyStatus();
		_bd.getBattleManage().settingReturn();

		// Waits 20 frames after the return setup before switching the player to return movement.
		for (int cnt = 0; cnt < 20; cnt++) {
			yield return null;
		}
		
		_bd.getPlayerMove().changeMoveModeReturn();
		resetUntilNextNum();
		
		_bd.getEnemyManage().popEnemy(0.0f);

		// ドロップ情報の公開
		SingletonMonoBehaviour<RewardManage>.GetInstance().drawDropInfo();

		float wipe_speed = WIPE_SPEED_MIN;
		Vector3 pos = _waveChangeWipe.localPosition;
		while (pos.y > -900.0f) {
			pos.y -= wipe_speed;
			wipeSpeedAcc(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}

		_bd.getBattleManage().startReturn();
		_waveChangeWipe.gameObject.SetActive(false);

		_waveWindow.hideWindow();

		_waveMoveFlg = false;
	}

	private IEnumerator moveWipeEndFever()
	{
		SingletonMonoBehaviour<AudioManage>.GetInstance().playBgm(AudioBgmType.FEVER);

		_bd.getFeverIconManage().startFever();
		_bd.setEnemyPopByFever();
		_bd.setEnemyStatus();
		_enemyParamBase = _bd.getEnemyStatus();
		
		yield return null;

		_bd.getPlayerMove().resetPos();
		resetUntilNextNum();
		_bd.getEnemyManage().popEnemy(0.0f);
		_triggerWall.display();

		// ドロップ情報の公開
		SingletonMonoBehaviour<RewardManage>.GetInstance().drawDropInfo();

		float wipe_speed = WIPE_SPEED_MIN;
		Vector3 pos = _waveChangeWipe.localPosition;
		while (pos.y > -900.0f) {
			pos.y -= wipe_speed;
			wipeSpeedAcc(ref wipe_speed);
			_waveChangeWipe.localPosition = pos;
			yield return null;
		}
		
		_waveChangeWipe.gameObject.SetActive(false);
		_bd.getPlayerMove().changeMoveModeStart();
		
		_waveMoveFlg = false;
	}

	public float getMileageForWaveLv()
	{
		// Wave 3 gives 3 * 137 = 411.
		float start_next_wave_mileage = Singleton<UserData>.GetInstance().Wave * 137;
		return start_next_wave_mileage;
	}

	public float getMileageForWaveLv(ushort wave_lv)
	{
		float start_next_wave_mileage = wave_lv * 137;
		return start_next_wave_mileage;
	}

	public bool isWaveMoveNow()
	{
		return _waveMoveFlg;
	}

	private struct WaveWindow
	{
		internal Transform tr;
		internal CanvasGroup group;
		internal Text text;
		private MonoBehaviour _belong;

		internal void setting(MonoBehaviour belong)
		{
			_belong = belong;

			tr = GameObject.Find("WaveWindow").transform;
			Image img = tr.GetComponent<Image>();
			img.sprite = (Sprite)Singleton<StockImageData>.GetInstance().getLoadSpriteData("wave_window");
			img.SetNativeSize();
			group = tr.GetComponent<CanvasGroup>();
			text = Common.getChildComponent<Text>(tr, "Text");
			tr.gameObject.SetActive(false);
		}

		internal void displayWindow()
		{
			group.alpha = 1.0f;
			tr.localPosition = Vector3.zero;
			tr.gameObject.SetActive(true);
			// Shows the WaveLv label and the current wave from UserData, separated by two spaces.
			text.text = Singleton<TextData>.GetInstance().data["WaveLv"] + "  " + Singleton<UserData>.GetInstance().Wave;
		}

		internal void hideWindow()
		{
			_belong.StartCoroutine(deleteWindow());
		}

		/// <summary>
		/// An iterator on a struct runs on a copy of it; this works because it only touches the
		/// Transform and CanvasGroup it references.
		/// </summary>
		internal IEnumerator deleteWindow()
		{
			byte wait = 20;
			Vector2 pos = Vector2.zero;
			float sub_y = 0.15f;
			while (group.alpha > 0) {
				// Holds for 20 frames, then each frame lowers alpha by 0.1 and moves the window
				// down by a step that grows 1.75 times (0.15, 0.26, 0.46 and so on). It fades in
				// about 10 frames and deactivates once alpha drops below 0.
				if (wait > 0) {
					wait--;
					yield return null;
				} else {
					pos.y -= sub_y;
					sub_y *= 1.75f;
					tr.localPosition = pos;
					group.alpha -= 0.1f;
					if (group.alpha < 0) {
						group.alpha = 0;
						tr.gameObject.SetActive(false);
					}
					yield return null;
				}
			}
		}
	}
}
