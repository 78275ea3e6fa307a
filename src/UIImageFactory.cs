/*
 * Static helpers that put a sprite onto the UnityEngine.UI.Image of a scene object, optionally
 * setting color, transform and size, and return that Image. The name-based overloads resolve the
 * target with GameObject.Find or Common.getChildGameObject and pass it on with Color.white, so an
 * untinted image is the default. The Texture2D overloads first wrap the texture in a new Sprite
 * via Sprite.Create, while addImage attaches a fresh Image component instead. Overloads that read
 * the component need the target to already hold an Image, because the GetComponent result is used
 * without a check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageFactory{

	public UIImageFactory () { }

	// 各種イメージの生成
	public static Image setImageUI (string object_name, Sprite image) {
		// GameObject.Find searches active objects by name and yields null when none matches, which
		// then fails inside the core overload.
		GameObject go = GameObject.Find (object_name);
		return setImageUI (go, image, Color.white);
	}

	public static Image setImageUI (GameObject parent, string object_name, Sprite image) {
		GameObject go = Common.getChildGameObject (parent, object_name);
		return setImageUI (go, image, Color.white);
	}

	public static Image setImageUI (string parent_name, string object_name, Sprite image) {
		GameObject parent = GameObject.Find (parent_name);
		GameObject go = Common.getChildGameObject (parent, object_name);
		return setImageUI (go, image, Color.white);
	}

	// スケール情報なし
	public static Image setImageUI (GameObject go, Sprite image, bool native_size_flg=true) {
		return setImageUI (go, image, Color.white, native_size_flg);
	}

	// 色情報あり
	public static Image setImageUI (GameObject go, Sprite image, Color color, bool native_size_flg=true) {
		// With native_size_flg true, SetNativeSize resizes the RectTransform to the sprite's pixel
		// size, replacing whatever size the layout had.
		Image img = go.GetComponent<UnityEngine.UI.Image> ();
		img.color = color;
		img.sprite = image;
		img.sprite.name = image.name;
		if (native_size_flg) {
			img.SetNativeSize ();
		}
		return img;
	}

	// スケール情報あり
	public static Image setImageUI (GameObject go, Sprite image, Color color, Vector3 scale, bool native_size_flg=true) {
		Image img = go.GetComponent<UnityEngine.UI.Image> ();
		img.color = color;
		img.sprite = image;
		img.sprite.name = image.name;
		// Scale lives on the transform, so it multiplies the size from SetNativeSize rather than
		// being replaced by it; a 100x40 sprite at scale (0.5,0.5,1) shows as 50x20.
		go.transform.localScale = scale;

		if (native_size_flg) {
			img.SetNativeSize ();
		}
		return img;
	}

	// 座標＋スケール情報あり
	public static Image setImageUI (GameObject go, Sprite image, Color color, Vector3 pos, Vector3 scale, bool native_size_flg=true) {
		Image img = go.GetComponent<UnityEngine.UI.Image> ();
		img.color = color;
		img.sprite = image;
		img.sprite.name = image.name;
		go.transform.localPosition = pos;
		go.transform.localScale = scale;

		if (native_size_flg) {
			img.SetNativeSize ();
		}
		return img;
	}

	// サイズ情報あり
	public static Image setImageUI (GameObject go, Sprite image, Vector2 size, bool native_size_flg=true) {
		Image img = go.GetComponent<UnityEngine.UI.Image> ();
		RectTransform rect_trans = go.GetComponent<RectTransform> ();

		// With native_size_flg left at its default of true, the SetNativeSize below overwrites
		// this sizeDelta, so pass false to keep the given size; this overload also leaves the
		// color unchanged.
		rect_trans.sizeDelta = size;

		img.sprite = image;
		img.sprite.name = image.name;
		if (native_size_flg) {
			img.SetNativeSize ();
		}
		return img;
	}

	// Texture2Dからの作成
	public static Image setImageUI (GameObject go, Texture2D tex, Rect rect, Vector2 pov) {

		// Sprite作成
		Sprite sprite = Sprite.Create (tex, rect, pov);

		// The sprite is cut from rect, a region in texture pixels, with pov as a pivot normalized
		// to that region, so (0.5,0.5) centres it; a new Sprite is made on every call.
		Image img = go.GetComponent<UnityEngine.UI.Image>();
		img.sprite = sprite;
		img.sprite.name = sprite.name;
		img.SetNativeSize ();

		return img;
	}

	// Texture2Dからの作成
	public static Image setImageUI (GameObject go, Texture2D tex, Color color, Rect rect, Vector2 pov, Vector3 pos, Vector3 scale) {

		// Sprite作成
		Sprite sprite = Sprite.Create (tex, rect, pov);

		Image img = go.GetComponent<UnityEngine.UI.Image>();
		GameObject img_go = img.gameObject;

		img.sprite = sprite;
		img.color = color;
		img.sprite.name = sprite.name;
		img.SetNativeSize ();

		// Scale and position come after SetNativeSize, so the native pixel size stays the base
		// that the scale multiplies.
		img_go.transform.localScale = scale;
		img_go.transform.localPosition = pos;
		return img;
	}

	public static Image setImageUI (string parent_name, string object_name, Texture2D tex, Rect rect, Vector2 pov) {

		GameObject parent = GameObject.Find (parent_name);
		return setImageUI (parent, object_name, tex, rect, pov);
	}

	public static Image setImageUI (GameObject parent, string object_name, Texture2D tex, Rect rect, Vector2 pov) {
		// Sprite作成
		Sprite sprite = Sprite.Create (tex, rect, pov);
		// Here the Image is looked up directly as a component of the named child of parent.
		Image img = Common.getChildComponent<Image> (parent, object_name);

		img.sprite = sprite;
		img.sprite.name = sprite.name;
		img.SetNativeSize ();

		return img;
	}

	// 親子構造の場合
	public static Image setImageUI (GameObject parent, string object_name, Texture2D tex, Color color, Rect rect, Vector2 pov) {
		// Sprite作成
		Sprite sprite = Sprite.Create (tex, rect, pov);
		Image img = Common.getChildComponent<Image> (parent, object_name);

		img.sprite = sprite;
		img.color = color;

		img.sprite.name = sprite.name;
		img.SetNativeSize ();
		return img;
	}

	// 親子構造の場合
	public static Image setImageUI (GameObject parent, string object_name, Texture2D tex, Color color, Rect rect, Vector2 pov, Vector3 pos, Vector3 scale) {
		// Sprite作成
		Sprite sprite = Sprite.Create (tex, rect, pov);
		Image img = Common.getChildComponent<Image> (parent, object_name);
		GameObject img_go = img.gameObject;

		img.sprite = sprite;
		img.color = color;
		img.sprite.name = sprite.name;
		img.SetNativeSize ();

		img_go.transform.localScale = scale;
		img_go.transform.localPosition = pos;
		return img;
	}

	// 動的にComponentを追加する
	public static Image addImage (GameObject go, Sprite sprite, Vector3 scale, bool raycast=false) {
		Image img = go.AddComponent<Image> ();

		// 更新
		go.transform.localScale = scale;

		// スプライト
		img.sprite = sprite;

		// With raycast false, the default, this image does not catch pointer events, so clicks
		// pass to UI underneath.
		img.raycastTarget = raycast;
		img.SetNativeSize ();

		return img;
	}

}
