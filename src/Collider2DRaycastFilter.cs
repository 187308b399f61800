/*
 * Lets UI raycasts hit only where the screen point, projected onto the element's rectangle plane,
 * falls inside the attached 2D collider.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Collider2D))]
public class Collider2DRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    private RectTransform m_rectTransform;
    private Collider2D m_collider2D;

    private void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();
        m_collider2D = GetComponent<Collider2D>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        Vector3 worldPoint;
        // The projection puts the point in world space so the collider can test it.
        RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rectTransform, screenPoint, eventCamera, out worldPoint);

        return m_collider2D.OverlapPoint(worldPoint);
    }
}
