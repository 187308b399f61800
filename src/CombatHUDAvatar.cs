/*
 * Animates the combat HUD avatar. The Start coroutine subscribes to player-attack events, then
 * blinks the eyes forever at random intervals. Each attack fires the light trigger named by the
 * current weapon's icon, and OnDestroy unsubscribes.
 */
using System.Collections;
using UnityEngine;

public class CombatHUDAvatar : MonoBehaviour {
	[SerializeField]
	private Animator m_eyesAnimator;
	[SerializeField]
	private Animator m_lightAnimator;
	[SerializeField]
	private float m_blinkDelayMin = 3.0f;
	[SerializeField]
	private float m_blinkDelayMax = 10.0f;

	private IEnumerator Start() {
		EventManager.Connect (SimpleEvents.CombatPlayerAttack, OnPlayerAttack);
		float delay = Random.Range (m_blinkDelayMin, m_blinkDelayMax);
		while (true) {
			yield return new WaitForSeconds (delay);
			m_eyesAnimator.SetTrigger ("Blink");
			// About 40% of blinks are doubled, 0.1 s apart.
			if (Random.value < 0.4f) {
				yield return new WaitForSeconds (0.1f);
				m_eyesAnimator.SetTrigger ("Blink");
			}
			delay = Random.Range (m_blinkDelayMin, m_blinkDelayMax);
		}
	}

	private void OnDestroy() {
		EventManager.Disconnect (SimpleEvents.CombatPlayerAttack, OnPlayerAttack);
	}

	private void OnPlayerAttack() {
		m_lightAnimator.SetTrigger (CombatManager.Instance.Player.CurrentWeapon.IconAnimTrigger);
	}
}
