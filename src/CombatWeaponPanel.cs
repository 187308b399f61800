/*
 * Shows the player's current weapon and plays weapon feedback. A coroutine refreshes the action
 * point cost, localized name and icon every 0.1 seconds. Event handlers play an attack animation
 * and shot sound, or a weapon-change sound. Subscriptions made in Start are removed in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class CombatWeaponPanel : MonoBehaviour
{
	[SerializeField] private TextMesh m_textApCost;
	[SerializeField] private TextMesh m_textWeaponName;
	[SerializeField] private SpriteRenderer m_weaponIcon;
	[SerializeField] private SpriteRenderer m_weaponShot;
	[SerializeField] private AudioClip m_weaponChangeClip;

	private Animator m_animator;
	private AudioSource m_audioSource;

	private void Awake()
	{
		m_animator = GetComponent<Animator>();
		m_audioSource = GetComponent<AudioSource>();
	}

	private IEnumerator Start()
	{
		EventManager.Connect(SimpleEvents.CombatPlayerAttack, OnAttack);
		EventManager.Connect(SimpleEvents.CombatNextWeapon, OnChangeWeapon);
		// Next and previous weapon share one handler because both only play the change sound; the
		// new weapon appears on the next poll.
		EventManager.Connect(SimpleEvents.CombatPrevWeapon, OnChangeWeapon);

		while (true)
		{
			var weapon = CombatManager.Instance.Player.CurrentWeapon;

			m_textApCost.text = weapon.ActionPoints.ToString();
			m_textWeaponName.text = Singleton<TextUtils.LocalizationManager, SingletoPolicyCreate>.Instance.GetString(weapon.WeaponItem.NameId).stringValue;
			m_weaponIcon.sprite = weapon.Icon;
			
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void OnDestroy()
	{
		EventManager.Disconnect(SimpleEvents.CombatPlayerAttack, OnAttack);
		EventManager.Disconnect(SimpleEvents.CombatNextWeapon, OnChangeWeapon);
		EventManager.Disconnect(SimpleEvents.CombatPrevWeapon, OnChangeWeapon);
	}

	private void OnAttack()
	{
		var weapon = CombatManager.Instance.Player.CurrentWeapon;

		// If the weapon has a child, the shot sprite moves to the icon position plus that first
		// child's local offset. Otherwise it keeps its last position.
		if (weapon.transform.childCount > 0)
		{
			m_weaponShot.transform.position = m_weaponIcon.transform.position + weapon.transform.GetChild(0).localPosition; 
		}

		// Each weapon names its own animator trigger, so one panel animator can play a different
		// shot animation per weapon.
		m_animator.SetTrigger(weapon.IconAnimTrigger);
		
		// The clip is read from the weapon at call time and may differ between shots.
		PlaySfx(weapon.ShotAudioClipRandom);
	}

	private void OnChangeWeapon()
	{
		PlaySfx(m_weaponChangeClip);
	}

	private void PlaySfx(AudioClip clip)
	{
		m_audioSource.PlayOneShot(clip);
	}
}
