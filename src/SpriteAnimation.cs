/*
 * Steps a SpriteRenderer through a sprite list from a plain object whose owner calls animUpdate
 * once per tick. changeImage or setImage load the list and timing, and startAnim resets the
 * counters and makes the object visible. Each update first counts down startWait, then holds each
 * sprite before advancing. Callbacks registered with setEventAction fire as the index reaches
 * their frame. At the end the animation loops or stops, optionally hides the object and calls the
 * end action.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class SpriteAnimation
{
    private GameObject _gameObject;
    private List<Sprite> _spriteList;
    private SpriteRenderer _spriteAnim = null;
    private UnityAction _endAction;
    /// <summary>
    /// Parallel lists: the action at a position belongs to the frame number at the same position.
    /// </summary>
    private List<byte> _eventFrame = null;
    private List<UnityAction> _eventList = null;

    public bool animFlg = false;
    public bool loopFlg = false;
    public bool endHideFlg = false;

    public byte animWait = 1;
    public byte startWait = 0;

    private byte _startWaitCnt = 0;
    private byte _waitCnt;
    private byte _animNum;
    private byte _animIndex;

    // アニメーション開始時に白くしていやつ
    private Color _defaultColor = new Color(1f, 1f, 1f, 1f);
    private Color _clearColor = new Color(1f, 1f, 1f, 0f);

    public SpriteAnimation(GameObject go)
    {
        _gameObject = go;
    }

    void OnDestroy()
    {
        if(null != _eventFrame)
            _eventFrame.Clear();

        if (null != _eventList)
            _eventList.Clear();

        _eventFrame = null;
        _eventList = null;
    }

    public void animUpdate()
    {
        // アニメーション中
        if (animFlg)
        {
            // アニメーションが開始されるまでに待つ。
            if (_startWaitCnt < startWait)
            {
                // When the counter reaches startWait the sprite switches from the clear colour to
                // the default colour, revealing it; that update still does not advance.
                _startWaitCnt ++;
                if(_startWaitCnt == startWait)
                {
                    _spriteAnim.color = _defaultColor;
                }
                return;
            }

            if (_waitCnt < animWait)
            {
                // The counter climbs from 0 to animWait while holding the sprite, and the call
                // after it reaches animWait advances.
                _waitCnt++;
                return;
            }

            // ここまで来たら、アニメーションを1つ進める。
            _waitCnt = 0;
            _animIndex ++;

            if (null != _eventFrame)
            {
                // Events key on the index after advancing, so they fire for frames 1 up to the
                // sprite count and never for frame 0; IndexOf finds the first match, so only the
                // first action registered for a frame runs.
                int id = _eventFrame.IndexOf(_animIndex);

                if (id >= 0)
                {
                    _eventList[id]();
                }
            }

            // An index equal to the count means the last sprite has had its turn; looping returns
            // to 0, and sprite 0 is shown next.
            if (_animIndex >= _animNum)
            {
                if(loopFlg)
                {
                    // ループ指定されていたら、最初に戻す
                    _animIndex = 0;
                }
                else
                {
                    // アニメーションのフラグを切る
                    if (endHideFlg)
                        _gameObject.SetActive(false);
                    animFlg = false;

                    if(null != _endAction)
                    {
                        _endAction();
                    }
                }
            }

            // A finished non-looping animation keeps showing the last sprite, since the index is
            // past the list.
            if (animFlg)
            {
                _spriteAnim.sprite = _spriteList[_animIndex];
            }
        }
    }

    public void setImage(List<Sprite> image_list, bool loop, bool end_hide, byte start_wait = 0, byte wait = 1)
    {
        changeImage(image_list, loop, end_hide, start_wait, wait);
        // setImage leaves the object hidden until startAnim or restartAnim shows it.
        _gameObject.SetActive(false);
    }

    // アニメーションの設定
    public void changeImage(List<Sprite> image_list, bool loop, bool end_hide, byte start_wait = 0, byte wait = 1)
    {
        _spriteList = image_list;
        resetAnim();
        // The renderer is looked up once and reused for later lists.
        if (null == _spriteAnim)
        {
            _spriteAnim = _gameObject.GetComponent<SpriteRenderer>();
        }
        _spriteAnim.sprite = _spriteList[_animIndex];

        loopFlg = loop;
        endHideFlg = end_hide;
        startWait = start_wait;
        animWait = wait;
        // The count is stored as a byte, so only the low eight bits of the list length are kept.
        _animNum = (byte)(_spriteList.Count);
    }

    // スプライトレンダラーのパラメーター関係の指定
    public void setSpriteInfo(string tag_name, string sorting_layer, int sorting_order)
    {
        if(null == _spriteAnim)
            return;

        _spriteAnim.tag = tag_name;
        _spriteAnim.sortingLayerName = sorting_layer;
        _spriteAnim.sortingOrder = sorting_order;
    }

    // アニメーションが終了したとき呼ばれるイベントを登録
    public void setAnimEndAction(UnityAction action)
    {
        _endAction = action;
    }

    // 指定したアニメーションコマになった時、イベントを呼ぶ用
    public void setEventAction(byte frame, UnityAction action)
    {
        if(null == _eventFrame)
        {
            _eventFrame = new List<byte>();
            _eventList = new List<UnityAction>();
        }

        _eventFrame.Add(frame);
        _eventList.Add(action);
    }

    public void setColor(Color default_color, Color clear_color)
    {
        _defaultColor = default_color;
        _clearColor = clear_color;
    }

    public void resetEvent()
    {
        _endAction = null;
        if (null != _eventFrame)
            _eventFrame.Clear();
        if (null != _eventList)
            _eventList.Clear();
    }

    public void resetAnim()
    {
        _startWaitCnt = 0;
        _waitCnt = 0; 
        _animIndex = 0;
    }

    // アニメーションの一時停止
    public void stopAnim()
    {
        animFlg = false;
    }

    // アニメーションの再スタート
    public void restartAnim()
    {
        if(!_gameObject.activeSelf)
        {
            _gameObject.SetActive(true);
        }

        // Resumes with the counters kept, so an animation paused during startWait stays invisible.
        _spriteAnim.color = (_startWaitCnt < startWait) ? _clearColor : _defaultColor;
        animFlg = true;
    }

    // アニメーションを最初から再スタート
    public void startAnim()
    {
        resetAnim();
        if (!_gameObject.activeSelf)
        {
            _gameObject.SetActive(true);
        }
        // With a start delay the sprite stays hidden until animUpdate finishes the delay.
        if(startWait > 0)
        {
            _spriteAnim.color = _clearColor;
        }
        else
        {
            _spriteAnim.color = _defaultColor;
        }        
        animFlg = true;
    }

    public SpriteRenderer getSpriteRenderer()
    {
        return _spriteAnim;
    }

    // 指定したアニメーションフレームを利用するのに必要な時間
    public int getAnimTime()
    {
        // Each sprite shows for animWait + 1 updates; 8 sprites with wait 2 give 24.
        return _animNum * (animWait + 1);
    }
}
