/*
 * Keeps a fixed pool of bullet objects for one weapon and fires them either toward a point or at
 * locked-on enemies. setup builds the pool once, with every bullet inactive, and an inactive
 * bullet counts as free for the next shot. Update does nothing until setup has run. After that it
 * advances active bullets and counts the attack and reload timers down once per frame. Lock-on
 * firing runs in two steps: addLockOn fills the target list, then startLockOnShot spends bullets
 * on those targets and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;

/*
申し訳ないが、コーディング規則を守りません。
private時または呼び出しテスト用のpublic以外はアンダーバーを付けます
例）_setupFlg
*/

// ***--- Weapon（仮想武器）クラス ---***
public class Weapon : MonoBehaviourCustom
{
	// --- スタティック以外メンバ変数 ---
		// インスペクタで設定
		[SerializeField]
		private WeaponParam	_weaponParam;							// ゲーム開始時の設定

		// プライベート
		private List<Bullet> _bulletList;							// 弾リスト
		/// <summary>
		/// Frame count set to attack_interval after startShot fires at least one bullet; startShot
		/// refuses to fire until Update has counted it back to zero.
		/// </summary>
		private int			_attackInterval;						// 攻撃間隔
        /// <summary>
        /// Frame count set to reload by each lock-on bullet; startShot also waits for this to reach
        /// zero, so lock-on firing delays direct shots.
        /// </summary>
        private int         _reloadWait;							// リロード待ち
		private int			_totalShotNum;							// 総発射カウント
		private	bool		_setupFlg;								// セットアップフラグ
		private bool		_lostBulletFlg;
		/// <summary>
		/// Copied from the parameters in setup and equal to the pool size, so Update can use it as
		/// the loop bound over _bulletList.
		/// </summary>
		private	ushort		_bulletMaxNum;							// 弾の総数
		/// <summary>
		/// Created in setup, filled by addLockOn, and emptied by startLockOnShot or clearLockOn.
		/// </summary>
		private List<GameObject> _lockOnTarget;						// ロックオンした敵リスト
		/// <summary>
		/// Mask with only the Enemy layer's bit set; for example, if Enemy were layer 9 the mask
		/// would be 1 &lt;&lt; 9 = 512.
		/// </summary>
		private int LAYER_MASK_ENEMY;





	// --- デストラクタ ---
	private void OnDestroy()
    {
		// _bulletList exists from Awake, but _lockOnTarget is only created by setup, so only the
		// lock-on list needs the null check.
		_bulletList.Clear();
		_bulletList	= null;
		if	( _lockOnTarget != null )
		{
			_lockOnTarget.Clear();
			_lockOnTarget	= null;
		}
	}
    // --- Awake関数 ---
    void Awake()
    {
		_bulletList	= new List<Bullet>();							// 弾リスト生成
														// セットアップフラグ
		_setupFlg	= false;
    }
    // --- Update関数 ---
    void Update()
    {
        if	( _setupFlg )												// セットアップ済みなら
        {
			// Only bullets for which isShort returns true are updated here; the others are left
			// alone.
			for	( int i = 0; i < _bulletMaxNum; i ++ )					// 弾リストの数だけループ
			{
				if	( _bulletList[i].isShort() )						// アクティブなら
	            {
					_bulletList[i].manageUpdate();						// 弾の管理更新
				}
			}
			// Both timers drop by one per frame and stop at zero, so their parameter values are
			// frame counts.
			if	( _attackInterval > 0 )									// 攻撃待ち中なら
			{
				_attackInterval	--;										// 攻撃待ち減らし
			}
			if	( _reloadWait > 0 )										// リロード待ち中なら
			{
				_reloadWait	--;											// リロード待ち減らし
			}
        }
    }

	// 武器　のタイプ取得
	public byte getWeaponType()
	{
		return	_weaponParam.type;
	}
	public byte getWeaponLockOnType()
	{
		return	_weaponParam.lock_on_type;
	}

