/*
 * Computes per-frame knockback offsets for an enemy without being a MonoBehaviour. knockBack
 * starts a push away from a target position that lasts a number of frames. knockBackUpdate decays
 * the push, adds an optional sideways shake and ends the knockback when time runs out.
 * getKnocBackSpeedRate slows movement while it runs, and clashKnockBack separately returns a push
 * vector from two positions and speeds.
 */
using UnityEngine;

public class EnemyKnocBack {

    // ノックバック。。
    // 逆方向に進むのではなくてゆっくりと後ろから線路に戻る感じにしたい
    private const float KNOCK_BACK_TAIME_BASE = 8.0f;
    private GameObject _gameObject;
    private Transform _transform;

    private bool _knockBackFlg;
    private int _knockBackTime;
    private float _knockBackTimeEnd;
    public Vector2 knockBackVec;

    // ノックバック時の振動描写
    // 一定時間ごとにX軸をゆする風にします。
    private bool _knockBackShackeFlg;
    private float _knockBackShackeRate;
    private int _knockBackShackeTime;

    public EnemyKnocBack( GameObject go ) {
        _gameObject = go;
        _transform = go.transform;
    }

    /// <summary>
    /// アップデート
    /// </summary>
    public void knockBackUpdate() {
        if ( _knockBackFlg ) {
            Vector2 shake = Vector2.zero;
            if ( _knockBackShackeFlg ) {
                if ( _knockBackTime == 0 ) {
                    // The shake starts at amplitude end/8 times 0.01 and alternates sign each
                    // frame at double amplitude. It ends with a single step at the shake time, so
                    // the added x offsets sum to zero, e.g. r, -2r, 2r, -2r, r.
                    _knockBackShackeRate = ( _knockBackTimeEnd - _knockBackTime )/ KNOCK_BACK_TAIME_BASE;
                    shake.x = _knockBackShackeRate * 0.01f;
                } else if ( _knockBackTime == _knockBackShackeTime ) {
                    shake.x = _knockBackShackeRate * 0.01f;
                    _knockBackShackeFlg = false;
                } else {
                    shake.x= _knockBackShackeRate * 0.01f * 2;
                }
                _knockBackShackeRate *= -1.0f;
            }
            
            // 振幅で左右にゆらしてあげる。

            knockBackVec *= 0.43f;
            // The push has already shrunk to 43 percent this frame before the shake is added.
            knockBackVec += shake;
            _knockBackTime ++;
            if ( _knockBackTime > _knockBackTimeEnd ) {
                reset();
            }
        } else {
            // While idle, an end time left over from a knockBack that returned false shrinks by
            // 0.08 per call. The halving in knockBack therefore applies only within that window.
            if ( _knockBackTimeEnd > 0.0f ) {
                _knockBackTimeEnd -= 0.08f;
                if ( _knockBackTimeEnd < 0.0f ) {
                   _knockBackTimeEnd = 0.0f;
                }
            }
        }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void reset() {
        _knockBackFlg = false;
        _knockBackShackeFlg = false;
        _knockBackTime = 0;
        _knockBackTimeEnd = 0;
        knockBackVec = Vector2.zero;
        _knockBackShackeRate = 0;
        _knockBackShackeTime = 0;
    }

    /// <summary>
    /// ノックバックセット
    /// </summary>
    /// <param name="knock_back">ノックバックの強さ</param>
    /// <returns>ノックバックできたかどうか</returns>
    public bool knockBack( float knock_back, Vector3 target_pos, bool shake_flg = false ) {

        // reset() zeroes _knockBackTimeEnd, so the leftover is kept across it for the rate check
        // below, which halves the new knockback.
        float left_time_end = _knockBackTimeEnd;
        reset();
        _knockBackTimeEnd = left_time_end;

        if ( !_gameObject.activeSelf ) {
            return false;
        }
        
        // 1で1秒くらい。。
        // ノックバックフレーム数
        float rate = 1.0f;
        // Any leftover halves the new push. With knock_back 1, starting from zero gives 8 frames,
        // but with 3 left over it gives 3 + 4 = 7. The total is capped at 16.
        if ( _knockBackTimeEnd > 0.0f ) {
            rate = 0.5f;
        }
        _knockBackTimeEnd += (KNOCK_BACK_TAIME_BASE * knock_back * rate);
        Common.Clamp( ref _knockBackTimeEnd, 0.0f, ( KNOCK_BACK_TAIME_BASE * 2 ) );
        // Very small pushes are rejected, such as 0.1, whose 0.8 frames round down to 0.
        if ( Mathf.FloorToInt( _knockBackTimeEnd ) <= 0 ) {
            return false;
        }
        _knockBackFlg = true;
        _knockBackTime = 0;
 
        // Takes one step of knock_back times 0.01 toward the target, then negates it to point
        // away. It then scales the result by 7.2 times knock_back times 0.01.
        Vector2 pos = Vector2.MoveTowards( _transform.localPosition, target_pos, ( knock_back * 0.01f ) );
        knockBackVec = pos - (Vector2)_transform.localPosition;
        knockBackVec *= -1.0f;
        knockBackVec *= KNOCK_BACK_TAIME_BASE*0.9f*( knock_back * 0.01f );
        
        _knockBackShackeFlg = shake_flg;
        // The shake lasts 40 percent of the frames, rounded up, so 8 frames give 4.
        _knockBackShackeTime = Mathf.CeilToInt( _knockBackTimeEnd * 0.4f );
        return true;
    }

    /// <summary>
    /// ノックバック用の加減算
    /// </summary>
    public Vector3 clashKnockBack( Vector3 pos, Vector3 hit_pos, float speed, float speed_base, float rate ) {

        // スピードの違いで反動の軸を変える。
        // speed / speed_base
        float speed_rate = speed / speed_base;

        // 反射側の強さを調整
        // 0.5をかける。
        // speed * rate * 0.5f
        float push_back = speed * speed_rate * (rate*0.5f);

        // 角度を求める
        float angle = MathUtil.getFromToAngle( hit_pos, pos ) + 90.0f;
        // The 90-degree offset is added before converting to radians. push_back is speed times
        // speed/speed_base times half of rate: speed 0.06 over base 0.05 with rate 1 gives 0.036.
        angle *= Mathf.Deg2Rad;
        Vector2 push_vec = new Vector2( Mathf.Cos( angle ), Mathf.Sin( angle ) );
        
        Vector3 ret_pos = push_vec * push_back;
        
        // z copies y, and x is scaled by rate a second time.
        ret_pos.z = ret_pos.y;
        ret_pos.x *= rate;

        return ret_pos;
    }

    /// <summary>
    /// ノックバックしているかどうか
    /// </summary>
    public bool isKnocBack() {
        return _knockBackFlg;
    }

    /// <summary>
    /// ノックバック中の移動レートのゲッター（スピードにかけます。）
    /// </summary>
    public float getKnocBackSpeedRate() {
        float rate = 1.0f;
        if ( _knockBackFlg ) {
            // An end time of 8 gives 0.5. An end time of 16 gives 0, which is raised to the 0.35
            // floor.
            rate = 1.0f - _knockBackTimeEnd / (KNOCK_BACK_TAIME_BASE * 2.0f );
            Common.Clamp( ref rate, 0.35f, 1.0f );
        }
        return rate;
    }
}
