/*
 * Limits UI raycast hits to a circle of m_radius around m_center in the element's local space, and
 * draws that circle as a gizmo.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CircleRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    public float m_radius;
    public Vector2 m_center;
    private RectTransform m_rectTransform;

    void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(m_rectTransform, screenPoint, eventCamera, out localPoint);

        localPoint -= m_center;

        // Points exactly on the edge are rejected because the comparison is strict.
        return (localPoint.magnitude < m_radius);
    }

    private void OnDrawGizmos()
    {
        // The gizmo scales by the vertical world scale only, so it matches local space only under
        // uniform scaling.
        Gizmos.DrawWireSphere(transform.position + (Vector3) (m_center*transform.lossyScale.y), m_radius*transform.lossyScale.y);
    }
}
