/*
 * Tints the sprite with a random HSV colour, or with the colour of the nearest ColorizeSprite
 * ancestor so that a whole hierarchy shares one tint.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class ColorizeSprite : MonoBehaviour 
{
	bool m_isColorSet = false;
	UnityEngine.Color m_color;

	public Vector2 m_minMaxH = new Vector2(0, 1);
	public Vector2 m_minMaxS = new Vector2(0.05f, 0.5f);
	public Vector2 m_minMaxV = new Vector2(0.7f, 1);

	void Awake () 
	{
		m_color = GetColor();
		GetComponent<SpriteRenderer>().color = GetColor();
	}

	public UnityEngine.Color GetColor() 
	{
		if (!m_isColorSet)
		{
			// While inheriting, nothing is cached here, so each call asks the ancestor, which
			// keeps its own colour once it has been chosen.
			var parentColorized = TransformExt.FindComponentInParents<ColorizeSprite>(transform);
			if (parentColorized != null)
			{
				return parentColorized.GetColor();
			}

			m_color = ColorUtils.HSVToRGB(Random.Range(m_minMaxH.x, m_minMaxH.y), 
				                     Random.Range(m_minMaxS.x, m_minMaxS.y), 
				                     Random.Range(m_minMaxV.x, m_minMaxV.y));
			
			m_isColorSet = true;
		}
		
		return m_color;
	}
}
