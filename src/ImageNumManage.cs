/*
 * Shows a whole number with digit sprites on the child Images: the first child holds the ones
 * digit, each later child holds the next higher digit, and children beyond the leading digit are
 * hidden. setting has to run first; it loads the sprites, where the list index is the digit, and
 * collects the children. setValue shows a number at once. changeValue sets a target that Update
 * counts toward frame by frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageNumManage : MonoBehaviour {
	
	List<Sprite>		_spriteList;
	List<Image>			_imageList;

	long			_value;
	long			_drawValue;
	long			_addValue;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (_addValue != 0) {
			_drawValue += _addValue;
			//足し算
			if(_addValue > 0){
				// Clamping stops the final step exactly on the target instead of overshooting it.
				if(_drawValue > _value)
					_drawValue = _value;
			}else{
				if(_drawValue < _value)
					_drawValue = _value;
			}

			if(_drawValue == _value){
				_addValue = 0;
			}

			bool flg = false;
			long draw = _drawValue;
			foreach(Image img in _imageList){
				if(!flg){
					// The digit indexes _spriteList directly, so the shown value is expected to be
					// non-negative.
					int num = (int)(draw%10);
					img.sprite = _spriteList[num];
					img.SetNativeSize();
					img.enabled = true;
				}else{
					img.enabled = false;
				}
				draw = draw / 10;

				// Once the remaining higher digits are all zero, later children are hidden; 305
				// shows 5, 0, 3, and 0 still shows a single 0.
				if(draw == 0)
					flg = true;
			}
		}
	}

	//画像の名前と、とるUIの座標を入れてもらう。
	public void setting(string slice_name){
		_spriteList = Singleton<StockImageData>.GetInstance().getSliceSprite(slice_name);
		_imageList = new List<Image>();
		//子要素のイメージを持ってきて
		foreach (Transform child in transform) {
			_imageList.Add(child.GetComponent<Image>());
		}
	}

	//この関数を呼んだら設定される値
	public void setValue(long value){
		bool flg = false;
		_value = value;
		_drawValue = value;
		_addValue = 0;
		long draw = _drawValue;
		foreach(Image img in _imageList){
			if(!flg){
				int num = (int)(draw%10);
				img.sprite = _spriteList[num];
				img.SetNativeSize();
				img.enabled = true;
			}else{
				img.enabled = false;
			}
			draw = draw / 10;
			
			if(draw == 0)
				flg = true;
		}
	}
	//この関数を呼んだら変化するように
	public void changeValue(long value){
		bool flg = false;
		_value = value;
		// Each frame moves a tenth of the gap, at least 1: a gap of 1000 moves 100 per frame, and
		// a gap of -25 floors to -3.
		_addValue = (long)System.Math.Floor((_value - _drawValue) * 0.1);
		if (_value > _drawValue) {
			if(_addValue < 1)
				_addValue = 1;
		}else if(_value < _drawValue){
			if(_addValue > -1)
				_addValue = -1;
		}
		// This redraws the currently displayed value; the target is reached later in Update.
		long draw = _drawValue;
		foreach(Image img in _imageList){
			if(!flg){
				int num = (int)(draw%10);
				img.sprite = _spriteList[num];
				img.SetNativeSize();
				img.enabled = true;
			}else{
				img.enabled = false;
			}
			draw = draw / 10;
			
			if(draw == 0)
				flg = true;
		}
	}
}
