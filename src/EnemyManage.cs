/*
 * Keeps a fixed pool of 200 enemy objects and decides which ones appear in each wave. Start
 * creates the empty pool and registers the manager, setting fills it, and Update then drives every
 * active enemy each frame. popEnemy starts one pop coroutine at a time, tracked in
 * _popEnemyCoroutine; it reserves free slots from WaveData entries and hands each slot to
 * setEnemyCor, which delays the enemy's appearance. hideAll, deadTimerAll and brakeStopAll stop
 * every coroutine on this component, pending pops included, before acting on the pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnemyManage : MonoBehaviour {
	/// <summary>
	/// Number of reservations a pop coroutine makes before it yields one frame, which spreads a
	/// large wave over several frames.
	/// </summary>
	private const short		POP_MAX_NUM		= 20;

	private List<EnemyMove>		_enemyObj;
	private ResultManage		_resultManage;
	private PlayerMove			_playerMove;
	private bool				_setupFlg;
	private int					_enemyPopIndex;
	/// <summary>
	/// The pop coroutine now running; a later pop waits until this is null again. A pop coroutine
	/// sets it to null when it ends, and hideAll clears it as well.
	/// </summary>
	private Coroutine			_popEnemyCoroutine;

	//-------------------------------------------------
	/// <summary>
	/// 破棄
	/// </summary>
	//-------------------------------------------------
	private void OnDestroy() {
		this._enemyObj.Clear ();
		this._enemyObj = null;
	}

	//-------------------------------------------------
	// Use this for initialization
	void Start () {
		// The list stays empty until setting runs, and _setupFlg keeps Update from indexing into
		// it before then.
		this._enemyObj = new List<EnemyMove>();

		this._resultManage = Common.getGameObjectComponent<ResultManage> ("Result");
		Singleton<BattleData>.GetInstance().setEnemyManage (this);

		GameObject p	= GameObjectFactory.create ("DeadObject", this.gameObject.tag, this.gameObject.layer, this.transform);
		// The DeadObject child is created under this manager with its tag and layer, and its
		// transform is passed on to DeadObjectManage.
		Singleton<DeadObjectManage>.GetInstance ().setting (p.transform);

		this._enemyPopIndex = 0;
		this._popEnemyCoroutine = null;

		this._setupFlg = false;
	}
	
	//-------------------------------------------------
	// Update is called once per frame
	void Update () {
		if (this._setupFlg) {
			// The loop reads exactly 200 slots, the number setting creates.
			for (int index = 0; index < 200; index++) {
				if (this._enemyObj [index].gameObject.activeSelf) {
					this._enemyObj [index].manageUpdate ();
				}
			}
		}
	}

	//-------------------------------------------------
	/// <summary>
	/// セットアップ
	/// </summary>
	//-------------------------------------------------
	public void setting() {
		this._playerMove = Common.getGameObjectComponent<PlayerMove> ("OwnUnit");
		GameObject gaugeRoot = GameObject.Find ("EnemyInfoManage");
		GameObject prefab	= (GameObject)Resources.Load ("Prefabs/Enemy");
		GameObject gaugePrefab = (GameObject)Resources.Load ("Prefabs/EnemyGauge");
		string[] p_names = {"coin"
							, "bomb"
							, "kemu"
		};
		List<GameObject> p_prefabs = PjCommon.loadParticle (p_names, "Enemy", "Enemy", 0);
		GameObject coin_prefab = p_prefabs [0];
		GameObject bomb_prefab = p_prefabs [1];
		GameObject kemu_prefab = p_prefabs [2];
		// Each slot gets an Enemy instance holding three particle children and a separate HP gauge
		// under EnemyInfoManage. Every object starts inactive until a pop activates it.
		for (int index = 0; index < 200; index++) {
			GameObject obj = (GameObject)Instantiate (prefab, Vector3.zero
												   , Quaternion.identity);
			obj.transform.parent = this.transform;
			 obj.name = "Enemy" + Common.fillZero (index, 3);
			// The Enemy prefab is tagged and layered Enemy (bullets and the car find it by these).
			obj.tag = "Enemy";
			obj.layer = LayerMask.NameToLayer ("Enemy");
			GameObject particle_coin = GameObject.Instantiate (coin_prefab) as GameObject;
			particle_coin.transform.parent = obj.transform;
			particle_coin.name = "ParticleCoin";
			GameObject particle_bomb = GameObject.Instantiate (bomb_prefab) as GameObject;
			particle_bomb.transform.parent = obj.transform;
			particle_bomb.name = "ParticleBomb";
			GameObject particle_kemu = GameObject.Instantiate (kemu_prefab) as GameObject;
			particle_kemu.transform.parent = obj.transform;
			particle_kemu.name = "ParticleKemu";
			obj.SetActive (false);
			EnemyMove script = obj.GetComponent<EnemyMove> ();
			// The list is empty when this loop begins, so index is both the value passed here and
			// the enemy's position in _enemyObj, which the setGauge call below depends on.
			script.setupComponent (index);
			this._enemyObj.Add (script);

			GameObject gauge_obj = (GameObject)Instantiate (gaugePrefab, Vector3.zero
												   			, Quaternion.identity);
			gauge_obj.transform.parent = gaugeRoot.transform;
			gauge_obj.name = "EnemyGaugeHP" + Common.fillZero (index, 3);
			EnemyGauge gScript = gauge_obj.GetComponent<EnemyGauge> ();
			this._enemyObj [index].setGauge (gScript);
			gauge_obj.SetActive (false);
		}

		// Update starts driving enemies only from here, once all 200 slots exist.
		this._setupFlg = true;
	}

	//-------------------------------------------------
	/// <summary>
	/// 敵ポップ
	/// </summary>
	/// <param name="mileage">Mileage.</param>
	//-------------------------------------------------
	public void popEnemy(float mileage = 0) {
		// Go mode rolls every wave entry in one pass, while return mode spawns by mileage. If a
		// pop is already running, a waiter coroutine starts the new pop once the field is cleared.
		if (Singleton<BattleData>.GetInstance ().isGameModeGo ()) {
			if (this._popEnemyCoroutine == null) {
				this._popEnemyCoroutine = base.StartCoroutine (popEnemyGoCor ());
			} else {
				this._popEnemyCoroutine = base.StartCoroutine (popEnemyGoWaitCor ());
			}
		} else {
			if (this._popEnemyCoroutine == null) {
				this._popEnemyCoroutine = base.StartCoroutine (popEnemyReturnCor (mileage));
			} else {
				this._popEnemyCoroutine = base.StartCoroutine (popEnemyReturnWaitCor ());
			}
		}
	}

	/// <summary>
	/// Pop the enemy go wait coroutine.
	/// </summary>
	/// <returns>The enemy go wait cor.</returns>
	private IEnumerator popEnemyGoWaitCor() {
		DebugLogger.Log ("敵ポップ処理待ち");
		// Each frame checks whether the running pop has cleared the field. The waiter then starts
		// the real pop and stores that pop as the current one.
		while (true) {
			if (this._popEnemyCoroutine == null) {
				break;
			}
			yield return null;
		}
		this._popEnemyCoroutine = base.StartCoroutine (popEnemyGoCor ());
	}

	/// <summary>
	/// Pop the enemy return wait coroutine.
	/// </summary>
	/// <returns>The enemy return wait cor.</returns>
	private IEnumerator popEnemyReturnWaitCor() {
		DebugLogger.Log ("敵ポップ処理待ち");
		while (true) {
			if (this._popEnemyCoroutine == null) {
				break;
			}
			yield return null;
		}
		// This restart passes no mileage, so the default of 0 applies.
		this._popEnemyCoroutine = base.StartCoroutine (popEnemyReturnCor ());
	}

	//-------------------------------------------------
	/// <summary>
	/// 敵ポップ
	/// </summary>
	//-------------------------------------------------
	private IEnumerator popEnemyGoCor() {
		DebugLogger.Log ("敵ポップ処理[popEnemyGo]　開始");

		List<BattleData.WaveLvEnemyInfo> info_list = Singleton<WaveData> .GetInstance().getPopEnemyInfo();
		int len = info_list.Count;
		int total_pop_num = 0;
		int one_pop_num = 0;
		int pop_cnt = 0;
		int search_index = 0;
		for (int index = 0; index < len; index++) {
			// Range with int bounds excludes the upper bound, so par falls in 0 to 9999. A popRate
			// of 2500 gives a 25 percent chance.
			int par = UnityEngine.Random.Range(0, 10000);
			if (par < info_list [index].popRate) {
				one_pop_num = 0;
				// Slots are searched from search_index, which moves past the last slot used, so
				// later entries never rescan earlier slots in this pass. A slot is used only if it
				// is inactive, not reserved, and setupReserve succeeds.
				for (int e_index = search_index; e_index < 200; e_index++) {
					if (!this._enemyObj [e_index].gameObject.activeSelf && !this._enemyObj [e_index].isReserve ()) {
						if (this._enemyObj [e_index].setupReserve ()) {

							// Each enemy gets its position in its entry, 0, 1, 2 and so on, so
							// setEnemyCor can stagger its appearance.
							base.StartCoroutine (setEnemyCor (info_list [index], this._enemyObj [e_index], one_pop_num));
							search_index = (e_index + 1);

							total_pop_num++;
							pop_cnt++;
							one_pop_num++;
							if (one_pop_num >= info_list [index].popNum) {
								break;
							}
							if (total_pop_num >= 200) {
								break;
							}
						} else {
							DebugLogger.Log ("予約不可能[i=" + index + "]");
						}
					} else {
						if (this._enemyObj [e_index].gameObject.activeSelf) {
							DebugLogger.Log ("オブジェクトがアクティブ[i=" + index + "]");
						}
						if (this._enemyObj [e_index].isReserve ()) {
							DebugLogger.Log ("予約済み[i=" + index + "]");
						}
					}
				}
				if (total_pop_num >= 200) {
					break;
				}
				// Example: entries with popNum 8 make pop_cnt 8, 16 and then 24. 24 is more than
				// 20, so the coroutine logs, resets the count and waits one frame.
				if (pop_cnt > POP_MAX_NUM) {
					DebugLogger.Log ("敵ポップ処理 " + pop_cnt + "体");
					pop_cnt = 0;
					yield return null;
				}
			}
		}

		this._popEnemyCoroutine = null;

		DebugLogger.Log ("敵ポップ処理 " + pop_cnt + "体");
		DebugLogger.Log ("敵ポップ合計数 " + total_pop_num + "体");
	}

	/// <summary>
	/// Pops the enemy return cor.
	/// </summary>
	/// <returns>The enemy return cor.</returns>
	/// <param name="mileage">Mileage.</param>
	private IEnumerator popEnemyReturnCor(float mileage = 0) {
		DebugLogger.Log ("敵ポップ処理[popEnemyReturn(mileage=" + mileage + ")]　開始");

		List<BattleData.WaveLvEnemyInfo> info_list = Singleton<WaveData> .GetInstance().getPopEnemyInfo();
		int len = info_list.Count;
		int total_pop_num = 0;
		int one_pop_num = 0;
		int pop_cnt = 0;
		int search_index = 0;
		// The scan resumes at _enemyPopIndex and stops at the first entry whose mileage is beyond
		// the current one. That entry and the ones after it stay for a later call.
		for (int index = this._enemyPopIndex; index < len; index++) {
			if (info_list [index].mileage > mileage) {
				// 出現距離前なら抜ける
				break;
			}

			// このポップ処理は通ったため次は続きから
			this._enemyPopIndex = index + 1;

			// The bounds here give 0 to 10000, and the test is inclusive. A popRate of 10000
			// therefore always passes.
			int par = UnityEngine.Random.Range(0, 10001);
			if (par <= info_list [index].popRate) {
				one_pop_num = 0;
				for (int e_index = search_index; e_index < 200; e_index++) {
					if (!this._enemyObj [e_index].gameObject.activeSelf) {
						if (!this._enemyObj [e_index].isReserve ()) {
							if (this._enemyObj [e_index].setupReserve ()) {
								
								base.StartCoroutine (setEnemyCor (info_list [index], this._enemyObj [e_index], one_pop_num));

								// Unlike go mode, the next search starts again from slot 0.
								search_index = 0;

								total_pop_num++;
								pop_cnt++;
								one_pop_num++;
								if (one_pop_num >= info_list [index].popNum) {
									break;
								}
								if (total_pop_num >= 200) {
									break;
								}
							}
						}
					}
				}
				if (total_pop_num >= 200) {
					break;
				}
				if (pop_cnt > POP_MAX_NUM) {
					DebugLogger.Log ("敵ポップ処理 " + pop_cnt + "体");
					pop_cnt = 0;
					yield return null;
				}
			}
		}

		this._popEnemyCoroutine = null;

		DebugLogger.Log ("敵ポップ処理 " + pop_cnt + "体");
		DebugLogger.Log ("敵ポップ合計数 " + total_pop_num + "体");
	}

	/// <summary>
	/// Sets the enemy cor.
	/// </summary>
	/// <returns>The enemy cor.</returns>
	/// <param name="info">Info.</param>
	/// <param name="enemy">Enemy.</param>
	/// <param name="cnt">Cnt.</param>
	private IEnumerator setEnemyCor(BattleData.WaveLvEnemyInfo info, EnemyMove enemy, int cnt) {
		// The enemy is configured right away but activated only after one frame plus wait frames.
		// Example: popWait 30, popDelay 10 and cnt 2 give 50 frames.
		enemy.setup (info.objectId, info.ai, info.popX, info.popY, info.popRange, info.needKill, info.dropId);
		yield return null;
		int wait = info.popWait + (info.popDelay * cnt);
		while (wait > 0) {
			// ポップまでの時間を減らす
			wait--;
			yield return null;
		}
		enemy.pop ();
	}

	/// <summary>
	/// Stops every enemy first, then the player's bomb call and the result screen's player-death
	/// handling run.
	/// </summary>
	internal void resultEnemyWin() {
		this.brakeStopAll ();
		this._playerMove.bomb ();
		this._resultManage.playerDead ();
	}

	//-------------------------------------------------
	/// <summary>
	/// 敵全部を非表示
	/// </summary>
	//-------------------------------------------------
	public void hideAll() {
		// Stopping all coroutines cancels the pop loop and every pending setEnemyCor. Clearing the
		// field lets the next popEnemy start a pop directly instead of a waiter.
		base.StopAllCoroutines ();
		this._popEnemyCoroutine = null;
		for (int index = 0; index < 200; index++) {
			this._enemyObj [index].hideDead ();
		}
	}

	//-------------------------------------------------
	/// <summary>
	/// 敵を死亡させるタイマーを開始させる
	/// </summary>
	//-------------------------------------------------
	public void deadTimerAll() {
		// Only active enemies start a death timer, and reserved enemies whose pop coroutine was
		// just stopped are left as they are.
		base.StopAllCoroutines ();
		for (int index = 0; index < 200; index++) {
			if (this._enemyObj [index].gameObject.activeSelf) {
				this._enemyObj [index].deadTimer ();
			}
		}
	}

	//-------------------------------------------------
	/// <summary>
	/// 急停止
	/// </summary>
	//-------------------------------------------------
	public void brakeStopAll() {
		// Only active enemies get brakeStop, and any pending pops are cancelled.
		base.StopAllCoroutines ();
		for (int index = 0; index < 200; index++) {
			if (this._enemyObj [index].gameObject.activeSelf) {
				this._enemyObj [index].brakeStop ();
			}
		}
	}
}
