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
			// n cells fit while n cells and the n-1 gaps between them fit: width 1000, no padding,
			// cells 100 and spacing 50 give floor(1050/150)=7.
			m_target.constraintCount = Mathf.Max(m_minColumnCount, (int)Mathf.Floor((m_rt.rect.width - horizontalPadding + spacing) / (m_target.cellSize.x + spacing)));
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		UpdateColumnsCount();
	}
}
