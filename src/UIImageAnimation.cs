/*
 * Plays a sprite sequence on a UI Image one frame per call to animUpdate, so the caller's update
 * rate sets the speed. changeImage or setImage loads the sprites and timing, and startAnim resets
 * the counters, activates the object and starts playback. Each tick first counts down an optional
 * start delay, during which the image uses the clear color. After that, each sprite is held for
 * animWait + 1 ticks. On each frame change, any event registered for the new index fires, and the
 * sequence then loops or stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class UIImageAnimation
{
    GameObject _gameObject;
    List<Sprite> _spriteList;
    UnityEngine.UI.Image _spriteAnim;
    UnityAction _endAction = null;
    /// <summary>
    /// Parallel to _eventList: the frame at position i triggers the action at the same position,
    /// and setEventAction always appends to both together.
    /// </summary>
    List<byte> _eventFrame = null;
    List<UnityAction> _eventList = null;
    public bool animFlg = false;
    public bool loopFlg = false;
    public bool endHideFlg = false;
    /// <summary>
    /// Number of extra ticks each sprite stays on screen; 0 changes the sprite every tick.
    /// </summary>
    public byte animWait = 0;
    public byte startWait = 0;
    byte _startWaitCnt = 0;
    byte _waitCnt = 0;
    byte _animNum = 0;
    byte _animIndex = 0;
    Color _defaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    Color _clearColor = new Color(1.0f, 1.0f, 1.0f, 0.0f);

    public UIImageAnimation (GameObject go)
    {
        _gameObject = go;
    }

    void OnDestroy ()
    {
        if (_eventFrame != null) {
            _eventFrame.Clear ();
        }
        if (_eventList != null) {
            _eventList.Clear ();
        }
        _eventFrame = null;
        _eventList = null;
    }

    public void animUpdate ()
    {
        if (animFlg) {
            // The tick that reaches startWait only restores the color; the first frame change
            // comes on the next tick.
            if (_startWaitCnt < startWait) {
                _startWaitCnt++;
                if (_startWaitCnt == startWait) {
                    _spriteAnim.color = _defaultColor;
                }
            } else {
                if (_waitCnt < animWait) {
                    _waitCnt++;
                } else {
                    _waitCnt = 0;
                    _animIndex++;
                    if (_eventFrame != null) {
                        // IndexOf returns only the first match, so a frame registered twice fires
                        // only its first action. A frame equal to the sprite count fires as the
                        // last sprite ends, before the loop or stop.
                        int i = _eventFrame.IndexOf (_animIndex);
                        if (i >= 0) {
                            _eventList [i]();
                        }
                    }
                    if (_animIndex >= _animNum) {
                        if (loopFlg) {
                            _animIndex = 0;
                        } else {
                            if (endHideFlg) {
                                _gameObject.SetActive (false);
                            }
                            animFlg = false;
                            if (_endAction != null) {
                                _endAction ();
                            }
                        }
                    }
                    // When playback has just stopped, _animIndex equals the sprite count, so
                    // indexing the list here would be out of range.
                    if (animFlg) {
                        _spriteAnim.sprite = _spriteList [_animIndex];
                    }
                }                    
            }            
        }
    }

    public void setImage (List<Sprite> image_list, bool loop, bool end_hide, byte start_wait, byte wait)
    {
        changeImage (image_list, loop, end_hide, start_wait, wait);
        // Leaves the object hidden until startAnim or restartAnim activates it again.
        _gameObject.SetActive (false);
    }

    public void changeImage (List<Sprite> image_list, bool loop, bool end_hide, byte start_wait, byte wait)
    {
        _spriteList = image_list;

        resetAnim ();

        if (_spriteAnim == null) {
            _spriteAnim = _gameObject.GetComponent<UnityEngine.UI.Image> ();
        }
        // resetAnim has just set the index to 0, so the first sprite is shown; an empty list
        // throws here.
        _spriteAnim.sprite = _spriteList [_animIndex];

        loopFlg = loop;
        endHideFlg = end_hide;
        startWait = start_wait;
        animWait = wait;
        // The cast to byte keeps counts only up to 255.
        _animNum = (byte)_spriteList.Count;
    }

    public void setSpriteInfo (string tag_name, string sorting_layer, int sorting_order)
    {
        // The Image is fetched only in changeImage, so this does nothing before an image list has
        // been set.
        if (_spriteAnim == null) {
            return;
        }
        _spriteAnim.tag = tag_name;
    }

    public void setAnimEndAction (UnityAction action)
    {
        _endAction = action;
    }

    public void setEventAction (byte frame, UnityAction action)
    {
        if (_eventFrame == null) {
            _eventFrame = new List<byte> ();
            _eventList = new List<UnityAction> ();
        }
        _eventFrame.Add (frame);
        _eventList.Add (action);
    }

    public void setColor (Color default_color, Color clear_color)
    {
        _defaultColor = default_color;
        _clearColor = clear_color;
    }

    public void resetEvent ()
    {
        _endAction = null;
        if (_eventFrame != null) {
            _eventFrame.Clear ();
        }
        if (_eventList != null) {
            _eventList.Clear ();
        }
    }

    public void resetAnim ()
    {
        _startWaitCnt = 0;
        _waitCnt = 0;
        _animIndex = 0;
    }

    public void stopAnim ()
    {
        animFlg = false;
    }

    /// <summary>
    /// Resumes from the current counters without resetting them, unlike startAnim.
    /// </summary>
    public void restartAnim ()
    {
        if (!_gameObject.activeSelf) {
            _gameObject.SetActive (true);
        }
        _spriteAnim.color = (_startWaitCnt < startWait) ? _clearColor : _defaultColor;
        animFlg = true;
    }

    public void startAnim ()
    {
        resetAnim ();

        if (!_gameObject.activeSelf) {
            _gameObject.SetActive (true);
        }
        if (startWait > 0) {
            _spriteAnim.color = _clearColor;
        } else {
            _spriteAnim.color = _defaultColor;
        }
        animFlg = true;
    }

    public UnityEngine.UI.Image getImage ()
    {
        return _spriteAnim;
    }

    public int getAnimTime ()
    {
        // Example: 4 sprites with animWait 2 gives 4 × 3 = 12 ticks. The start delay is not
        // included.
        return _animNum * (animWait + 1);
    }
}
