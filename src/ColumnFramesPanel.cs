/*
 * Moves the weapon range marker over the column number matching the current weapon's range. This
 * happens once at start and on every next or previous weapon event. The move tweens over 0.4
 * seconds, and the marker sprite switches to the red number halfway through.
 */
using UnityEngine;

public class ColumnFramesPanel :MonoBehaviour
{
    [SerializeField] private SpriteRenderer m_weaponRangeMarker;
    [SerializeField] private Transform[] m_columnNumbers;
    [SerializeField] private Sprite[] m_redNumberSprites;

    private void Start()
    {
        EventManager.Connect(SimpleEvents.CombatNextWeapon, OnNextWeapon);
        EventManager.Connect(SimpleEvents.CombatPrevWeapon, OnNextWeapon);

        OnNextWeapon();
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(SimpleEvents.CombatNextWeapon, OnNextWeapon);
        EventManager.Disconnect(SimpleEvents.CombatPrevWeapon, OnNextWeapon);
    }

    private void OnNextWeapon()
    {
        var weapon = CombatManager.Instance.Player.CurrentWeapon;
        // Clamping to 1..column count keeps the index valid; for example, a range of 7 with 5
        // columns points at column 5.
        int range = Mathf.Clamp(weapon.m_range, 1, m_columnNumbers.Length);

        // Cancelling both tweens first stops an earlier move or sprite swap from finishing after
        // this one.
        LeanTween.cancel(gameObject);
        LeanTween.cancel(m_weaponRangeMarker.gameObject);

        float time = 0.4f;

        Vector3 targetPos = m_columnNumbers[range - 1].localPosition;
        targetPos.z = m_weaponRangeMarker.transform.localPosition.z;
        LeanTween.moveLocal(m_weaponRangeMarker.gameObject, targetPos, time).setEase(LeanTweenType.easeOutCubic);

        LeanTween.delayedCall(
            gameObject,
            time * 0.5f,
            () =>
            {
                m_weaponRangeMarker.sprite = m_redNumberSprites[range - 1];
            }
            );
    }
}
