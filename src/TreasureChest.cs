/*
 * Represents one dropped reward spawned through a shared TokenMgr pool. Add places it, sets its
 * sprite and data, and gives high drop ids a heavier fall. Once ClearBonusManage has created the
 * chests and enabled vanishing, each chest's Update keeps it on screen and checks whether a touch
 * hits its own collider. ActionVanish runs either directly or after a frame delay. It plays the
 * coin particle assigned to the chest's Id and plays sounds. It then lowers the manager's chest
 * count, adds the chest's gold and removes the token.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 宝箱クラス
/// </summary>
public class TreasureChest : Token
{
	/// <summary>
	/// Shared pool for all chests; it must be assigned before Add is called.
	/// </summary>
	public static TokenMgr<TreasureChest> _parent = null;
	private int _id = -1;
    private int _dropId;
    private int _gold;
    private short _weight;
    public ClearBonusManage clearBonusMgr;

    /// <summary>
    /// Id also indexes clearBonusMgr.CoinPrefabList in ActionVanish, so it must be a valid index
    /// there, and unique among live chests for a touch to vanish the right one.
    /// </summary>
    public int Id { get { return _id; } set { _id = value; } }
    public int DropId { get { return _dropId; } set { _dropId = value; } }
    public int Gold { get { return _gold; } set { _gold = value; } }
    public short Weight { get { return _weight; } set { _weight = value; } }

    // id : トークンID
    // speed : 生成時、w軸から離れる際の最小速度[m/s]
    // weight : (等確率乱数の上限)重み。(最大10000)
    // direction : 生成時に、地表と成す角度[deg]
    // x, y : 生成座標[m]
    public static TreasureChest Add( Sprite image, int id, int dropId, int gold, short weight, float x, float y, float direction, float speed )
	{
		TreasureChest t = _parent.Add(x, y, direction, speed);

		SpriteRendererFactory.setImageSpriteRenderer(t.gameObject, image);

		t.Id = id;
        t.DropId = dropId;
        t.Gold = gold;
        t.Weight = weight;

        // 地面に落ちた際の回転乱数
        t.Angle = Random.Range(0f, 360f);

        // コインはサイコロや宝箱より重くする
        if(dropId >= 200)
        {
            // Drop ids of 200 and above get three times the gravity and a larger collider: dropId
            // 200 gives gravity 9 and radius 0.65, while dropId 150 gives gravity 3 and radius
            // 0.2.
            t.GravityScale = 9f;
            t.gameObject.GetComponent<CircleCollider2D>().radius = 0.65f;
        }
        else
        {
            t.GravityScale = 3f;
            t.gameObject.GetComponent<CircleCollider2D>().radius = 0.2f;
        }

        DebugLogger.Log("TreasureChest _id = " + t._id);

		return t;
	}

    /// <summary>
    /// 宝箱をタッチして消去
    /// </summary>
    public void ActionVanish(){
        DebugLogger.Log("touchTreasureChest Id = " + this.Id);

        //コインパーティクルを表示
        Vector3 pos = new Vector3(
            this.gameObject.transform.position.x,
            this.gameObject.transform.position.y,
            -70f
        ); 
        // The coin particle is moved to the chest's x and y, with z set to -70.
        clearBonusMgr.CoinPrefabList[Id].transform.localPosition = pos;

        Transform[] trans = clearBonusMgr.CoinPrefabList[Id].transform.GetComponentsInChildren<Transform>();

        foreach (Transform t in trans)
        {
            // GetComponentsInChildren includes the root, so the whole particle hierarchy moves
            // onto the UI layer.
            t.gameObject.layer = LayerMask.NameToLayer("UI");
        }

        //名前を変更する（削除する時の判定用）
        //ParticleSystemの設定で「ParticleSystem.MainModule.stopAction」が
        //設定されており、停止時に自動的にオブジェクトを削除するため、
        //名前を変更しておく
        clearBonusMgr.CoinPrefabList[Id].name = "ParticleCoin";

        //コインが落ちるパーティクルを再生開始
        ParticleSystem particleSystem = clearBonusMgr.CoinPrefabList[Id].GetComponent<ParticleSystem>();
        particleSystem.Play();

        //コイン獲得時の効果音再生
        SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
            AudioSeType.UI,
            AudioSeType.TREASURE_NO);

        //コイン獲得時の効果音再生
        clearBonusMgr.StartCoroutine(this.seCoin());
        

        //残り宝箱出現数を減らす
        clearBonusMgr.NowTreasureChestNum--;

        //宝箱から取得したゴールドを加算
        clearBonusMgr.addTreasureChestGoldEnd(Gold);

        // The token is vanished last, after the manager's count and gold total have been updated.
        Vanish(false);
    }

    /// <summary>
    /// 遅延指定して宝箱をタッチした処理
    /// </summary>
    public void ActionVanishDelay(int delay){
        // This coroutine runs on the chest itself, unlike seCoin, which runs on the manager.
        StartCoroutine(delayVanish(delay));
    }

    // Update is called once per frame
    public void Update ()
    {
        // Nothing is clamped or checked for touches while an alert is shown, before chests are
        // created, or before vanishing is enabled.
        if (Singleton<SceneAlertManager>.GetInstance().isShow)
        {
            return;
        }

        // 宝箱出現フラグが失敗していたら何もしない
        if (!clearBonusMgr.CreatedTreasureChestFlg)
        {
            return;
        }

        // 宝箱消去処理開始フラグがfalseだったら何もしない
        if (!clearBonusMgr.startVanishTreasureChestFlg)
        {
            return;
        }

        if ( IsOutside() ){
            ClampScreen();
        }

		int touchCount = Input.touchCount;
		if( touchCount > 0 ){
			// Only while at least one touch is active, Input.mousePosition is converted to world
			// space and the one collider at that point is tested. Every chest runs this check, and
			// only the chest whose Id matches the hit collider vanishes.
			Vector3 wp = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			Collider2D c = Physics2D.OverlapPoint( wp );
			if( c ){
				TreasureChest t = c.gameObject.GetComponent<TreasureChest>();
				if( t != null && t.Id == this.Id ){
                    ActionVanish();
				}
			}
		}
	}

    private IEnumerator delayVanish(int delay){
        
        // Counts frames, not seconds: delay 3 yields three times and calls ActionVanish on the
        // third frame after the start, while zero or less calls it at once.
        while (delay > 0)
        {
            --delay;
            yield return null;
        }

        ActionVanish();
    }

    /// <summary>
    /// コインの効果音を鳴らす
    /// </summary>
    /// <returns>The coin.</returns>
    private IEnumerator seCoin()
    {
        //再生開始から1秒遅らせる
        yield return new WaitForSeconds(1f);

        //鳴らす回数
        byte coin_se_times = 4;

        // The coroutine is started on the manager, so it doesn't depend on this chest staying
        // active. After the one-second wait it plays four sounds with 10 to 19 frames between
        // them.
        for (int e = 0; e < coin_se_times; ++e)
        {
            //SE番号を取得(0～2)
            int se_no = Random.Range(0, 3);
            //コイン獲得時の効果音再生
            SingletonMonoBehaviour<AudioManage>.GetInstance().playSe(
                AudioSeType.EFFECT,
                se_no);

            //再生されるまで待つ
            int wait_frame = Random.Range(10,20);
            for (int w = 0; w < wait_frame; ++w)
            {
                yield return null;
            }
        }
    }
}
