using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers the game uses on GameObjects: sorting layer and layer of a whole hierarchy, colliders,
/// tweened moves at a speed and world corners.
/// </summary>
public static class GameObjectExtensions
{
    public static void ChangeSortingLayer(this GameObject gameObject, string sortingLayerName)
    {
        foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
        {
            renderer.sortingLayerName = sortingLayerName;
        }
    }

    public static string GetSortingLayer(this GameObject gameObject)
    {
        Renderer renderer = gameObject.GetComponentInChildren<Renderer>(true);
        return renderer != null ? renderer.sortingLayerName : "Default";
    }

    public static void ChangeLayer(this GameObject gameObject, string layerName)
    {
        int layer = LayerMask.NameToLayer(layerName);
        foreach (Transform t in gameObject.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = layer;
        }
    }

    public static void RemoveColliders(this GameObject gameObject)
    {
        foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>(true))
        {
            Object.Destroy(collider);
        }
        foreach (Collider2D collider in gameObject.GetComponentsInChildren<Collider2D>(true))
        {
            Object.Destroy(collider);
        }
    }

    /// <summary>Moves the object to target at speed units per second.</summary>
    public static LTDescr Move(this GameObject gameObject, Vector3 target, float speed)
    {
        float time;
        return gameObject.Move(target, speed, out time);
    }

    public static LTDescr Move(this GameObject gameObject, Vector3 target, float speed, out float time)
    {
        time = speed > 0f ? Vector3.Distance(gameObject.transform.position, target) / speed : 0f;
        return LeanTween.move(gameObject, target, time);
    }

    /// <summary>
    /// The four world corners (bottom-left, top-left, top-right, bottom-right) of the object's
    /// RectTransform, or else of its renderers' or colliders' bounds.
    /// </summary>
    public static Vector3[] GetWorldCorners(this GameObject gameObject)
    {
        var corners = new Vector3[4];
        var rectTransform = gameObject.transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.GetWorldCorners(corners);
            return corners;
        }

        Bounds bounds = new Bounds(gameObject.transform.position, Vector3.zero);
        Renderer renderer = gameObject.GetComponentInChildren<Renderer>();
        Collider2D collider2D = gameObject.GetComponentInChildren<Collider2D>();
        if (renderer != null)
        {
            bounds = renderer.bounds;
        }
        else if (collider2D != null)
        {
            bounds = collider2D.bounds;
        }
        Vector3 min = bounds.min;
        Vector3 max = bounds.max;
        corners[0] = new Vector3(min.x, min.y, min.z);
        corners[1] = new Vector3(min.x, max.y, min.z);
        corners[2] = new Vector3(max.x, max.y, min.z);
        corners[3] = new Vector3(max.x, min.y, min.z);
        return corners;
    }
}

public static class TransformExt
{
    public static IEnumerable<Transform> GetChildren(this Transform transform)
    {
        var children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            children.Add(transform.GetChild(i));
        }
        return children;
    }

    public static void DestroyChildren(this Transform transform)
    {
        foreach (Transform child in transform.GetChildren())
        {
            Object.Destroy(child.gameObject);
        }
    }

    /// <summary>The rect's size in world units (scaled by the transform's world scale).</summary>
    public static Vector2 GetRectSizeByScale(this RectTransform rectTransform)
    {
        Vector3 scale = rectTransform.lossyScale;
        return new Vector2(rectTransform.rect.width * scale.x, rectTransform.rect.height * scale.y);
    }

    /// <summary>The first T on the parents of transform (the transform itself excluded).</summary>
    public static T FindComponentInParents<T>(Transform transform) where T : Component
    {
        for (Transform parent = transform.parent; parent != null; parent = parent.parent)
        {
            T component = parent.GetComponent<T>();
            if (component != null)
            {
                return component;
            }
        }
        return null;
    }
}

public static class ColliderExtensions
{
    /// <summary>
    /// The collider's size in world units, taken from its shape, so it holds on a prefab that is
    /// not in the world as well.
    /// </summary>
    public static Vector2 GetBoundsSize(this Collider2D collider)
    {
        Vector3 scale = collider.transform.lossyScale;
        var box = collider as BoxCollider2D;
        if (box != null)
        {
            return new Vector2(box.size.x * scale.x, box.size.y * scale.y);
        }
        return collider.bounds.size;
    }
}

public static class CameraExtensions
{
    /// <summary>The anchored position in the canvas of a world point seen by this camera.</summary>
    public static Vector2 WorldToAnchoredPosition(this Camera camera, Vector3 worldPosition, Canvas canvas)
    {
        Vector3 screenPoint = camera.WorldToScreenPoint(worldPosition);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPoint, canvas.worldCamera, out localPoint);
        return localPoint;
    }
}

public static class ColorUtils
{
    /// <summary>A colour from hue, saturation and value, each in 0..1.</summary>
    public static Color HSVToRGB(float h, float s, float v)
    {
        h = (h - Mathf.Floor(h)) * 6f;
        int sector = (int)h % 6;
        float f = h - Mathf.Floor(h);
        float p = v * (1f - s);
        float q = v * (1f - s * f);
        float t = v * (1f - s * (1f - f));
        switch (sector)
        {
            case 0: return new Color(v, t, p);
            case 1: return new Color(q, v, p);
            case 2: return new Color(p, v, t);
            case 3: return new Color(p, q, v);
            case 4: return new Color(t, p, v);
            default: return new Color(v, p, q);
        }
    }
}
