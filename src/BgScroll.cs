/*
 * Scrolls this background upward by the car's load-adjusted speed each frame while the battle
 * runs, wrapping its position.
 */
using UnityEngine;

public class BgScroll : MonoBehaviourCustom {

    private Vector3 _pos;

    private void Start () {
        _pos = transform.localPosition;
    }

    /// <summary>
    /// 車のスピードに合わせて背景をスクロール
    /// </summary>
    private void Update () {
        if ( Singleton<BattleData>.GetInstance().isGameNow() ) {
            _pos.y += Singleton<CarData>.GetInstance().getScrollSpeed();
            // Reaching 9 jumps the position back 18 units, so 9.02 becomes -8.98.
            if ( _pos.y >= 9 ) {
                _pos.y -= 18;
            }
            transform.localPosition = _pos;
        }
    }
}
