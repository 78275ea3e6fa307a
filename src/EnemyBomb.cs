/*
 * Runs an enemy's bomb explosion without being a MonoBehaviour. The owner calls setup once with
 * the particle system, deadBomb to start the explosion, and bombUpdate every frame. bombUpdate
 * compares the particle's playback time with three thresholds: in turn they deal area damage, hide
 * the enemy and mark the bomb as exploded. Once the particle stops, bombUpdate calls endBomb,
 * which hides the object and rearms the events for reuse.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBomb {

    private GameObject _gameObject;

    private int _bombPower;
    private float _bombSize;
    private bool _bombFlg;
    private bool _bombDeadFlg;
    private bool _bombDamageFlg;

    private EnemyMove _enemy;

    private ParticleSystem _bombParticle;
    
    private int _particleEventNum;
    private List<ParticleEvent> _particleEventList;
    private EventCall _particleEndEvent;

    /// <summary>
    /// Bit mask for the Enemy layer; it limits the overlap query to that layer.
    /// </summary>
    protected int LAYER_MASK_ENEMY;

    private class ParticleEvent {
        public bool flg;
        public float time;
        public EventCall call;

        public ParticleEvent( float t, EventCall e ) {
            flg = false;
            time = t;
            call = e;
        }
    }

    private delegate void EventCall();

    public EnemyBomb( GameObject go, EnemyMove enemy ) {
        _gameObject = go;
        _enemy = enemy;

        LAYER_MASK_ENEMY = 1 << LayerMask.NameToLayer("Enemy");
    }

    /// <summary>
    /// アップデート
    /// </summary>
    public void bombUpdate() {
        if ( _bombFlg ) {
            // 爆発
            if ( _bombParticle.isPlaying ) {
                // パーティクルイベント
                float time = _bombParticle.time;
                // Fires at most one event per call: the first one whose time has passed and that
                // has not fired yet. If a slow frame passes two thresholds at once, they fire on
                // consecutive calls.
                for ( int i = 0; i < _particleEventNum; ++ i ) {
                    if ( time >= _particleEventList[i].time ) {
                        if ( !_particleEventList[i].flg ) {
                            _particleEventList[i].flg = true;
                            _particleEventList[i].call();
                            break;
                        }
                    }
                }
            } else {
                // 爆発が終わったら
                _particleEndEvent();
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void setup( ParticleSystem bomb ) {
        // Only the first call registers the particle and the events; later calls keep the original
        // particle.
        if ( _bombParticle == null ) {
            _bombParticle = bomb;

            _particleEventList = new List<ParticleEvent>();
            _particleEventList.Add(new ParticleEvent( 0.13f, attackBomb ) );
            _particleEventList.Add(new ParticleEvent( 0.20f, hideEnemy ) );
            _particleEventList.Add(new ParticleEvent( 0.70f, bombDead ) );
            _particleEventNum = _particleEventList.Count;

            _particleEndEvent = endBomb;
        }
    }

    /// <summary>
    /// 爆弾攻撃
    /// </summary>
    public void attackBomb() {
        // With the damage flag off, the explosion still plays but hurts nothing.
        if ( !_bombDamageFlg ) {
            return;
        }
        
        Vector2 pos = _enemy.transform.localPosition;
        Collider2D[] cols = Physics2D.OverlapCircleAll( pos, _bombSize, LAYER_MASK_ENEMY );
            
        for ( int i = 0, count = cols.Length; i < count; ++ i ) {
            Collider2D col = cols[i];
            if ( col.CompareTag("Enemy") && col.gameObject.activeSelf == true ) {
                // 距離に応じてダメージのレートが変わる。
                float rate = 1.0f; // 攻撃レート
                float baseRate = 1.4f; // 判定範囲を少し広めにするためのレート
                float distance = MathUtil.getDistance2D( col.transform.localPosition, pos );
                // Damage falls off with distance, and anything within 0.4 of the radius takes full
                // damage. With size 2 and distance 1 the rate is 0.9, so power 100 becomes 90. At
                // distance 2.8 or more the rate is 0 or below, and nothing is sent.
                rate = baseRate - distance / _bombSize;
                if ( rate > 1.0f ) {
                    rate = 1.0f;
                }
                                
                // 爆弾ダメージ
                int damagePower = (int)( _bombPower * rate );
                if ( damagePower > 0 ) {
                    // SendMessage calls a damageBomb method on the hit object's components,
                    // passing the scaled power.
                    col.gameObject.SendMessage( "damageBomb", damagePower );
                }
            }
        }
    }

    /// <summary>
    /// 爆弾魚を消す
    /// </summary>
    public void hideEnemy() {
        _enemy.hide();
    }

    /// <summary>
    /// 爆弾死んだよ
    /// </summary>
    public void bombDead() {
        _bombDeadFlg = true;
    }

    /// <summary>
    /// 爆発終了
    /// </summary>
    public void endBomb() {
        _bombFlg = false;
        _gameObject.SetActive( false );
        // Clearing the flags lets the same event list fire again on the next explosion.
        for ( int i = 0; i < _particleEventNum; ++ i ) {
            _particleEventList[i].flg = false;
        }
    }

    /// <summary>
    /// 爆弾死亡
    /// </summary>
    public void deadBomb(int power, float bomb_image_rate, float bomb_size, bool bomb_damage_flg) {
        // A bomb that is already exploding ignores further triggers until endBomb clears the flag.
        if ( _bombFlg ) {
            return;
        }
        // 爆弾画像拡大率
        _gameObject.transform.localScale = ( Vector3.one * bomb_image_rate );
        _bombPower = power;
        _bombSize = bomb_size;
        _bombDamageFlg = bomb_damage_flg;
        _bombFlg = true;
        _bombDeadFlg = false;
        _gameObject.SetActive( true );
        _bombParticle.Play();
    }

    /// <summary>
    /// 爆弾魚の挙動中かどうか
    /// </summary>
    public bool isBomb() {
        return _bombFlg;
    }

    /// <summary>
    /// 爆弾が爆発したかどうか
    /// </summary>
    public bool isBombDead() {
        return _bombDeadFlg;
    }
}
