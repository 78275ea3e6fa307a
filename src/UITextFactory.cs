/*
 * Static helpers that set the string, size or position of a UnityEngine.UI.Text on a scene object,
 * or attach a new outlined Text to one.
 */
using UnityEngine;
using UnityEngine.UI;

using GameLib;

/**
 * 各種オブジェクトを作成する
 */
public class UITextFactory {

	public UITextFactory () { }

	// 各種テキストの生成
	public static void setTextUI (GameObject parent, string obj_name, string label_text) {
		GameObject go = Common.getChildGameObject (parent, obj_name);
		setTextUI (go, label_text);
	}

	public static void setTextUI (GameObject go, string label_text) {
		// The target must already hold a Text component, because the GetComponent result is used
		// without a check.
		Text txt = go.GetComponent<UnityEngine.UI.Text>();
		txt.text = label_text;
	}

	// 座標あり
	public static void setTextUI (GameObject go, string label_text, Vector3 pos) {
		Text txt = go.GetComponent<UnityEngine.UI.Text>();
		txt.text = label_text;
		go.transform.localPosition = pos;
	}

	// サイズ＋座標あり
	public static void setTextUI (GameObject go, string label_text, Vector2 size, Vector3 pos) {
		// sizeDelta equals width and height only when both anchors coincide; with stretched
		// anchors it is an offset from the parent size.
		RectTransform rect_trans = go.GetComponent<RectTransform> ();
		rect_trans.sizeDelta = size;

		Text txt = go.GetComponent<UnityEngine.UI.Text>();
		txt.text = label_text;
		go.transform.localPosition = pos;
	}

	// 動的にComponentを追加する
	public static Text addText (GameObject go, string button_text, int font_size, Color text_color, Color outline_color, TextAnchor anchor=TextAnchor.MiddleCenter) {
		// New Text and Outline components are added on each call; button_text becomes the
		// displayed string.
		Text text_obj = go.AddComponent<Text>();
		Outline outline_obj = go.AddComponent<Outline>();

		// フォント
		text_obj.font = Common.DEFAULT_FONT;

		// 色
		text_obj.color = text_color;

		// start : anchor point
		text_obj.alignment = anchor;

		// 文章が領域をオーバーしたときの自動リサイズも無し
		text_obj.verticalOverflow = VerticalWrapMode.Overflow;

		// 横幅いっぱいで折り返さずに左右がはみ出たとき、文章は表示されないように変更
		//ゲームにおける注文表示テキストに使用（ウィンドウ外に余裕でずれて表示するため、対応済み）
		text_obj.horizontalOverflow = HorizontalWrapMode.Overflow;

		// 文章の大きさ
		text_obj.fontSize = font_size;

		// 文章
		text_obj.text = button_text;
		// The outline is drawn one unit right and one unit down, in outline_color.
		outline_obj.effectDistance = new Vector2 (1, -1);
		outline_obj.effectColor = outline_color;

		return text_obj;
	}
}
