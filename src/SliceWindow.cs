/*
 * Builds a nine-slice window from sprites indexed 0 to 8 in rows of three, top-left to
 * bottom-right. It makes either world-space SpriteRenderers or UI Images, and it uses Images when
 * a UI creator sets _uiFlg first. The first sprite's size sets the cell size and the requested
 * rect is floored to whole cells. The four corner cells are placed one by one, while each edge and
 * the centre is one stretched piece. Cut-in creators also enable startCutInAnim, which grows the
 * window vertically, waits, fades it through the CanvasGroup and then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class SliceWindow : MonoBehaviour
{
    private Transform _sliceParent = null;
    private CanvasGroup _group;
    private float sprite_width;
    private float sprite_height;
    private int _windowWidth;
    private int _windowHeight;
    /// <summary>
    /// Must be set before createSliceWindow runs; it chooses Image over SpriteRenderer, adds
    /// RectTransforms and skips the 0.01 scaling.
    /// </summary>
    private bool _uiFlg = false;

    private bool _cutInFlg = false;
    /// <summary>
    /// Starting scale for the cut-in: full width, 5% height.
    /// </summary>
    private Vector3 _cutInBaseScale = new Vector3(1f, 0.05f, 1f);

    // Use this for initialization
    void Start()
    {
        _group = GetComponent<CanvasGroup>();
        _group.alpha = 1;

        transform.tag = "UI";
    }

    public void createSliceWindow(List<Sprite> sprite_list, Rect rect)
    {
        createSliceWindow(sprite_list, rect, Color.white);
    }

    public void createSliceWindow(List<Sprite> sprite_list, Rect rect, Color color)
    {
        GameObject sliceParentObj = GameObjectFactory.create("SliceGroup", "UI", (int)Layer.UI, this.transform);
        _sliceParent = sliceParentObj.transform;

        if (_uiFlg)
        {
            _sliceParent = Common.addComponent<RectTransform>(_sliceParent.gameObject);
            (_sliceParent as RectTransform).sizeDelta = rect.size;

            Common.addComponent<RectTransform>(this.transform.gameObject).sizeDelta = rect.size;
        }

        // The cells are laid out around the local origin, so rect.position becomes the window
        // centre.
        transform.position = rect.position;

        sprite_width = sprite_list[0].rect.width;
        sprite_height = sprite_list[0].rect.height;

        // 表示ウィンドウの総数
        int row = (int)Mathf.Floor(rect.width / sprite_width);
        // row counts cells across and column cells down, both floored; with a 100x60 rect and
        // 20x20 sprites, row is 5, column is 3 and the window is 100x60.
        int column = (int)Mathf.Floor(rect.height / sprite_height);

        // ウィンドウの幅と高さ
        _windowWidth = (int)Mathf.Floor(sprite_width * row);
        _windowHeight = (int)Mathf.Floor(sprite_height * column);

        int j = 0;  // x方向
        int k = 0;  // y方向

        byte n = 0;

        Vector2 base_pos = Vector2.zero;

        // Offset to the top-left cell centre so the grid is centred: in the example x =
        // -floor(4*10) = -40 and y = floor(2*10) = 20.
        base_pos.x -= Mathf.Floor((row - 1) * (sprite_width * 0.5f));
        base_pos.y += Mathf.Floor((column - 1) * (sprite_height * 0.5f));

        // Outside UI mode pixel sizes and offsets are scaled by 0.01, so the example step of 20
        // becomes 0.2 and the start (-0.4, 0.2).
        if (!_uiFlg)
        {
            sprite_width *= 0.01f;
            sprite_height *= 0.01f;
            base_pos *= 0.01f;
        }

        Vector2 basePos = base_pos;

        GameObject obj = null;
        // Walks every cell row by row, j across and k down, but creates objects only for corner
        // cells; the sprite index is 3*y + x, giving 0, 2, 6 and 8 for the four corners.
        while (true)
        {
            // 左上：0、上辺：1、右上：2
            byte x = 0;

            if (j == 0)
            {
                x = 0;
            }
            else if (j >= row - 1)
            {
                x = 2;
            }
            else
            {
                x = 1;
            }

            // 左辺：0、中央：1、右辺：2
            byte y = 0;

            if (k == 0)
            {
                y = 0;
                n = (byte)(0 + x);
            }
            else if (k >= column - 1)
            {
                y = 2;
                n = (byte)(6 + x);
            }
            else
            {
                y = 1;
                n = (byte)(3 + x);
            }

            if (x != 1 && y != 1)
            {
                obj = GameObjectFactory.create("slice", "UI", (int)Layer.UI, _sliceParent);
                if (!_uiFlg)
                {
                    SpriteRendererFactory.addSpriteRenderer(obj, sprite_list[n], new Vector3(1f, 1f, 1f), "UI", 0);
                }
                else
                {
                    Image image = UIImageFactory.addImage(obj, sprite_list[n], new Vector3(1f, 1f, 1f), false);
                    image.color = color;
                }

                obj.transform.localPosition = base_pos;
            }

            j++;

            base_pos.x += sprite_width;

            // x方向のwindowの数に達したら、改行する。
            if (j >= row)
            {
                // At a row end x returns to the first column and y steps down one cell; j is reset
                // only while rows remain, so the check below ends the loop once k reaches column.
                k += 1;

                base_pos.x = basePos.x;
                base_pos.y -= sprite_height;

                // 表示する列数に達していなかったら、xを初期化する
                if (k < column)
                {
                    j = 0;
                }
            }

            // 表示する列数に達したら、処理を終了する。
            if (k >= column)
            {
                break;
            }
        }

        // Top and bottom edges use sprites 1 and 7 as single pieces stretched row-2 times; pivot x
        // 0 anchors their left end half a cell right of the first corner centre, so in the example
        // they span x -30 to 30.
        if (row - 2 >= 1)
        {
            base_pos = basePos;
            base_pos.x += 0.5f * sprite_width;

            createSliceWindowScalableParts(sprite_list, 1, base_pos, new Vector2(0.0f, 0.5f), new Vector3((float)(row - 2), 1f, 1f), color);

            base_pos = basePos;
            base_pos.x += 0.5f * sprite_width;
            base_pos.y -= sprite_height * (column - 1);

            createSliceWindowScalableParts(sprite_list, 7, base_pos, new Vector2(0.0f, 0.5f), new Vector3((float)(row - 2), 1f, 1f), color);
        }

        // Left and right edges use sprites 3 and 5 stretched column-2 times down from half a cell
        // below the corner centre, with pivot y 1 anchoring their top.
        if (column - 2 >= 1)
        {
            base_pos = basePos;
            base_pos.y -= 0.5f * sprite_height;

            createSliceWindowScalableParts(sprite_list, 3, base_pos, new Vector2(0.5f, 1f), new Vector3(1f, (float)(column - 2), 1f), color);

            base_pos = basePos;
            base_pos.x += sprite_width * (row - 1);
            base_pos.y -= 0.5f * sprite_height;

            createSliceWindowScalableParts(sprite_list, 5, base_pos, new Vector2(0.5f, 1f), new Vector3(1f, (float)(column - 2), 1f), color);
        }

        // 中は一つのスプライトで。
        if (row - 2 >= 1 && column - 2 >= 1)
        {
            // The centre, sprite 4, starts at the inner top-left point with pivot (0, 1), so in
            // the example it covers 3 by 1 cells from (-30, 10).
            base_pos = basePos;
            base_pos.x += 0.5f * sprite_width;
            base_pos.y -= 0.5f * sprite_height;

            createSliceWindowScalableParts(sprite_list, 4, base_pos, new Vector2(0f, 1f), new Vector3(row - 2, column - 2, 1), color);
        }
    }

    /// <summary>
    /// Creates one stretched piece: the scale is applied to the new object's transform, so a scale
    /// of 3 covers three cells, and the pivot is then set through its RectTransform.
    /// </summary>
    public void createSliceWindowScalableParts(List<Sprite> sprite_list, int slice_no, Vector2 pos, Vector2 piv, Vector3 scale, Color color)
    {
        GameObject obj = GameObjectFactory.create("slice", "UI", (int)Layer.UI, _sliceParent);

        if(!_uiFlg)
        {
            SpriteRendererFactory.addSpriteRenderer(obj, sprite_list[slice_no], scale, "UI", 0);
        }
        else
        {
            Image image = UIImageFactory.addImage(obj, sprite_list[slice_no], scale, false);
            image.color = color;
        }

        obj.transform.localPosition = pos;

        RectTransform rect = obj.GetComponent<RectTransform>();
        rect.pivot = piv;
    }

    public void createSliceWindowUI(List<Sprite> sprite_list, Rect rect)
    {
        createSliceWindowUI(sprite_list, rect, Color.white);
    }

    public void createSliceWindowUI(List<Sprite> sprite_list, Rect rect, Color color)
    {
        // Sets the flag before building so the UI branch is taken throughout.
        _uiFlg = true;
        createSliceWindow(sprite_list, rect, color);
    }

    // カットイン用
    public void createSliceCutInWindow(List<Sprite> sprite_list, Rect rect, Color color)
    {
        createSliceWindow(sprite_list, rect, color);
        _cutInFlg = true;
    }

    // カットイン用
    public void createSliceCutInWindowUI(List<Sprite> sprite_list, Rect rect, Color color)
    {
        _uiFlg = true;  // UI判定のフラグを立てて
        _cutInFlg = true;
        // Both flags are already set, so the build runs in UI mode.
        createSliceCutInWindow(sprite_list, rect, color);
    }

    // カットイン用
    public void startCutInAnim(float wait_time, UnityEngine.Events.UnityAction end_action = null)
    {
        // Only windows built by a cut-in creator animate; others ignore the call.
        if(!_cutInFlg)
        {
            return;
        }

        transform.localScale = _cutInBaseScale;
        StartCoroutine(CutInAnim(wait_time, end_action));
    }

    private IEnumerator CutInAnim(float wait_time, UnityEngine.Events.UnityAction end_action = null)
    {
        Vector3 scale = this.transform.localScale;

        float scale_rate = 1.003f;
        // Height grows by a factor that itself rises 1.75 times per frame: from 0.05 it goes to
        // about 0.050, 0.088, 0.270 and then past 1, where it is clamped, so the opening takes
        // four frames.
        while(scale.y < 1f)
        {
            yield return null;
            scale.y *= scale_rate;
            scale_rate *= 1.75f;
            if (scale.y > 1f)
                scale.y = 1f;
            this.transform.localScale = scale;
        }

        yield return new WaitForSeconds(wait_time);

        float alpha = _group.alpha;

        // Fades alpha by 0.2 per frame, clamped at 0, so a fully opaque window fades in five
        // frames.
        while (alpha > 0)
        {
            alpha -= 0.2f;
            if (alpha < 0f)
            {
                alpha = 0f;
            }
            _group.alpha = alpha;
            yield return null;
        }

        // The callback runs before the object is deactivated and destroyed.
        if(null != end_action)
        {
            end_action();
        }

        gameObject.SetActive(false);
        DestroyObject(gameObject);
    }

    public void createWindowText(string text, int font_size, TextAnchor anchor, Color font_color, Font font)
    {
        // Text is added only to UI windows.
        if(!_uiFlg)
        {
            return;
        }

        GameObject obj = GameObjectFactory.create("WindowText", "UI", (int)Layer.UI, this.transform);
        Text ui_text = Common.addComponent<Text>(obj);
        ui_text.color = font_color;
        ui_text.font = font;
        ui_text.fontSize = font_size;
        // The text box is 80% of the floored window size, such as 80x48 for a 100x60 window.
        ui_text.rectTransform.sizeDelta = new Vector2(_windowWidth * 0.8f, _windowHeight * 0.8f);
        ui_text.lineSpacing = 0.9f;
        ui_text.alignment = anchor;
        ui_text.supportRichText = true;
        ui_text.horizontalOverflow = HorizontalWrapMode.Overflow;   // 水平方向にはみ出る
        ui_text.verticalOverflow = VerticalWrapMode.Overflow;       // 垂直方向－っ－

        ui_text.text = text;
    }
}
