/*
 * Builds windows from a list of sprites on a SliceWindow prefab and puts buttons or a timed cut-in
 * on them. Each builder instantiates the given prefab or, when null, loads Prefabs/SliceWindow
 * from Resources, sets tag and layer, has the SliceWindow component build its parts from the
 * sprites, and only then parents the result and sets its transform. Every createButton overload
 * funnels into the text variant of create and places a button from UIButtonFactory inside the
 * window. The prefab must carry SliceWindow and RectTransform components, plus CanvasGroup for
 * buttons.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Events;
using System.Collections.Generic;

/**
 * 各種オブジェクトを作成する
 */
public class UISliceWindowFactory {
	public UISliceWindowFactory () {
	}

	// シンプル ウィンドウの作成（座標とサイズのみ）
	public static GameObject create (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, GameObject slice_window_prefab=null) {
		// クローンを生成する
		GameObject prefab = slice_window_prefab;

		// A Resources.Load path is relative to a Resources folder; if nothing is found there the
		// cast yields null and Instantiate then fails.
		if (slice_window_prefab == null) { prefab = (GameObject) Resources.Load ("Prefabs/SliceWindow"); }


		// The clone starts at world origin with no rotation and no parent; placement waits until
		// its parts are built.
		GameObject window = (GameObject) GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity);
		window.tag = tag;
		window.layer = layer;

		// The rect is built from Vector3.one, which converts to the position (1,1), plus the size;
		// size (300,120) gives a rect at (1,1), 300 wide and 120 high, for createSliceWindowUI.
		SliceWindow sw = window.GetComponent<SliceWindow> ();

		// サイズ
		Rect rect = new Rect (Vector3.one, size);

		// 各パーツを作って追加
		sw.createSliceWindowUI (window_sprite, rect, window_color);

		// 座標を設定(追加前に設定しないと親コンポーネントからの値を継承してしまい、中央によってしまう)
		window.transform.SetParent (parent);
		// SetParent keeps the world position by default, leaving local values adjusted to the new
		// parent, so local scale and position are assigned explicitly afterwards.
		window.transform.localScale = Vector3.one;

		// pos
		window.transform.localPosition = pos;
		// scale
		window.transform.localScale = scale;

		// アンカー
		RectTransform rect_tranform = window.GetComponent<RectTransform> ();
		// anchor_min and anchor_max are normalized to the parent rect, from (0,0) bottom-left to
		// (1,1) top-right, while pivot is normalized to the window itself.
		rect_tranform.anchorMin = anchor_min;
		rect_tranform.anchorMax = anchor_max;
		rect_tranform.pivot = pivot;

