/*
 * Static helpers that find a GameObject by name or take one directly, then set or add a
 * SpriteRenderer with a sprite, scale and sorting settings.
 */
using UnityEngine;

public class SpriteRendererFactory
{
    public static void setImageSpriteRenderer(string object_name, Sprite image)
    {
        // GameObject.Find returns only active objects, and null when none matches.
        GameObject go = GameObject.Find(object_name);
        setImageSpriteRenderer(go, image);
    }

    public static void setImageSpriteRenderer(GameObject go, Sprite image)
    {
        SpriteRenderer obj = go.GetComponent<SpriteRenderer>();
        obj.sprite = image;
        obj.sprite.name = image.name;
    }

    public static void setImageSpriteRenderer(string parent_name, string object_name, Texture2D tex, Rect rect, Vector2 pov)
    {
        GameObject parent = GameObject.Find(parent_name);
        setImageSpriteRenderer(parent, object_name, tex, rect, pov);
    }

    public static void setImageSpriteRenderer(GameObject parent, string object_name, Texture2D tex, Rect rect, Vector2 pov)
    {
        // Builds a sprite from the texture region; pov is the pivot relative to rect, where (0.5,
        // 0.5) centres it.
        Sprite sprite = Sprite.Create(tex, rect, pov);
        SpriteRenderer obj = Common.getChildComponent<SpriteRenderer>(parent, object_name);
        obj.sprite = sprite;
        obj.sprite.name = sprite.name;
    }

    public static SpriteRenderer addSpriteRenderer(GameObject go, Sprite sprite, Vector3 scale, string sorting_layer, int sorting_order)
    {
        SpriteRenderer sr = go.AddComponent<SpriteRenderer>();
        // Scale is applied to the transform, not the sprite, so callers stretch the whole object.
        go.transform.localScale = scale;
        sr.sprite = sprite;
        sr.sortingLayerName = sorting_layer;
        sr.sortingOrder = sorting_order;
        return sr;
    }
}
