/*
 * Whenever its RectTransform changes size, including in the editor, this sets the target grid's
 * column constraint to as many cells as fit across the width, and never fewer than
 * m_minColumnCount.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class GridLayoutFlexibleColumnCount : UIBehaviour
{
	[SerializeField] private GridLayoutGroup m_target;
	[SerializeField] private int m_minColumnCount = 4;

	private RectTransform m_rt;

	protected override void Awake()
	{
		base.Awake();
		m_rt = GetComponent<RectTransform>();
	}

	public void UpdateColumnsCount()
	{
		// m_rt is only assigned in Awake, so calls that arrive earlier are ignored.
		if (m_rt != null)
		{
			int horizontalPadding = m_target.padding.left + m_target.padding.right;
			float spacing = m_target.spacing.x;
			// The first estimate ignores spacing. That count then gives the gaps to subtract:
			// width 700, padding 20, cells 100 and spacing 10 give floor(680/100)=6, then
			// floor((680-50)/100)=6.
			int count = Mathf.Max(m_minColumnCount, (int)Mathf.Floor((m_rt.rect.width - horizontalPadding) / m_target.cellSize.x));
			m_target.constraintCount = Mathf.Max(m_minColumnCount, (int)Mathf.Floor((m_rt.rect.width - horizontalPadding - (count - 1) * spacing)
				/ m_target.cellSize.x));
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		UpdateColumnsCount();
	}
}
