// Part of the stand-in for the Unity engine: Canvas, raycast filters and rect/screen mapping (screen and world meet one to one).
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            // The point is not projected onto the rect's plane: it takes the rect's z, and the
            // call always returns true, while Unity returns false when the ray misses that plane.
            worldPoint = cam != null ? cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f)) : (Vector3)screenPoint;
            worldPoint.z = rect.position.z;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 worldPoint;
            ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out worldPoint);
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 localPoint;
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out localPoint);
            return rect.rect.Contains(localPoint);
        }
    }
}
