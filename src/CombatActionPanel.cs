/*
 * Polls the player's action points once per frame and shows them as a number and a vertically
 * scaled fill bar. When the ratio moves by more than 0.001 in either direction, a 0.4 second tween
 * slides the displayed fill toward the new ratio. An icon pulse runs until that tween completes.
 */
using System.Collections;
using UnityEngine;

public class CombatActionPanel : MonoBehaviour
{
	[SerializeField] private TextMesh m_text;
	[SerializeField] private Transform m_fill;
	[SerializeField] private Transform m_icon;

	private float m_curValue;
	private float m_targetValue;
	private LTDescr m_scaleIconDesc;

	private IEnumerator Start()
	{
		while (true)
		{
			var ap = CombatManager.Instance.Player.ActionPoints;

			// The fill target is a 0..1 ratio; for example, 3 of 10 points gives 0.3.
			var newTarget = (float)ap/(float)CombatManager.Instance.Player.MaxActionPoints;
			if (newTarget - m_targetValue > 0.001f)
			{
				m_targetValue = newTarget;
				// Cancels the running value tween so that two tweens never write m_curValue at
				// once; the new tween starts from wherever the bar currently is.
				LeanTween.cancel(gameObject);
				LeanTween.value(gameObject, t =>
				{
					m_curValue = t;
				}, m_curValue, m_targetValue, 0.4f).setOnComplete(() =>
				{
					StopScaleIcon();
				});
				StartScaleIcon();
			}
			else if (m_targetValue - newTarget > 0.001f)
			{
				m_targetValue = newTarget;
				LeanTween.cancel(gameObject);
				StartScaleIcon();
				LeanTween.value(gameObject, t =>
				{
					m_curValue = t;
				}, m_curValue, m_targetValue, 0.4f).setOnComplete(() =>
				{
					StopScaleIcon();
				});
			}
			// The fill is applied every frame from m_curValue, so the tween only has to update the
			// field.
			m_fill.localScale = new Vector3(1, m_curValue, 1);
			m_text.text = ap.ToString();
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	private void StartScaleIcon()
	{
		// The null check keeps repeated changes from stacking pulse tweens; StopScaleIcon clears
		// the field so the next change can start a new pulse.
		if (m_scaleIconDesc == null)
		{
			m_scaleIconDesc = LeanTween.scale(m_icon.gameObject, Vector3.one * 1.2f, .15f).setLoopPingPong();
		}
	}

	private void StopScaleIcon()
	{
		m_scaleIconDesc = null;
		LeanTween.cancel(m_icon.gameObject);
		LeanTween.scale(m_icon.gameObject, Vector3.one, .1f);
	}
}
