/*
 * Keeps a ring of 20 pooled sprites. entryAddObj places one at a given object's position with a
 * randomly chosen image and returns the slot index. Repeated fadeOut calls with that index fade
 * the sprite and then clear it. setting must be called first to build the pool and cache the image
 * store.
 */
using UnityEngine;

public class DeadObjectManage : Singleton<DeadObjectManage> {

    private const int FADE_OUT_START_TIME = 100;
    private const int POOL_SIZE = 20;
    private int _index;
    private SpriteRenderer[] _spriteList;
    private Color[] _spriteColorList;
    private int[] _fadeOutCntList;
    private StockImageData _stockImageData;

    /// <summary>
    /// 設定
    /// </summary>
    public void setting( Transform parent ) {
        _spriteList = new SpriteRenderer[POOL_SIZE];
        _spriteColorList = new Color[POOL_SIZE];
        _fadeOutCntList = new int[POOL_SIZE];
        for ( int i = 0; i < POOL_SIZE; ++ i ) {
            GameObject go = GameObjectFactory.create( "obj" + i, "Enemy", 18, parent );
            _spriteList[i] = SpriteRendererFactory.addSpriteRenderer( go, null, Vector3.one, "EnemyUnder", 1 );
            go.SetActive( false );
        }

        _stockImageData = Singleton<StockImageData>.GetInstance();
    }

    /// <summary>
    /// オブジェクトの追加
    /// </summary>
    public int entryAddObj( GameObject entry_obj, byte dead_no,Vector2 pivot ) {
        // Random.Range with int arguments excludes the maximum, so this picks image variant 0, 1
        // or 2.
        int index = Random.Range( 0, 3 );
        int entry_index = _index;
        _spriteList[_index].sprite = _stockImageData.getLoadSpriteData( "object_dead" + dead_no + "_" + index ) as Sprite;
        _spriteList[_index].color = Color.white;
        _spriteColorList[_index] = Color.white;
        _fadeOutCntList[_index] = 0;      

        Transform trans = _spriteList[_index].transform;
        Vector3 pos = entry_obj.transform.localPosition;
        pos += (Vector3)pivot;
        // Lower objects draw in front: y 1.25 gives floor(-12.5) = -13, while y -1 gives 10.
        _spriteList[_index].sortingOrder = Mathf.FloorToInt( pos.y*-10 );
        trans.localPosition = (Vector2)pos;
        trans.localRotation = Quaternion.identity;
        trans.localScale = entry_obj.transform.localScale;
        trans.gameObject.SetActive( true );

        // After slot 19 the index wraps to 0, so the 21st entry reuses the first slot even if it
        // is still showing.
        ++_index;
        if ( _index >= POOL_SIZE ) {
            _index = 0;
        } 
        
        return entry_index;
    }

    /// <summary>
    /// スクロールスクリプトを全てにつける
    /// </summary>
    public void addCompCarScrollScript() {
        for ( int i = 0; i < POOL_SIZE; ++ i ) {
            _spriteList[i].gameObject.AddComponent<CarSpeedScroll>();
        }
    }

    /// <summary>
    /// 全て非表示化
    /// </summary>
    public void hideAll() {
        for ( int i = 0; i < POOL_SIZE; ++ i ) {
            _spriteList[i].gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// フェードアウト
    /// </summary>
    public void fadeOut( int index ) {
        if ( index == -1 ) {
            return;
        }

        // Each call advances the count by one. The calls that bring the count to 100 through 119
        // scale alpha by 0.75, leaving about 0.003 after 20 steps. The call reaching 120 makes the
        // sprite fully clear, and later calls do nothing until entryAddObj reuses the slot.
        if ( _fadeOutCntList[index] < 120 ) {
            _fadeOutCntList[index] ++;
            if ( _fadeOutCntList[index] == 120 ) {
                _spriteList[index].color = Color.clear;
            } else if ( _fadeOutCntList[index] >= FADE_OUT_START_TIME ) {
                _spriteColorList[index].a *= 0.75f; 
                _spriteList[index].color = _spriteColorList[index];
            }
        }
    }
}
