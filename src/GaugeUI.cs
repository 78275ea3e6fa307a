/*
 * Draws a two-layer bar gauge whose children GaugeLineUp and GaugeLineDown are scaled on X by
 * value / maximum. A setting overload has to run first to find those children and reset both rates
 * to 1. subValue drops the up layer at once, and Update slides the down layer after it.
 * addChangeValue jumps the down layer to the new value, and Update grows the up layer to match.
 * changeValue snaps both layers together.
 */
using UnityEngine;

public class GaugeUI : MonoBehaviourCustom {
	
	RectTransform _frame;
	RectTransform _gaugeDown;
	RectTransform _gaugeUp;

	float _maxValue;
	float _nowValue;
	float _rateDown;
	float _rateUp;
	float _subRate;
	short _mode;

	// Update is called once per frame
	void Update () {
		if (_mode < 0) {
			if(_rateUp < _rateDown){
				_rateDown -= _subRate;
				if(_rateDown <= _rateUp){
					//ここでモードを切り替える
					_rateDown = _rateUp;
					_mode = 0;
				}
				// The step grows by 10% per frame; a drop from 1.0 to 0.5 starts at 0.005 per
				// frame and closes in about 26 frames.
				_subRate *= 1.1f;
				_gaugeDown.localScale = new Vector3(_rateDown , 1f , 1f);
			}
		}else if (_mode > 0) {
			if(_rateDown > _rateUp){
				// Here _subRate is negative, because addChangeValue computed it from _rateUp -
				// _rateDown, so this subtraction raises _rateUp.
				_rateUp -= _subRate;
				if(_rateUp >= _rateDown){
					//ここでモードを切り替える
					_rateUp = _rateDown;
					_mode = 0;
				}
				_subRate *= 1.1f;
				_gaugeUp.localScale = new Vector3(_rateUp , 1f , 1f);
			}
		}
	}

	public void setting(float value){
		// The shorter overloads reuse the frame's current size, position and scale.
		_frame = GetComponent<RectTransform>();
		setting (value, _frame.sizeDelta, _frame.position, _frame.localScale);
	}

	public void setting(float value , Vector2 size){
		_frame = GetComponent<RectTransform>();
		setting (value, size, _frame.position, _frame.localScale);
	}

	public void setting(float value , Vector2 size , Vector3 pos , Vector3 scale){
		if (_frame == null)
			_frame = GetComponent<RectTransform>();
		_gaugeDown = Common.getChildComponent<RectTransform>(transform , "GaugeLineDown");
		_gaugeUp = Common.getChildComponent<RectTransform>(transform , "GaugeLineUp");

		_maxValue = value;
		_nowValue = value;

		_frame.position = pos;
		_frame.sizeDelta = size;
		_gaugeDown.sizeDelta = size;
		_gaugeUp.sizeDelta = size;
		_frame.localScale = scale;
		_gaugeDown.localScale = Vector3.one;
		_gaugeUp.localScale = Vector3.one;
		_rateUp = 1f ;
		_rateDown = 1f ;
		_subRate = 0f ;
	}

	public float subValue(float sub){
		_nowValue -= sub;
		if (_nowValue < 0f) {
			_nowValue = 0f;
		}
		// The value is clamped only at zero here, and the new trailing speed is a hundredth of the
		// current gap.
		_rateUp = _nowValue / _maxValue;
		_subRate = (_rateDown - _rateUp) / 100f;
		_gaugeUp.localScale = new Vector3(_rateUp , 1f , 1f);
		_mode = -1;
		return _nowValue;
	}

	public float addChangeValue(float value){
		_nowValue = value;
		if (_nowValue > _maxValue) {
			_nowValue = _maxValue;
		}
		// Takes an absolute value rather than a delta, clamped only at the maximum.
		_rateDown = _nowValue / _maxValue;
		_subRate = (_rateUp - _rateDown) / 100f;
		_gaugeDown.localScale = new Vector3(_rateDown , 1f , 1f);
		_mode = 1;
		return _nowValue;
	}

	public void changeValue(float value){
		_nowValue = value;
		if (_nowValue < 0f) {
			_nowValue = 0f;
		}else if( _nowValue > _maxValue){
			_nowValue = _maxValue;
		}
		_rateUp = _nowValue / _maxValue;
		_rateDown = _rateUp;
		// Any running animation is stopped here, so both layers snap to the new value at once.
		_mode = 0;
		_subRate = _rateUp;
		_gaugeUp.localScale = new Vector3(_rateUp , 1f , 1f);
		_gaugeDown.localScale = new Vector3(_rateUp , 1f , 1f);
	}
}
