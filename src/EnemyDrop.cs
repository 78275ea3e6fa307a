/*
 * Plays a drop item's bounce animation and then fades it out. setup stores the renderer, and
 * setting picks the item image or marks the drop as having no reward. animStart either hands fever
 * items to the FeverIconManage or starts a frame-counted bounce. Update drives that bounce until
 * the object deactivates itself.
 */
using UnityEngine;

public class EnemyDrop : MonoBehaviour {

    private const byte END_ANIM_TIME = 15;
    private int _dropId;
    private SpriteRenderer _dropImage;
    private bool _noRewardFlg;
    private int _frameCnt;
    private byte _loopCnt;
    private Vector3 _pos;
    private Vector3 _euler;
    private float _addY;
    private float _subY;
    private Color _spriteColor;
    private float _subalpha;
    private bool _feverItemFlg;
    private FeverIconManage _feverIconManage;

    /// <summary>
    /// アップデート
    /// </summary>
	private void Update () {
        // First rise: vertical speed starts at 0.19 and loses 0.03 each frame, so it turns
        // downward after the seventh frame. A slight tilt is added from frame 8 on.
        if ( _frameCnt < 13 ) {
            _pos.y += _addY;
            _addY -= _subY;
            if ( _frameCnt > 7 ) {
                _euler.z += 1.2f;
            }
        } else if ( _frameCnt == 13 ) {
            // Frames 13 to 16 apply fixed small position and angle nudges that settle the item.
            _pos.y += 0.08f;
            _euler.z -= 9;
        } else if ( _frameCnt == 14 ) {
            _pos.y += 0.02f;
            _euler.z += 3;
        } else if ( _frameCnt == 15 ) {
            _pos.y -= 0.02f;
            _euler.z -= 1.5f;
        } else if ( _frameCnt == 16 ) {
            _pos.y -= 0.05f;
            _euler.z += 0.6f;
        } else if ( _frameCnt == 17 ) {
            _euler.z -= 0.4f;
            _loopCnt ++;
            // After the first pass loopCnt is 1, so the count is set to -1 and becomes 0 after the
            // increment below. This replays a smaller bounce with speed 0.057 and decay 0.009. On
            // the second pass loopCnt is 2, so the animation moves on.
            if ( _loopCnt <= 1 ) {
                _frameCnt = -1;
                _addY = 0.19f * ( 0.3f / _loopCnt );
                _subY = 0.03f * ( 0.3f / _loopCnt );
            } 
        } else if( _frameCnt > 30 ) {
            // Frames 31 to 34 each lower alpha by 0.2, leaving 0.2 when the object is hidden as
            // the count reaches 35.
            _spriteColor.a -= _subalpha;
            _dropImage.color = _spriteColor;
        }

        // 座標形成・・・
        transform.position = _pos;
        transform.localEulerAngles = _euler;

        // フレ加算処理
        _frameCnt ++;
        if ( _frameCnt == 35 ) {
            gameObject.SetActive( false );
        }
	}

    /// <summary>
    /// 自己初期化
    /// </summary>
    public void setup( SpriteRenderer sprite_renderer ) {
        _dropImage = sprite_renderer;
        _noRewardFlg = false;
        gameObject.SetActive( false );
    }

    /// <summary>
    /// init
    /// </summary>
    public void setting( int drop_id ) {
        
        // -1 marks no reward. The sprite and color are then left unchanged, and animStart returns
        // at once.
        if ( drop_id == -1 ) {
            _noRewardFlg = true;
        } else {
            _noRewardFlg = false;
            _dropId = drop_id;
            _dropImage.sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData( "drop_" + drop_id ) as Sprite;
            _dropImage.color = Color.white;
            _spriteColor = Color.white;
            _subalpha = 0.2f;
            _feverIconManage = Singleton<BattleData>.GetInstance().getFeverIconManage();

            // フィーバー用のアイテムかどうか
            if ( drop_id < 100 || drop_id >= 300 ) {
                // Ids 100 to 299 are fever items, which animStart hands to the FeverIconManage
                // instead of bouncing.
                _feverItemFlg = false;
            } else {
                _feverItemFlg = true;
            }
        }
    }

    /// <summary>
    /// アニメーションをスタート
    /// フレームカウントをリセットしてsetActiveで
    /// アニメーションを有効にする
    /// </summary>
    public void animStart() {
        // draw_idが-1は報酬が無いパターンなので何もせずに終了
        if ( _noRewardFlg ) {
            return;
        }
        if ( _feverItemFlg ) {
            // フィーバービーム用の場合はここ
            _feverIconManage.getIcon( _dropId, transform.parent.position );
        } else {
            // サイズ調整
            transform.localScale = new Vector3( transform.localScale.x / transform.lossyScale.x * 1, transform.localScale.y / transform.lossyScale.y * 1, transform.localScale.z / transform.lossyScale.z * 1 );
            // posを割と低めに
            _pos = transform.parent.position;
            // 回転を見えるように
            transform.rotation = Quaternion.identity;
            _euler = transform.localEulerAngles;
            // _pos holds the parent's world position from this moment, and Update writes it back
            // every frame, so the item does not follow later parent movement.
            _addY = 0.19f;
            _subY = 0.03f;
            _frameCnt = 0;
            _loopCnt = 0;
            gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// アニメーション中かどうか
    /// </summary>
    public bool isAnim() {
        // True only while the bounce is running, since Update deactivates the object at the end.
        // Fever items and no-reward drops never activate it.
        if ( gameObject.activeSelf == false ) {
            return false;
        }
        return true;
    }
}
