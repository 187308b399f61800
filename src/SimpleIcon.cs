using UnityEngine;

/// <summary>
/// A bare sprite object, e.g. the icon that flies from a collected item to its counter.
/// </summary>
public static class SimpleIcon
{
    public static SpriteRenderer Create()
    {
        return new GameObject("SimpleIcon").AddComponent<SpriteRenderer>();
    }
}