	// 武器のセットアップ
	public void setup( int no, WeaponParam param, object image, GameObject prefab, string class_name )
	{
		// One hit particle is loaded, chosen by the weapon's attribute, and each bullet below gets
		// its own clone of it.
		GameObject	prefab_hit	= PjCommon.loadParticle( "hit" + Common.fillZero( param.attribute, 3 ), "Weapon", "Enemy", 0 );

		_weaponParam	= param;
		_bulletMaxNum	= _weaponParam.bulletMaxNum;

		for	( int i = 0; i < _bulletMaxNum; i ++ )	// 弾の総数分生成
		{
			// Each pooled bullet becomes a child of this weapon, scaled uniformly by the parameter
			// size.
			GameObject	gmobj	= (GameObject)Object.Instantiate( prefab, Vector3.zero, Quaternion.identity );
			gmobj.name	= "Bullet" + Common.fillZero( i, 3 );
			gmobj.transform.parent		= this.transform;
			gmobj.transform.localScale	= Vector3.one * _weaponParam.size;
            // スプライトレンダラを増設
            SpriteRenderer sr = gmobj.AddComponent<SpriteRenderer>();
            sr.sortingLayerName = "Enemy";
            sr.sortingOrder     = 0;
            // ヒット時エフェクト
            GameObject	hit_fx	= (GameObject)GameObject.Instantiate( prefab_hit );
			hit_fx.transform.parent	= gmobj.transform;
			hit_fx.name				= "ParticleHit";
			// The component is looked up by the class_name string, so the prefab must carry a
			// component of that name that derives from Bullet; a missing or different component
			// makes this line or the next throw.
			Component	c		= gmobj.GetComponent( class_name );
			Bullet		bullet	= ((Bullet)c).getBase();
			bullet.setup( i, _weaponParam, image, hit_fx );	// 弾のクラスgetBase
			// Deactivating the bullet marks it as free, because both firing methods pick only
			// inactive bullets.
			gmobj.SetActive( false );								// 非アクティブモードで保存
			_bulletList.Add( bullet );
		}
		_lockOnTarget	= new List<GameObject>();
		LAYER_MASK_ENEMY	= ( 1 << LayerMask.NameToLayer( "Enemy" ) );
		// Set last, so Update ignores the pool until every bullet exists.
		_setupFlg	= true;											// セットアップフラグON
	}
    // *** 攻撃開始
    public bool startShot( Vector2 base_pos, Vector2 target )
    {
		if	( _lostBulletFlg )											// 発射していない弾があるなら発射不可
		{
			return	false;
		}
		// Both the attack timer and the lock-on reload timer must have run out.
		if  ( _attackInterval <= 0 && _reloadWait <= 0 )                // 攻撃待ち中でないならば
		{
            // Counts down as bullets launch, and each bullet receives the count left; with
            // once_attack_num 3 and bullets 0 and 2 busy, bullet 1 gets 3, bullet 3 gets 2, bullet
            // 4 gets 1.
            int _shot_num = _weaponParam.once_attack_num;
																	// 一発で発射する数分ループ
            for	( int idx = 0; idx < _weaponParam.bulletMaxNum; idx ++ )
			{
				Bullet	bullet	= _bulletList[idx];							// 弾のクラス取得
																				// 非アクティブの弾があるなら発射
				if	( !bullet.gameObject.activeSelf )
				{
					bullet.startShot( _shot_num, base_pos, target );
					_totalShotNum	++;										// 総発射カウント増やし
					_shot_num		--;										// 発射数減らし
																			// 一発での発射数を超えたらループを抜ける
					if	( _shot_num	<= 0 )
					{
						break;
					}
				}
			}
            // If no free bullet was found the count is unchanged, so the timer is not restarted,
            // no sound plays and false is returned.
            if	( _shot_num	< _weaponParam.once_attack_num )				// 一発でも発射したら
            {
				_attackInterval	= _weaponParam.attack_interval;					// 再攻撃可能の時間をセット
                // SE登録
                AudioManage am = SingletonMonoBehaviour<AudioManage>.GetInstance();
                am.playSe(AudioSeType.WEAPON_SHOT, _weaponParam.type);
                return	true;
            }
        }
        return	false;
	}
	// ロックオン攻撃開始
	public bool startLockOnShot( Vector2 base_pos )
	{
		if	( _lostBulletFlg )											// 発射していない弾があるなら発射不可
		{
			return	false;
		}
		// idx is not reset per target, so each target's scan resumes where the previous one
		// stopped; with 2 shots each and a free pool, target A takes bullets 0 and 1 and target B
		// takes 2 and 3.
		int		idx	= 0;
        int		_shot_num;

		foreach	( GameObject target in _lockOnTarget )					// ロックオンしてる敵ループ
		{
			_shot_num			= _weaponParam.once_attack_num;				// 一発で発射する数分ループ
			int		count	= _bulletList.Count;
			while	( idx < count )
			{
				Bullet	bullet	= _bulletList[idx];							// 弾のクラス取得
                // 非アクティブの弾があるなら発射
                if	( !bullet.gameObject.activeSelf )
				{
					bullet.startLockOnShot( _shot_num, base_pos, target );
                    _reloadWait     = _weaponParam.reload;                  // リロード待ち開始
					_totalShotNum	++;										// 総発射カウント増やし
					_shot_num		--;										// 発射数減らし
				}
				idx	++;
				// Once idx reaches the pool size, later targets get no bullets.
				if	( _shot_num	<= 0 )										// 一発での発射数を超えたらループを抜ける
				{
					break;
				}
			}
		}
		// Targets are forgotten after firing, and the sound and true are returned even when no
		// target was listed.
		_lockOnTarget.Clear();
        // SE登録
        AudioManage am = SingletonMonoBehaviour<AudioManage>.GetInstance();
        am.playSe(AudioSeType.WEAPON_SHOT, _weaponParam.type);
        return	true;
	}

