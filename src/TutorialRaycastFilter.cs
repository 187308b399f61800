/*
 * Decides where the tutorial overlay blocks raycasts. The answer is either a fixed value set by
 * SetLocationAlwaysValid, or a test against each TutorialRaycastRect found under this object at
 * Awake.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.EventSystems;

public class TutorialRaycastFilter : MonoBehaviour, ICanvasRaycastFilter
{
    private RectCollider[] m_rects;
    private bool m_isPredefined;
    private bool m_isValid;

    private void Awake()
    {
        // Inactive rects are gathered too so they take effect once activated, and a rect without a
        // Collider2D is tested by its rectangle.
        m_rects = GetComponentsInChildren<TutorialRaycastRect>(true)
            .Select(x => new RectCollider {rect = x.GetComponent<RectTransform>(), collider = x.GetComponent<Collider2D>()}).ToArray();
    }

    public void SetLocationAlwaysValid(bool isValid)
    {
        m_isPredefined = true;
        m_isValid = isValid;
    }

    public void ResetLocationAlwaysValid()
    {
        m_isPredefined = false;
    }

    /// <summary>
    /// False lets the ray through to what lies underneath, so each active rect is a hole in the
    /// overlay; true means the overlay catches it.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        if (m_isPredefined)
        { 
            return m_isValid;
        }

        for (int i = 0; i < m_rects.Length; i++)
        {
            // activeSelf ignores parent state, so a rect under an inactive parent still counts.
            if (m_rects[i].rect.gameObject.activeSelf)
            {
                // When a collider is present, the collider's shape decides instead of the
                // rectangle.
                if (m_rects[i].collider != null)
                {
                    Vector3 worldPoint;
                    RectTransformUtility.ScreenPointToWorldPointInRectangle(m_rects[i].rect, screenPoint, eventCamera, out worldPoint);
                    if (m_rects[i].collider.OverlapPoint(worldPoint))
                    {
                        return false;
                    }
                }
                else if (RectTransformUtility.RectangleContainsScreenPoint(m_rects[i].rect, screenPoint, eventCamera))
                {
                    return false;
                }
            }
        }

        return true;
    }

    private struct RectCollider
    {
        public RectTransform rect;
        public Collider2D collider;
    }
}
