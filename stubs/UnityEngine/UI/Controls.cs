// Part of the stand-in for the Unity engine: UI controls and layout (plain data; clicks come through UIInput).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public virtual bool IsInteractable()
        {
            // Only this flag counts here; Unity also gives false under a CanvasGroup that blocks
            // interaction.
            return m_Interactable;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>
        /// There is no check of the pointer button here, unlike Unity, which clicks only on the
        /// left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }

        public override string DumpInfo()
        {
            return IsActive() && IsInteractable() ? "interactable" : "disabled";
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField]
        private RectTransform m_Content;
        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_position = new Vector2(0f, 1f);

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        // Scrolling is not simulated: the position is kept, and a change is reported to the listeners.
        public Vector2 normalizedPosition
        {
            get { return m_position; }
            set
            {
                if (value.x != m_position.x || value.y != m_position.y)
                {
                    m_position = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_position.x; }
            set { normalizedPosition = new Vector2(value, m_position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_position.y; }
            set { normalizedPosition = new Vector2(m_position.x, value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    // Stacks the active children from the top down (but those destroyed this frame), each frame while enabled.
    public class VerticalLayoutGroup : LayoutGroup
    {
        /// <summary>
        /// Only each child's vertical position is set, from the top padding and each child's
        /// current height; Unity's spacing, child alignment and child sizing are not applied, x is
        /// left as it is, and Unity does this in a layout rebuild, not in LateUpdate.
        /// </summary>
        void LateUpdate()
        {
            float y = m_Padding.top;
            foreach (Transform child in transform)
            {
                var rect = child as RectTransform;
                if (rect == null || !child.gameObject.activeSelf || Engine.IsDestroying(child.gameObject))
                {
                    continue;
                }
                float height = rect.rect.height;
                rect.anchorMin = new Vector2(rect.anchorMin.x, 1f);
                rect.anchorMax = new Vector2(rect.anchorMax.x, 1f);
                rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, -y - height * (1f - rect.pivot.y));
                y += height;
            }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing = Vector2.zero;
        public int constraintCount = 2;
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
