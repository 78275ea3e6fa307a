/*
 * Builds GameObjects and uGUI elements in code: empty objects, RectTransform objects, prefab
 * copies from Resources, Text labels and Images. Each builder sets tag and layer and applies local
 * position and scale after parenting, so the given values are relative to the parent. The short
 * overloads fill in defaults and pass on to longer ones: zero position, unit scale, white colour
 * and a centred pivot.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameObjectFactory
{
    public static GameObject create(string obj_name, string tag, int layer, Transform parent = null)
    {
        GameObject obj = new GameObject(obj_name);
        if (parent != null)
            obj.transform.SetParent(parent);
        // Set after SetParent, so the object sits at the parent's origin whatever its world
        // position was.
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.tag = tag;
        obj.layer = layer;
        return obj;
    }

    public static GameObject createFromTransform(string obj_name, string tag, int layer, Vector3 pos, Vector3 scale, Transform parent = null)
    {
        GameObject obj = new GameObject(obj_name);
        if (parent != null)
            obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.transform.localScale = scale;
        obj.tag = tag;
        obj.layer = layer;
        return obj;
    }

    public static GameObject createUI(string obj_name, string tag, int layer, Transform parent = null)
    {
        GameObject obj = new GameObject(obj_name);
        // Replaces the plain Transform with a RectTransform before parenting.
        obj.AddComponent<RectTransform>();
        if (parent != null)
            obj.transform.SetParent(parent);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.tag = tag;
        obj.layer = layer;
        return obj;
    }

    public static GameObject[] createFromPrefab(string prefab_name, string name, int creat_num, string tag, int layer, Transform parent)
    {
        return createFromPrefab(prefab_name, name, creat_num, tag, layer, parent, Vector3.zero);
    }

    public static GameObject[] createFromPrefab(string prefab_name, string name, int creat_num, string tag, int layer, Transform parent, Vector3 pos)
    {
        return createFromPrefab(prefab_name, name, creat_num, tag, layer, parent, pos, Vector3.one);
    }

    public static GameObject[] createFromPrefab(string prefab_name, string name, int creat_num, string tag, int layer, Transform parent, Vector3 pos, Vector3 scale)
    {
        // Loads from a Prefabs folder under Resources; each copy is named name plus
        // Common.fillZero(i, 3) for i from 0, and a count of 0 gives an empty array.
        GameObject origin = (GameObject)Resources.Load("Prefabs/" + prefab_name);
        GameObject[] instances = new GameObject[creat_num];

        for (int i = 0; i < creat_num; ++i)
        {
            // Instantiated at the world origin, then reparented and given local position and
            // scale, so every copy shares pos and scale.
            instances[i] = (GameObject)GameObject.Instantiate(origin, Vector3.zero, Quaternion.identity);
            instances[i].name = name + Common.fillZero(i, 3);
            instances[i].transform.SetParent(parent);
            instances[i].transform.localPosition = pos;
            instances[i].transform.localScale = scale;
        }

        return instances;
    }

    public static GameObject createGameObjectUIText(string obj_name, string tag, int layer, string label_text, Vector2 label_size, int font_size,
                                                    TextAnchor text_anchor, Color text_color, Vector3 pos, Vector2 piv, Vector3 scale, Transform parent = null)
    {
        GameObject obj = GameObjectFactory.create(obj_name, tag, layer, parent);
        // create has already parented the object and set its transform; after the RectTransform
        // and Text are added these are applied again with pos and scale.
        RectTransform rect = obj.AddComponent<RectTransform>();
        Text text = obj.AddComponent<Text>();
        rect.sizeDelta = label_size;
        rect.pivot = piv;
        text.font = Common.DEFAULT_FONT;
        text.color = text_color;
        text.alignment = text_anchor;
        text.fontSize = font_size;
        // Tightens lines to 0.7 of the font's normal spacing.
        text.lineSpacing = 0.7f;
        text.text = label_text;
        if (parent != null)
            obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.transform.localScale = scale;
        obj.tag = tag;
        obj.layer = layer;

        return obj;
    }

    public static GameObject createGameObjectUIText(string obj_name, string tag, int layer, string label_text, Vector2 label_size, int font_size,
                                                    TextAnchor text_anchor, Color text_color, Vector3 pos, Vector2 piv, Vector3 scale, Color outline_color, Transform parent = null)
    {
        GameObject obj = GameObjectFactory.createGameObjectUIText(obj_name, tag, layer, label_text, label_size, font_size, text_anchor, text_color, pos, piv, scale, parent);
        Outline outline = obj.AddComponent<Outline>();
        // Offsets the outline one unit right and one unit down.
        outline.effectDistance = new Vector2(1, -1);
        outline.effectColor = outline_color;

        return obj;
    }

    public static GameObject createGameObjectUIImage(string obj_name, string tag, int layer, Sprite sprite, bool raycast = false, Transform parent = null)
    {
        // Defaults: white, centred pivot, unit scale, at the parent's origin.
        return createGameObjectUIImage(obj_name, tag, layer, sprite, Color.white, Vector3.zero, new Vector2(0.5f, 0.5f), Vector3.one, raycast, parent);
    }

    public static GameObject createGameObjectUIImage(string obj_name, string tag, int layer, Sprite sprite, Vector3 pos, Vector3 scale, bool raycast = false, Transform parent = null)
    {
        return createGameObjectUIImage(obj_name, tag, layer, sprite, Color.white, pos, new Vector2(0.5f, 0.5f), scale, raycast, parent);
    }

    public static GameObject createGameObjectUIImage(string obj_name, string tag, int layer, Sprite sprite, Vector2 size, Color color, Vector3 pos, Vector2 piv,
                                                    Vector3 scale, bool raycast = false, Transform parent = null)
    {
        GameObject obj = createGameObjectUIImage(obj_name, tag, layer, sprite, color, pos, piv, scale, raycast, parent);
        RectTransform rect = obj.GetComponent<RectTransform>();
        // Set after SetNativeSize in the called overload, so the given size replaces the sprite's
        // pixel size.
        rect.sizeDelta = size;
        return obj;
    }

    public static GameObject createGameObjectUIImage(string obj_name, string tag, int layer, Sprite sprite, Color color, Vector3 pos, Vector2 piv,
                                                    Vector3 scale, bool raycast = false, Transform parent = null)
    {
        GameObject obj = GameObjectFactory.create(obj_name, tag, layer, parent);
        RectTransform rect = obj.AddComponent<RectTransform>();
        rect.pivot = piv;
        Image image = obj.AddComponent<Image>();
        image.sprite = sprite;
        image.color = color;
        // raycastTarget defaults to false, so these images take no pointer events unless asked.
        image.raycastTarget = raycast;
        // Sizes the rect to the sprite's pixel size before any explicit size is applied.
        image.SetNativeSize();
        if (parent != null)
            obj.transform.SetParent(parent);
        obj.transform.localPosition = pos;
        obj.transform.localScale = scale;
        obj.tag = tag;
        obj.layer = layer;
        return obj;
    }
}
