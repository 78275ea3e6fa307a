/*
 * Animates a cursor over a target, drawn with either a UI Image or a SpriteRenderer on the same
 * object. settingSprite or settingImage picks the renderer, settingTarget places the cursor, and
 * on activates it and starts the pulse that LateUpdate plays. In the pulse the scale grows and the
 * alpha dips, and reset restarts the cycle every 27 frames. offTimer waits 25 frames, then
 * LateUpdate runs a 10-frame fade that grows and darkens the cursor before off deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
//=============================================================================
//=============================================================================
public class TargetCursor : MonoBehaviourCustom
{
	private const int OFF_TIMER = 25;
	bool _uiFlg = false;
	Image _imageCursor;
	SpriteRenderer _spriteCursor;
	Transform _target;
	Color _spriteColor;
	float _subAlpha;
	Vector3	_scale;
	Vector3	_addScale;
	float _addScaleRate;
	int _motionTimeCnt;
	/// <summary>
	/// This gates LateUpdate: the setting methods and off clear it, and only on sets it.
	/// </summary>
	bool _settingEndFlg = false;
	bool _fadeOutFlg = false;
	int _offTimerCnt;

	void LateUpdate()
	{
		if( _settingEndFlg == false )
		{
			return;
		}
		if( _fadeOutFlg == false )
		{
			// スケールを設定
			transform.localScale = _scale;

			// スケール値の更新
			_scale += _addScale;
			// The increment shrinks to 0.35 of itself each frame, so the scale runs 1, 1.15,
			// 1.2025 and settles near 1.23, which is 1 + 0.15 / 0.65.
			_addScale *= _addScaleRate;

			// カーソルの色を更新
			_motionTimeCnt ++;
			// Alpha starts falling after frame 15 by 0.025 per frame, and by the time reset runs
			// at frame 27 it has reached 0.7.
			if( _motionTimeCnt > 15 )
			{
				float alpha = ( _spriteColor.a -= _subAlpha );
				Common.Clamp( ref alpha, 0.5f, 1f );
				_spriteColor.a = alpha;

				if( _uiFlg )
				{
					_imageCursor.color = _spriteColor;
				}
				else
				{
					_spriteCursor.color = _spriteColor;
				}
			}

			// カーソル動作指定時間経過した場合
			if( _motionTimeCnt >= ( 15 + 12 ) )
			{
				// リセット
				reset();
			}
		}
		else	// FadeOutの場合
		{
			transform.localScale *= 1.1f;
			// Multiplying the whole Color scales red, green and blue as well as alpha, so the
			// cursor darkens as it fades. After 10 frames alpha is about 0.03 of its start and the
			// scale about 2.6 times larger.
			_spriteColor *= 0.71f;

			if( _uiFlg )
			{
				_imageCursor.color = _spriteColor;
			}
			else
			{
				_spriteCursor.color = _spriteColor;
			}

			_motionTimeCnt ++;
			if( _motionTimeCnt >= 10 )
			{
				off();
			}
		}

		// off時間起算
		if( _offTimerCnt > 0 )
		{
			_offTimerCnt --;
			if( _offTimerCnt <= 0 )
			{
				_offTimerCnt = 0;
				_motionTimeCnt = 0;
				_fadeOutFlg = true;
			}
		}

	}

	/// <summary>
	/// カーソル用生成スプライトを設定
	/// </summary>
	public void settingSprite( Sprite img, string sorting_layer, int sorting_order )
	{
		_spriteCursor = gameObject.GetComponent<SpriteRenderer>();
		_spriteCursor.sprite = img;
		_spriteCursor.sortingLayerName = sorting_layer;
		_spriteCursor.sortingOrder = sorting_order;

		// This stops the animation until on runs again, and on returns early while the object is
		// already active.
		_settingEndFlg = false;
	}

	public void settingImage( Sprite img )
	{
		// settingSprite never clears this flag, so once settingImage has run, the cursor keeps
		// using the Image.
		_uiFlg = true;
		_imageCursor = gameObject.GetComponent<Image>();
		_imageCursor.sprite = img;
		_imageCursor.SetNativeSize();

		_settingEndFlg = false;
	}

	/// <summary>
	/// カーソル位置設定
	/// ターゲットオブジェクトより生成
	/// </summary>
	public void settingTarget( GameObject target )
	{
		_target = target.transform;
		if( _uiFlg )
		{
			transform.position = _target.position;
		}
		else
		{
			// The target's world position becomes the sprite cursor's local position, so the
			// result is relative to the cursor's parent.
			transform.localPosition = _target.position;
		}
	}

	/// <summary>
	/// カーソル位置設定
	/// Vector2より生成
	/// </summary>
	public void settingTarget( Vector2 target )
	{
		if( _uiFlg )
		{
			transform.position = target;
		}
		else
		{
			transform.localPosition = target;
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void reset()
	{
		_spriteColor = Color.white;
		_subAlpha = 0.025f;
		_scale = Vector3.one;
		_addScale = Vector3.one * 0.15f;
		_addScaleRate = 0.35f;
		_motionTimeCnt = 0;
		transform.localScale = _scale;
		if( _uiFlg )
		{
			_imageCursor.color = _spriteColor;
		}
		else
		{
			_spriteCursor.color = _spriteColor;
		}
	}

	/// <summary>
	/// カーソル表示を開始
	/// </summary>
	public void on()
	{
		if( gameObject.activeSelf )
		{
			return;
		}

		// reset writes to the renderer chosen by settingSprite or settingImage, so one of them
		// must run before on.
		reset();
		gameObject.SetActive (true);
		_settingEndFlg = true;
		_fadeOutFlg = false;
	}

	/// <summary>
	/// カーソル表示を止める
	/// </summary>
	public void off()
	{
		if( gameObject.activeSelf )
		{
			gameObject.SetActive (false);
		}
		_settingEndFlg = false;
		_fadeOutFlg = false;
	}

	/// <summary>
	/// off時にフェードして終わる
	/// </summary>
	public void offTimer()
	{
		_offTimerCnt = OFF_TIMER;
	}
}
