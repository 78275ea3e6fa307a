using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 透明度を変化させるスクリプトです。
/// インスペクタ上で速度を設定できます。
/// </summary>
public class BlinkerText : MonoBehaviour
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
        Color color = _start.GetComponent<Text>().color;
        float a = color.a;
        // The alpha overshoots 0..1 by one step before reversing. Speed depends on frame rate.
        if (a < 0 || a > 1)
        {
            _step = _step * -1;
        }

        _start.GetComponent<Text>().color = new Color(color.r, color.g, color.b, a + _step) ;

    }
}
