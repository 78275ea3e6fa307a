/*
 * Fits a portrait 9:16 orthographic camera into any screen by shrinking its viewport rect, and
 * shakes it diagonally on request. Start fixes the aspect, locks orientation to portrait and sets
 * the frame rate. It then computes the rect and records the rest position. shakeCamera computes a
 * strength and restarts the shacke coroutine, which moves the camera away from that rest position
 * and returns it there when done.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class AspectCamera : MonoBehaviour
{

    public Vector2 aspect;
    public Color32 backgroundColor = Color.black; //背景をクリアする色
 
    private float aspectRate;
    Camera _camera;

	private Vector3 _posBase;
	private int _shakeTime;
	private int _shakeTimeCnt;
	private float _shakeRate;
	private float _shakePower;
	private Coroutine _shakeCor;
 
    // Use this for initialization
    void Start()
    {
		// This overrides any Inspector value for aspect.
		aspect = new Vector2 (9, 16);

        Screen.autorotateToPortrait = true;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;
        
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = GameLib.Def.FRAME_RATE;

        aspectRate = aspect.x / aspect.y;
        _camera = GetComponent<Camera>();
		_camera.orthographicSize = 4f;

        createBackgroundCamera();
        updateScreenRate();

		_posBase = transform.position;
    }

    void createBackgroundCamera()
    {
        
    }
 
    void updateScreenRate()
    {
        float calcScreenRate = aspect.y / aspect.x;
        float currentScreenRate = (float)Screen.height / (float)Screen.width;

        // Example: a 1536x2048 screen gives 1.333 against the target 1.778, so the width becomes
        // 0.75 of the screen, centred at x 0.125. A 1125x2436 screen gives 2.165, so the height
        // becomes about 0.821, anchored at the bottom.
        if (calcScreenRate > currentScreenRate)
        {
            // 横に黒帯を作る
            float screenRate = currentScreenRate / calcScreenRate;
            _camera.rect = new Rect((1f - screenRate) * 0.5f, 0f, screenRate, 1f);
        }
        else
        {
            // 縦に黒帯を作る
            float screenRate = calcScreenRate / currentScreenRate;
            _camera.rect = new Rect(0f, 0f, 1f, screenRate * 1f);
        }
        
    }
 
    bool isTargetAspect()
    {
        return _camera.aspect == aspectRate;
    }

	public void shakeCamera(float size)
	{
		// Strength grows with the cube of size. Size 2 gives 0.004 and a duration of 6 frames;
		// size 1 gives 0.0005 and is ignored.
		float power = (size * size  * (size * 0.5f)) * 0.001f;
		if (power < 0.001f) {return;}

		if (power >= _shakePower) {
			_shakePower = power;
			_shakeTime = 6 + Mathf.FloorToInt (_shakePower * 50);
			_shakeTimeCnt = 0;

			transform.position = _posBase;

			if (_shakeCor != null) {
				StopCoroutine (_shakeCor);
			}

			_shakeCor = StartCoroutine (shacke ());
		}
	}

	IEnumerator shacke()
	{
		Vector3 pos = _posBase;

		while (true) {
			// The rate falls linearly from 1 to 0. Middle frames move twice the amplitude, so the
			// camera swings across its rest point as the sign of _shakePower flips each frame. The
			// loop runs _shakeTime + 1 frames.
			_shakeRate = (float)(_shakeTime - _shakeTimeCnt) / (float)_shakeTime;

			if (_shakeTimeCnt == 0) {
				pos.x += _shakeRate * _shakePower;
				pos.y -= _shakeRate * _shakePower;
			} else if (_shakeTimeCnt == _shakeTime) {
				pos.x += _shakeRate * _shakePower;
				pos.y -= _shakeRate * _shakePower;
			} else {
				pos.x += _shakeRate * _shakePower * 2;
				pos.y -= _shakeRate * _shakePower * 2;
			}
			_shakePower *= -1;

			transform.position = pos;

			++_shakeTimeCnt;

			yield return null;
			if (_shakeTimeCnt > _shakeTime) {break;}
		}

		transform.position = _posBase;
		_shakeCor = null;
		_shakePower = 0f;
	}
}
