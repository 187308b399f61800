/*
 * Every 0.2 seconds, rebuilds the ammo bar sprite as a crop of the original, sized by the ammo
 * count, whenever that count changes.
 */
using System.Collections;
using UnityEngine;

public class CombatAmmoPanel : MonoBehaviour
{
	[SerializeField] private SpriteRenderer	m_fill;
	[SerializeField] private TextMesh m_text;

	Sprite	m_origSprite;
	float	m_pixelsToUnits;

	private IEnumerator Start()
	{
		m_origSprite = m_fill.sprite;
		// This pixels-per-unit value makes each cropped sprite render at the original's on-screen
		// scale.
		m_pixelsToUnits = m_origSprite.rect.width / m_fill.bounds.size.x;
		
		// Starts at -1 so the first poll builds the sprite for any non-negative ammo count.
		int lastVal = -1;

		while (true)
		{
			int val = CombatManager.Instance.Player.Ammo;
			
			if (val != lastVal)
			{
				lastVal = val;

				Rect r	= m_origSprite.rect;
				// Capped at the full sprite width; for example, 5 ammo gives 5 × 14.4 + 3 = 75
				// pixels.
				r.width = Mathf.Min(r.width, val * 14.4f + 3);
				
				if (m_fill.sprite != m_origSprite)
				{
					// Only sprites created here are destroyed; the original is kept because every
					// crop is cut from it.
					Destroy(m_fill.sprite);
				}
				// The pivot (0, 0.5) is left-middle, so the bar shrinks from the right and stays
				// anchored on its left edge.
				m_fill.sprite = Sprite.Create(m_origSprite.texture, r, Vector2.up * 0.5f, m_pixelsToUnits, 0, SpriteMeshType.FullRect);

				m_text.text = val.ToString();
			}

			yield return new WaitForSeconds(0.2f);
		}
	}
}
