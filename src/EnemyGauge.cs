/*
 * Shows an HP bar under an enemy. entry sets the enemy to follow, and setting caches the child
 * sprites on first use, then resets the bar to full HP and hides it. updateHp shows the bar on the
 * first change and rescales its fill. gaugeUpdate keeps it 0.2 below the enemy while visible, so
 * entry must come before any update.
 */
using UnityEngine;

public class EnemyGauge : MonoBehaviour {

    private EnemyMove _enemy;
    private const float MAX_HP_SCALE = 40.0f;
    private Vector2 DEFAULT_OFFSET = new Vector2( 0, -0.2f );
    private Vector2 DEFAULT_HP_POS = new Vector2( -0.2f, 0 );

    private Vector2 _offset;

    // 各データ
    private uint _maxHp;
    private uint _nowHp;

    // 画像データ
    private Transform _gaugeBgTransform;
    private Transform _gaugeHpTransform;
    private Vector3 _gaugeHpscale;
    private SpriteRenderer _gaugeBgSprite;
    private SpriteRenderer _gaugeHpSprite;

    private bool isObjectSave;

    public void gaugeUpdate() {
        if ( gameObject.activeSelf == true ) {
            setPos();
        }
    }

    /// <summary>
    /// エネミーをセット
    /// </summary>
    /// <param name="target"></param>
    public void entry( EnemyMove target ) {
        _enemy = target;
    }

   /// <summary>
    /// 設定
    /// </summary>
    public void setting( BattleData.WaveLvEnemyStatus status ) {

        // Child lookups run only once per object; later calls reuse the cached components.
        if ( !isObjectSave ) {
            _gaugeBgTransform = Common.getChildGameObject( gameObject, "GaugeBg" ).transform;
            _gaugeHpTransform = Common.getChildGameObject( gameObject, "GaugeHp" ).transform;
            _gaugeBgSprite = _gaugeBgTransform.GetComponent<SpriteRenderer>();
            _gaugeHpSprite = _gaugeHpTransform.GetComponent<SpriteRenderer>();
            isObjectSave = true;
        }

        _maxHp = status.hp;
        _nowHp = _maxHp;

        _offset = DEFAULT_OFFSET;
        setImage();

        // The full bar is 40 units wide in x, and updateHp shrinks it in proportion to remaining
        // HP.
        _gaugeHpscale = new Vector3( MAX_HP_SCALE, 1, 1 );
        _gaugeHpTransform.localScale = _gaugeHpscale;
        _gaugeHpTransform.localPosition = DEFAULT_HP_POS;
        gameObject.SetActive( false );
    }

    /// <summary>
    /// イメージのセット
    /// </summary>
    private void setImage(){
        _gaugeBgSprite.sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData( "gauge_hp_frame" ) as Sprite;
        _gaugeHpSprite.sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData( "gauge_hp" ) as Sprite;
    }

    /// <summary>
    /// ポジションのセッター
    /// </summary>
    private void setPos() {
        Vector3 pos = _enemy.transform.localPosition;
        transform.localPosition = pos + (Vector3)_offset;
    }

    /// <summary>
    /// HPのセッター
    /// </summary>
    public void updateHp( uint now_hp ) {
        // Unchanged values are skipped, so the bar stays hidden until a different HP is reported.
        if ( now_hp != _nowHp ) {
            if ( gameObject.activeSelf == false ) {
                setPos();
                gameObject.SetActive( true );
            }
            _nowHp = now_hp;
            // Max 200 and now 50 give a rate of 0.25, so the x scale becomes 10.
            float rate = ( (float)_nowHp / _maxHp );
            _gaugeHpscale.x = MAX_HP_SCALE * rate;
            _gaugeHpTransform.localScale = _gaugeHpscale;
            // This is exceeded only when the reported HP is above the max taken in setting.
            if ( _gaugeHpscale.x > MAX_HP_SCALE ) {
                Debug.LogError( "ゲージ異常値" );
            }
        }
    }
}
