/*
 * Shows an arrow image only when the ScrollRect content extends past one edge of the view. The
 * check waits one frame for layout and runs at Start, after every scroll change and on request.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ListScrollIndicator : MonoBehaviour
{
    [SerializeField]
    private ScrollRect m_scrollRect;

    [SerializeField]
    private bool m_isRightButton;
    [SerializeField]
    private bool m_isVertical;

    private Image m_image;

    private void Awake()
    {
        m_image = GetComponent<Image>();
        m_image.enabled = false;

        m_scrollRect.onValueChanged.AddListener(OnScrollValueChanged);
    }

	private void Start()
    {
        StartCoroutine(UpdateIndicatorInternal());
    }

    private void OnDestroy()
    {
        m_scrollRect.onValueChanged.RemoveListener(OnScrollValueChanged);
    }

    public void UpdateIndicator()
    {
        // A coroutine cannot start on an inactive GameObject, so the refresh is skipped while
        // hidden.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(UpdateIndicatorInternal());
        }
    }

    private IEnumerator UpdateIndicatorInternal()
    {
        yield return null;
        var contentRect = m_scrollRect.content.GetComponent<RectTransform>();

        if (m_isVertical)
        {
            // When vertical, the non-right indicator shows while the content's top edge sits above
            // its anchor, and the other one while its bottom edge sits below. When horizontal, the
            // non-right indicator follows the left edge and the other follows the right edge.
            m_image.enabled = !m_isRightButton ? contentRect.offsetMax.y > 0.01f : contentRect.offsetMin.y < -0.1f;
        }
        else
        {
            m_image.enabled = !m_isRightButton ? contentRect.offsetMin.x < -0.1f : contentRect.offsetMax.x > 0.1f;
        }
    }

    private void OnScrollValueChanged(Vector2 pos)
    {
        StartCoroutine(UpdateIndicatorInternal());
    }
}