	// ロックオン登録
	public void addLockOn( Vector2 pos, int lock_on_type, UnityEngine.Events.UnityAction<GameObject> action )
	{
		// Only enemies overlapping this fixed world rectangle, from (-2.5,-4.5) to (3,5), are
		// candidates.
		Collider2D[]	coll_list	= Physics2D.OverlapAreaAll( new Vector2( -2.5f, -4.5f ), new Vector2( 3f, 5f ), LAYER_MASK_ENEMY );
		List<Collider2D>	list	= new List<Collider2D>(coll_list);
		if	( lock_on_type == 1 )
		{
			// Nearest first: with distances 1.2 and 0.5 the comparator gives (1.2-0.5)*10000 =
			// 7000 > 0, so the 0.5 enemy sorts first; differences under 0.0001 compare equal. Any
			// type other than 1 or 2 keeps the physics order.
			list.Sort( ( Collider2D coll1, Collider2D coll2 ) =>
			           ( int )( MathUtil.getDistance2D( pos, coll1.transform.localPosition ) * 10000 - MathUtil.getDistance2D( pos, coll2.transform.localPosition ) * 10000 ) );
		}
		else if	( lock_on_type == 2 )
		{
			list.Sort( ( Collider2D coll1, Collider2D coll2 ) =>
			           ( int )( MathUtil.getDistance2D( pos, coll2.transform.localPosition ) * 10000 - MathUtil.getDistance2D( pos, coll1.transform.localPosition ) * 10000 ) );
		}
		// The cap is checked after adding, and it counts targets already in the list, so the
		// callback runs once per enemy actually added.
		foreach	( Collider2D coll in list )
		{
			_lockOnTarget.Add( coll.gameObject );
			action(coll.gameObject);
			if	( _lockOnTarget.Count >= _weaponParam.lock_on_num )
			{
				break;
			}
		}
	}
	// ロックオン解除
	public void clearLockOn()
	{
		foreach	( GameObject target in _lockOnTarget )
		{
			// Only active targets are messaged, but inactive ones are still removed from the list
			// below.
			if	( target.activeSelf )
			{
				target.SendMessage("offLockOn");
			}
		}
		_lockOnTarget.Clear();
	}

	// アクティブな弾があったら
	public bool isShotActive()
	{	
		// Stops at the first active bullet; an empty pool gives false.
		bool isShotActive	= false;
		foreach	( Bullet bullet in _bulletList )
		{
			isShotActive	= bullet.gameObject.activeSelf;
			if	( isShotActive )
			{
				break;	
			}
		}
		return	isShotActive;
	}

	// アクティブな弾を消す
	public void hideBuletAll()
	{
		foreach	( Bullet bullet in _bulletList )
		{
			if	( bullet.gameObject.activeSelf )
			{	// アクティブなら
				bullet.hide();
			}
		}
	}
}
