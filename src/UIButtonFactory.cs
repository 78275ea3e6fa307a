/*
 * Builds Unity UI buttons. Each one is a GameObject from GameObjectFactory with a RectTransform,
 * an optional Image and a Button, plus a child GameObject holding a Text and an optional Outline.
 * Every overload ends in the one that takes sprite_color and no action. Where a parameter is
 * absent, the overloads supply defaults: MiddleCenter alignment, Vector3.one scale, outline on,
 * and a white sprite tint. The action overloads build the button that way and then attach a
 * listener, either a plain UnityAction or a UnityAction<int> bound to a fixed value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// ボタン作成クラス(UI用)
/// </summary>
public class UIButtonFactory {
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UIButtonFactory()
	{
	}

	/// <summary>
	/// ボタン作成
	/// </summary>
	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Transform parent ) {
		return create( obj_name, tag, layer,
		              sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, Vector3.one,
		              true, parent );
	}

	/// <summary>
	/// Same as the overload above except that the caller chooses the scale.
	/// </summary>
	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
									Vector3 scale,
							 		Transform parent) {
		return create( obj_name, tag, layer,
		              sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, scale,
		              true, parent );
	}

	/// <summary>
	/// Fullest form without a tint; callers that need a coloured sprite go through the sprite_color
	/// overload below.
	/// </summary>
	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent ) {
		// A white tint leaves the sprite's own colours as they are, because Image multiplies the
		// sprite by its color.
		return create( obj_name, tag, layer, sprite, Color.white, button_text, font_size, text_anchor, text_color, outline_color, pos, scale, outline_flg, parent );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									Color sprite_color,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent ) {
		GameObject gameObject = GameObjectFactory.create( obj_name, tag, layer, parent );
		// Adding a RectTransform turns the object's Transform into a RectTransform; its sizeDelta
		// is read below to size the label.
		RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
		
		// Button用の画像処理
		if( sprite != null ) {
			Image buttonImage = gameObject.AddComponent<Image>();
			buttonImage.sprite = sprite;
			buttonImage.color = sprite_color;
			// SetNativeSize sets the rect to the sprite's pixel size, which the label size is then
			// derived from. Without a sprite, the rect keeps whatever size it had when the
			// RectTransform was added.
			buttonImage.SetNativeSize();
		}
		
		// ボタン
		Button ret = gameObject.AddComponent<Button>();

		// テキスト
		GameObject textObject = GameObjectFactory.create( obj_name + "Text", tag, layer, gameObject.transform );
		RectTransform textRectTransform = textObject.AddComponent<RectTransform>();
		Text text = textObject.AddComponent<Text>();
		// The label gets 78% of the button rect, rounded up on each axis: a 200×60 sprite gives
		// 156×46.8, which becomes 156×47.
		Vector2 sizeDelta = rectTransform.sizeDelta;
		sizeDelta *= 0.78f;
		sizeDelta.x = Mathf.CeilToInt( sizeDelta.x );
		sizeDelta.y = Mathf.CeilToInt( sizeDelta.y );
		textRectTransform.sizeDelta = sizeDelta;
		text.font = Common.DEFAULT_FONT;
		text.color = text_color;
		text.alignment = text_anchor;
		text.fontSize = font_size;
		// Line spacing below 1 packs the lines of a multi-line label closer together.
		text.lineSpacing = 0.7f;
		// Overflow on both axes lets long or multi-line text draw past the 78% rect instead of
		// wrapping or being cut off.
		text.horizontalOverflow = HorizontalWrapMode.Overflow;
		text.verticalOverflow = VerticalWrapMode.Overflow;
		text.text = button_text;

		// アウトライン
		if( outline_flg ) {
			// The Outline is on the label object, so it outlines the text, not the button image.
			Outline outline = textObject.AddComponent<Outline>();
			outline.effectColor = outline_color;
		}

		// Position and scale are local values relative to parent. Scale does not change sizeDelta,
		// so the label keeps its 78% ratio at any scale.
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = scale;

		// The Button component is returned; the root object is its gameObject, and the label is
		// that object's child.
		return ret;
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Transform parent,
							 		UnityAction action ) {
		// Forwarding chain: this overload fills alignment, scale and outline, the next one fills
		// the white tint, and the last one builds the button and adds the listener.
		return create( obj_name, tag, layer, sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, Vector3.one, true, parent, action );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
									Vector3 scale,
							 		Transform parent,
							 		UnityAction action) {
		return create( obj_name, tag, layer, sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, scale, true, parent, action );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent,
							 		UnityAction action ) {
		return create( obj_name, tag, layer, sprite, Color.white, button_text, font_size, text_anchor, text_color, outline_color, pos, scale, outline_flg, parent, action );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									Color sprite_color,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent,
							 		UnityAction action ) {
		Button button = create( obj_name, tag, layer, sprite, sprite_color, button_text, font_size, text_anchor, text_color, outline_color, pos, scale, outline_flg, parent );
		// A null action gives a button with no listener added here. The lambda calls action when
		// the button is clicked, not when it is created.
		if( action != null ) button.onClick.AddListener(() => { action(); });
		return button;
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Transform parent,
							 		UnityAction<int> action,
							 		int action_value ) {
		// Same defaults as the plain-action overloads, with action_value passed through unchanged.
		return create( obj_name, tag, layer, sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, Vector3.one, true, parent, action, action_value );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
									Vector3 scale,
							 		Transform parent,
							 		UnityAction<int> action,
							 		int action_value ) {
		return create( obj_name, tag, layer, sprite, button_text, font_size, TextAnchor.MiddleCenter, text_color, outline_color, pos, scale, true, parent, action, action_value );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent,
							 		UnityAction<int> action,
							 		int action_value ) {
		// Adds the white tint and forwards to the overload that builds the button and binds
		// action_value.
		return create( obj_name, tag, layer, sprite, Color.white, button_text, font_size, text_anchor, text_color, outline_color, pos, scale, outline_flg, parent, action, action_value );
	}

	public static Button create(	string obj_name,
	                         		string tag,
	                         		int layer,
	                         		Sprite sprite,
									Color sprite_color,
									string button_text,
	                         		int font_size,
									TextAnchor text_anchor,
									Color text_color,
	                         		Color outline_color,
	                         		Vector3 pos,
							 		Vector3 scale,
	                         		bool outline_flg,
	                         		Transform parent,
							 		UnityAction<int> action,
							 		int action_value ) {
		Button button = create( obj_name, tag, layer, sprite, sprite_color, button_text, font_size, text_anchor, text_color, outline_color, pos, scale, outline_flg, parent );
		// The lambda captures this call's action_value, so each click passes the same number.
		// Buttons built in a loop with 0, 1 and 2 each report their own value.
		if( action != null ) button.onClick.AddListener(() => { action( action_value ); });
		return button;
	}
}
