// Stands in for Unity UI Extensions' HorizontalScrollSnap: pages over its content's children.
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_content;

        private int m_currentScreen;

        private RectTransform Content
        {
            get
            {
                if (m_content == null && GetComponent<ScrollRect>() != null)
                    m_content = GetComponent<ScrollRect>().content;
                return m_content != null ? m_content : (RectTransform)transform;
            }
        }

        public int CurrentScreen()
        {
            return m_currentScreen;
        }

        /// <summary>
        /// Jumps straight to the clamped page, where the UI Extensions control scrolls there over
        /// several frames.
        /// </summary>
        public void SetScreen(int screenIndex)
        {
            RectTransform content = Content;
            m_currentScreen = Mathf.Clamp(screenIndex, 0, Mathf.Max(0, content.childCount - 1));
            var page = content.childCount > 0 ? content.GetChild(m_currentScreen) as RectTransform : null;
            if (page != null)
                content.anchoredPosition = new Vector2(-page.anchoredPosition.x, content.anchoredPosition.y);
        }
    }
}
