/*
 * Shows a whole number with a row of child RawImages, each displaying one digit cut from a strip
 * texture of ten equal cells. setting must run first to collect the children and give them the
 * texture. setValue then shows a value at once, while changeValue sets a target that Update
 * reaches step by step over several frames. The first child shows the ones digit, the next the
 * tens, and so on; children above the highest non-zero digit are hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class RawImageNumManage : MonoBehaviour {

    private Texture _digitTexture;
    private List<RawImage> _imageList;
    /// <summary>
    /// A width of 0.1 selects one of the ten cells. Only x changes, to digit × 0.1, so digit 7
    /// samples from 0.7 to 0.8.
    /// </summary>
    private Rect _uvRect;

    /// <summary>
    /// 数値
    /// </summary>
    private long _value;
    /// <summary>
    /// 表示用数値
    /// </summary>
    private long _drawValue;
    /// <summary>
    /// 加減算数値
    /// </summary>
    private long _addValue;

	void Start() {
	
	}
	
	void Update()
    {
        //数値増減
        if (_addValue != 0)
        {
            // _value is the target and _drawValue is what is shown. The step is added each frame
            // and clamped so it never passes the target, and the digits are still redrawn on the
            // frame that reaches it.
            _drawValue += _addValue;
            if (_addValue > 0)
            {
                if (_drawValue > _value)
                {
                    _drawValue = _value;
                }
            }
            else
            {
                if (_drawValue < _value)
                {
                    _drawValue = _value;
                }
            }
            if (_drawValue == _value)
            {
                _addValue = 0;
            }

            bool zero_disp_fin_flg = false;
            long int_value = _drawValue;
            foreach (RawImage digitImage in _imageList)
            {
                if (!zero_disp_fin_flg)
                {
                    // This expects a non-negative value: the remainder of a negative number is
                    // negative and would give a negative cell offset.
                    int sprite_index = (int)(int_value % 10);
                    _uvRect.x = sprite_index * 0.1f;
                    digitImage.uvRect = _uvRect;
                    digitImage.enabled = true;
                }
                else
                {
                    digitImage.enabled = false;
                }

                // Drops the lowest digit, so 1234 becomes 123. The ones digit is always drawn, so
                // 0 shows a single 0, and once the remainder is zero the higher children are
                // hidden. A value with more digits than children shows only its lowest digits.
                int_value = Mathf.FloorToInt((float)(int_value / 10));
                if (int_value == 0)
                {
                    zero_disp_fin_flg = true;
                }
            }
        }
    }

    public void setting(string name)
    {
        // Must run before setValue or changeValue, since both read _imageList and _uvRect, and so
        // does Update once changeValue has set a step.
        _uvRect = new Rect(Vector2.zero, new Vector2(0.1f, 1));

        _digitTexture = Singleton<StockImageData>.GetInstance().getLoadTextureData(name) as Texture;
        _imageList = new List<RawImage>();
        foreach (Transform child in this.transform)
        {
            // Every direct child must carry a RawImage; a child without one gives null and the
            // next line throws.
            RawImage image = child.GetComponent<RawImage>();
            image.texture = _digitTexture;
            image.SetNativeSize();
            _imageList.Add(image);
        }
    }

    public void setValue(long value)
    {
        bool zero_disp_fin_flg = false;
        _value = value;
        _drawValue = value;
        _addValue = 0;

        long int_value = _drawValue;
        foreach (RawImage digitImage in _imageList)
        {
            if (!zero_disp_fin_flg)
            {
                int sprite_index = (int)(int_value % 10);
                _uvRect.x = sprite_index * 0.1f;
                digitImage.uvRect = _uvRect;
                digitImage.enabled = true;
            }
            else
            {
                digitImage.enabled = false;
            }

            int_value = Mathf.FloorToInt((float)(int_value / 10));
            if (int_value == 0)
            {
                zero_disp_fin_flg = true;
            }
        }
    }

    public void changeValue(long value)
    {
        bool zero_disp_fin_flg = false;
        _value = value;
        // The step is a tenth of the gap rounded down, at least 1 in either direction, and stays
        // fixed for the whole animation. From 0 to 250 the step is 25 and takes 10 frames. From
        // 100 to 95 the gap of -5 gives -0.5, which floors to -1 and takes 5 frames.
        _addValue = Mathf.FloorToInt((_value - _drawValue) * 0.1f);
        if (_value > _drawValue)
        {
            if (_addValue < 1)
            {
                _addValue = 1;
            }
        }
        else if (_value < _drawValue)
        {
            if (_addValue > -1)
            {
                _addValue = -1;
            }
        }

        // Draws the value currently shown, not the new target, and Update moves the display on
        // from here. When the target equals what is shown, the step stays 0 and nothing animates.
        long int_value = _drawValue;
        foreach (RawImage digitImage in _imageList)
        {
            if (!zero_disp_fin_flg)
            {
                int sprite_index = (int)(int_value % 10);
                _uvRect.x = sprite_index * 0.1f;
                digitImage.uvRect = _uvRect;
                digitImage.enabled = true;
            }
            else
            {
                digitImage.enabled = false;
            }

            int_value = Mathf.FloorToInt((float)(int_value / 10));
            if (int_value == 0)
            {
                zero_disp_fin_flg = true;
            }
        }
    }
}
