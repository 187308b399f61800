// Stands in for the Galdera IsoTargetUtils helpers: the world corners of an object (UI rect or renderer bounds).
using UnityEngine;

namespace Galdera.IsoTargetUtils
{
    public static class IsoTargetBounds
    {
        // Corners in RectTransform order: bottom-left, top-left, top-right, bottom-right.
        public static Vector3[] WorldCorners(GameObject target)
        {
            var corners = new Vector3[4];
            var rect = target.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.GetWorldCorners(corners);
                return corners;
            }
            Vector3 min = target.transform.position;
            Vector3 max = min;
            var renderer = target.GetComponentInChildren<Renderer>();
            if (renderer != null)
            {
                min = renderer.bounds.min;
                max = renderer.bounds.max;
            }
            corners[0] = new Vector3(min.x, min.y, min.z);
            corners[1] = new Vector3(min.x, max.y, min.z);
            corners[2] = new Vector3(max.x, max.y, min.z);
            corners[3] = new Vector3(max.x, min.y, min.z);
            return corners;
        }
    }
}

public static class IsoTargetExtensions
{
    public static Vector3[] GetWorldCorners(this GameObject target)
    {
        return Galdera.IsoTargetUtils.IsoTargetBounds.WorldCorners(target);
    }
}
