/*
 * Each frame moves the green channel of the Outline effect color by _step, reversing direction
 * once green leaves the 0 to 1 range. It pauses while the Image or the Outline is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アウトラインの色を変化させるスクリプトです。
/// インスペクタ上で速度を設定できます。
/// </summary>
public class BlinkerOutline : MonoBehaviour
{
    private GameObject _start;

    [SerializeField]
    private float _step = 0.05f;

    // Use this for initialization
    void Start()
    {
        _start = this.gameObject;

    }

    // Update is called once per frame
    void Update()
    {
        if (_start.GetComponent<Image>().enabled == false ||
            _start.GetComponent<Outline>().enabled == false)
        {
            return;
        }

        Color color = _start.GetComponent<Outline>().effectColor;
		float green = color.g;
        // Example: green at 0.98 becomes 1.03, and the next frame's check flips the step, so green
        // overshoots by up to one step at each end.
        if (green < 0 || green > 1)
        {
            _step = _step * -1;
        }

		_start.GetComponent<Outline>().effectColor = new Color(color.r, green + _step, color.b, color.a);


    }
}
