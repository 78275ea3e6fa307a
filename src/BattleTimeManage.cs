/*
 * Drives a battle countdown shown on a UI text and a fill gauge. setting caches the child Text and
 * Image components and the ResultManage, and must run before startTimeCnt. startTimeCnt activates
 * the object and starts the checkTime coroutine, which maps elapsed frames onto a 10-second
 * display. On timeout the coroutine calls the supplied action and hides the object. If
 * ResultManage reports an end first, the coroutine stops without calling the action.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Events;

public class BattleTimeManage : MonoBehaviour {

    private Text _timeCntNum;

    private int _gameTimeFrameCnt;
    private int _startFrameCnt;
    private bool isStart;
    private bool isTimeOver;

    private Image _timeWindow;
    private Image _timeGauge;
    private ResultManage _resultManage;

    /// <summary>
    /// 設定
    /// </summary>
    public void setting() {
        _timeCntNum = Common.getChildComponent<Text>( transform, "TimeCnt" );
        _timeGauge = Common.getChildComponent<Image>( transform, "TimeGauge" );

        _timeWindow = Common.getChildComponent<Image>( transform, "TimeWindow" );
        _timeWindow.sprite = Singleton<StockImageData>.GetInstance().getLoadSpriteData( "wave_window" ) as Sprite;
        _timeWindow.SetNativeSize();
        _resultManage = Common.getGameObjectComponent<ResultManage>("Result");
    }

    /// <summary>
    /// 時間チェック
    /// </summary>
    /// <returns></returns>
    private IEnumerator checkTime( UnityAction action ) {
        // The 300 frames are spread over the 10-second display, so progress depends on frames
        // rendered rather than real time. At 150 frames the rate is 0.5 and the text reads 5.00.
        _gameTimeFrameCnt = 300;
        _startFrameCnt = Time.frameCount;

        while ( !isTimeOver ) {
            // 目標となるframe数に達したか判定
            float frame_count = Time.frameCount - _startFrameCnt;
            // フレームの割合で進行状況を算出
            float rate = frame_count / _gameTimeFrameCnt;
            // 減算
            rate = 1.0f - rate;
            // 制限時間で計算
            float time = rate * 10.0f;
            // 負の値に行くのを防ぐ
            if ( time <= 0 ) {
                time = 0;
                rate = 0;
                isTimeOver = true;
            }
            // 時間表示用作成
            int dis_int = Mathf.FloorToInt( time );
            // This truncates to hundredths: a time of 3.456 gives 3 and 45.
            int dis_few = Mathf.FloorToInt( (time-dis_int) * 100 );

            _timeCntNum.text = dis_int + "." + Common.fillZero( dis_few, 2 ) + " Sec";
            _timeGauge.fillAmount = rate;

            // Leaves without invoking the action and without hiding the object.
            if(_resultManage.isEnd()) yield break;

            yield return new WaitForSeconds( 0.01f );
        }

        action();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ゲーム開始
    /// </summary>
    public void startGame() {
        Singleton<BattleData>.GetInstance().setTimeManage(this);
        isStart = true;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 時間カウント開始
    /// </summary>
    public void startTimeCnt( UnityAction action ) {
        isTimeOver = false;
        // The object must be active before StartCoroutine, because Unity cannot start a coroutine
        // on an inactive GameObject.
        gameObject.SetActive(true);
        StartCoroutine( checkTime( action ) );
    }

    /// <summary>
    /// 時間カウントストップ
    /// </summary>
    public void stopTimeCnt() {
        StopCoroutine( "checkTime" );
        // Deactivating the GameObject also halts every coroutine running on it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ゲームがスタートしているか
    /// </summary>
    /// <returns></returns>
    public bool isGameStart() {
        return isStart;
    }
}
