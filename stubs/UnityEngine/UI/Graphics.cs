// Part of the stand-in for the Unity engine: UI graphics (plain data; the screen dump shows texts and sprites).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IClippable { }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get { return m_Color; }
            // The setter only stores the value, while Unity's also marks the graphic's vertices
            // dirty so it is redrawn.
            set { m_Color = value; }
        }

        public virtual Material material
        {
            // This is null when none is set, unlike Unity, where the getter falls back to the
            // default UI material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public virtual bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic, IClippable
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public override string DumpInfo()
        {
            return enabled ? text : null;
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite m_Sprite;
        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }

        public virtual void SetNativeSize()
        {
            if (sprite != null && rectTransform != null)
            {
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
            }
        }

        // The sprite's name, and the material's when the image has one.
        public override string DumpInfo()
        {
            if (!enabled || material == null)
            {
                return enabled && sprite != null ? sprite.name : null;
            }
            return (sprite != null ? sprite.name + " " : "") + "material " + material.name;
        }
    }

    public class RectMask2D : UIBehaviour
    {
        /// <summary>
        /// The body is empty here, unlike Unity, where the mask registers the clippable so it gets
        /// clipped.
        /// </summary>
        public void AddClippable(IClippable clippable)
        {
        }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField]
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return m_EffectColor; }
            set { m_EffectColor = value; }
        }
    }

    public class Outline : Shadow
    {
    }
}
