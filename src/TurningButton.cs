/*
 * Bobs a button up and down in a repeating cycle and fades its CanvasGroup in after a delay set by
 * setting(). setting() must run before the first Update, because the fade step uses the group and
 * the button. disble and select fade the button out and destroy the group's object; select waits
 * 30 frames before fading.
 */
using UnityEngine;
using UnityEngine.UI;

public class TurningButton : MonoBehaviourCustom
{
	private CanvasGroup _group;
	private Button _button;
	private Vector3 _basePos;
	private Vector3 _pos;
	private byte _cnt;
	private int _wait;
	private bool _disbleFlg;
	private int _disbleWait;

	void Start()
	{
		_basePos = this.gameObject.transform.localPosition;
		_pos = _basePos;
		_cnt = 0;
		_disbleFlg = false;
		_disbleWait = 0;
	}

	void Update()
	{
		// Frames 0 to 9 rise 0.5 each and frames 10 to 14 fall 1.0 each, which nets to zero. The
		// following reset frame returns early, so the fade wait does not count down on it.
		if (_cnt < 10) {
			_pos.y += 0.5f;
		} else if (_cnt < 15) {
			_pos.y -= 1.0f;
		} else {
			_cnt = 0;
			this.gameObject.transform.localPosition = _basePos;
			return;
		}

		this.gameObject.transform.localPosition = _pos;

		_cnt++;

		if (!_disbleFlg) {
			if (_wait > 0) {
				_wait--;
			} else if (_group.alpha < 1.0f) {
				_group.alpha += 0.1f;
				if (_group.alpha >= 1.0f) {
					_group.alpha = 1.0f;
					// Clicks are turned on only once the button is fully visible.
					_button.interactable = true;
				}
			}
		} else {
			if (_disbleWait > 0) {
				_disbleWait--;
			} else if (_group.alpha > 0.0f) {
				_group.alpha -= 0.25f;
				if (_group.alpha <= 0.0f) {
					_group.alpha = 0.0f;
					Destroy(_group.gameObject);
				}
			}
		}
	}

	public void setting(int no, CanvasGroup group, Button button)
	{
		_group = group;
		_button = button;
		_group.alpha = 0.0f;
		// Staggers buttons by index: button no 2 waits 25 moving frames before fading in.
		_wait = 15 + no * 5;
		_button.interactable = false;
	}

	public void disble()
	{
		_disbleFlg = true;
		_disbleWait = 0;
		_button.interactable = false;
	}

	public void select()
	{
		_disbleFlg = true;
		_disbleWait = 30;
		_button.interactable = false;
	}
}