		// テキスト
		sw.createWindowText (window_text, font_size, text_anchor, text_color, Common.DEFAULT_FONT);
		// The label always uses Common.DEFAULT_FONT; the returned object is the window root.
		return window;
	}

	// ウィンドウサイズの設定
	// 座標とサイズのみ
	public static GameObject create (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, GameObject slice_window_prefab=null) {
		// クローンを生成する
		GameObject prefab = slice_window_prefab;

		if (slice_window_prefab == null) { prefab = (GameObject) Resources.Load ("Prefabs/SliceWindow"); }

		// Same steps as the text variant except createWindowText, so this window carries no label.
		GameObject window = (GameObject) GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity);
		window.tag = tag;
		window.layer = layer;

		SliceWindow sw = window.GetComponent<SliceWindow> ();

		// サイズ
		Rect rect = new Rect (Vector3.one, size);

		// 各パーツを作って追加
		sw.createSliceWindowUI (window_sprite, rect, window_color);

		// 座標を設定(追加前に設定しないと親コンポーネントからの値を継承してしまい、中央によってしまう)
		window.transform.SetParent (parent);
		window.transform.localScale = Vector3.one;

		// pos
		window.transform.localPosition = pos;
		// scale
		window.transform.localScale = scale;

		// アンカー
		RectTransform rect_tranform = window.GetComponent<RectTransform> ();
		rect_tranform.anchorMin = anchor_min;
		rect_tranform.anchorMax = anchor_max;
		rect_tranform.pivot = pivot;

		// テキストは想定していないのでセットしない
		return window;
	}

	// ボタンの作成
	public static Button createButton (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, 
		string button_obj_name, Sprite button_sprite, UnityAction action) {

		// Defaults the button tint to Color.white and forwards every other argument unchanged.
		return UISliceWindowFactory.createButton (window_sprite, tag, layer, size, window_text, 
			font_size, text_anchor, text_color, 
			window_color, pos, 
			anchor_min, anchor_max, pivot, scale, parent, 
			button_obj_name, button_sprite, 
			Color.white, action);
	}

	// ボタンの作成
	// button_color：ボタンの色
	public static Button createButton (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, 
		string button_obj_name, Sprite button_sprite, Color button_color, UnityAction action) {

		// No prefab argument is passed here, so buttons always use the Resources prefab even
		// though create accepts a custom one.
		GameObject window = UISliceWindowFactory.create (
			window_sprite, tag, layer, size, window_text, 
			font_size, text_anchor, text_color, 
			window_color, pos, 
			anchor_min, anchor_max, pivot, 
			scale, parent);

		// ブロック可能に
		CanvasGroup groupCompo = window.GetComponent<CanvasGroup>();
		// blocksRaycasts on the window's CanvasGroup lets the window take pointer hits, so taps on
		// its area stop there.
		groupCompo.blocksRaycasts = true;

		// 親座標(Window)からの相対的な pos を使用することになる
		// このタイミングで使用している座標は親(window)から見てのローカル座標(子なので)
		Button button = UIButtonFactory.create (
			button_obj_name, 
			tag, layer, 
			button_sprite, 
			button_color, 
			string.Empty, 0, TextAnchor.MiddleCenter, Color.white, Color.black, new Vector3(0, 0, 0), Vector3.one, 
			true, window.transform, action);

		// Only the Button is returned; the window above was handed over as its parent transform,
		// with the button at local (0,0,0) and no text of its own.
		return button;
	}


	// ボタンの作成（アクションのみ）
	public static Button createButton (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, 
		string button_obj_name, Sprite button_sprite, UnityAction<int> action, int action_value) {

		// Int-action variant: defaults the button tint to Color.white and forwards action with
		// action_value.
		return UISliceWindowFactory.createButton(window_sprite, tag, layer, size, window_text, 
			font_size, text_anchor, text_color, 
			window_color, pos, 
			anchor_min, anchor_max, pivot, scale, parent, 
			button_obj_name, button_sprite, Color.white, action, action_value);
	}

	// ボタンの作成（アクションのみ）
	// button_color：ボタンの色
	public static Button createButton (
		List<Sprite> window_sprite, string tag, int layer, Vector2 size, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, Vector3 pos, 
		Vector2 anchor_min, Vector2 anchor_max, Vector2 pivot, Vector3 scale, Transform parent, 
		string button_obj_name, Sprite button_sprite, Color button_color, UnityAction<int> action, int action_value) {

		GameObject window = UISliceWindowFactory.create (
			window_sprite, tag, layer, size, window_text, 
			font_size, text_anchor, text_color, 
			window_color, pos, 
			anchor_min, anchor_max, pivot, 
			scale, parent);

		// ブロック可能に
		CanvasGroup groupCompo = window.GetComponent<CanvasGroup>();
		groupCompo.blocksRaycasts = true;

		// 親座標(Window)からの相対的な pos を使用することになる
		// このタイミングで使用している座標は親(window)から見てのローカル座標(子なので)
		Button button = UIButtonFactory.create (
			button_obj_name, 
			tag, layer, 
			button_sprite,
			button_color,
			string.Empty, 0, TextAnchor.MiddleCenter, Color.white, Color.black, new Vector3(0, 0, 0), Vector3.one, true, window.transform, 
			action, action_value);

		// Differs from the UnityAction overload only in handing action and action_value to the
		// matching UIButtonFactory.create.
		return button;
	}

	/**
	 * カットイン表示
	 * window_col.a が最終的な透明度となるので、カットイン開始時の透明度は必ず0にしておく
	 * */
	public static void createSliceCutInWindow (
		List<Sprite> window_sprite, string tag, int layer, 
		string window_text, int font_size, TextAnchor text_anchor, Color text_color, 
		Color window_color, float disp_time, 
		Transform parent, UnityAction end_action = null, GameObject slice_window_prefab=null) {
		// クローンを生成する
		GameObject prefab = slice_window_prefab;

		// Same prefab fallback as create, but the window size is fixed at 380 by 80 from the
		// origin instead of coming from a parameter.
		if (slice_window_prefab == null) { prefab = (GameObject) Resources.Load ("Prefabs/SliceWindow"); }


		GameObject window = (GameObject) GameObject.Instantiate (prefab, Vector3.zero, Quaternion.identity);
		window.tag = tag;
		window.layer = layer;

		SliceWindow sw = window.GetComponent<SliceWindow> ();

		// サイズ
		Rect rect = new Rect (Vector3.zero, new Vector2(380,80));

		// 各パーツを作って追加
		sw.createSliceCutInWindowUI (window_sprite, rect, window_color);

		// 座標を設定(追加前に設定しないと親コンポーネントからの値を継承してしまい、中央によってしまう)
		Vector3 pos = Vector3.zero;
		// pos is the window's offset inside the parent, so the window sits at the parent's
		// origin.
		window.transform.SetParent (parent);

		// Zero local scale keeps the window from being drawn on arrival; startCutInAnim receives
		// disp_time and end_action, and since nothing is returned, end_action is the caller's only
		// hook after setup.
		window.transform.localScale = Vector3.zero;
		window.transform.localPosition = pos;

		// テキスト
		sw.createWindowText (window_text, font_size, text_anchor, text_color, Common.DEFAULT_FONT);

		// カットインを開始
		sw.startCutInAnim (disp_time, end_action);
	}
}
