/*
 * Animates this object's parent as a collectable. The parent gets a continuous ping-pong wobble, a
 * one-time scale-up, and then an endless series of upward jumps at random intervals, with the
 * coroutine running for the object's lifetime.
 */
using UnityEngine;
using System.Collections;

public class CollectableM3ItemEffect : MonoBehaviour
{
	public float m_minJumpDelay = 2f;
	public float m_maxJumpDelay = 5f;
	public float m_jumpTime = 0.5f;
	public float m_jumpHeight = 0.2f;

	public AnimationCurve m_jumpCurve;

	public float m_scale = 1.15f;
	public float m_scaleTime = 0.5f;

	public float m_rotationDegrees = 5f;
	public float m_rotationTime = 0.15f;

	private Transform m_parent;

	IEnumerator Start()
	{
		m_parent = transform.parent;

		LeanTween.cancel(m_parent.gameObject);
		LeanTween.rotateZ(m_parent.gameObject, -m_rotationDegrees, m_rotationTime).setOnComplete(() =>
		{
			LeanTween.rotateZ(m_parent.gameObject, m_rotationDegrees, m_rotationTime).setLoopPingPong();
		});
		
		LeanTween.scale(m_parent.gameObject, Vector3.one * m_scale, m_scaleTime);

		yield return new WaitForSeconds(0.1f);

		// Taken once after the short wait and reused on every pass, so each jump aims at the same
		// point above the original position instead of climbing. The jump curve decides whether
		// the move returns.
		Vector3 origPos = m_parent.position;
		while (true)
		{
			Vector3 targetPos = origPos + Vector3.up * m_jumpHeight;
			LeanTween.move(m_parent.gameObject, targetPos, m_jumpTime).setEase(m_jumpCurve);
			
			// With the default values, each wait is between 2 and 5 seconds.
			float delay = Random.Range(m_minJumpDelay, m_maxJumpDelay);
			yield return new WaitForSeconds(delay);
		}
	}
}
