/*
 * The combat stats of a weapon, beside the WeaponItem on the weapon's inventory object: damage,
 * base hit and crit chances, ammo and action points per shot, range in columns, the icon's
 * animator trigger and the shot and hit sounds.
 */
using UnityEngine;

[RequireComponent(typeof(WeaponItem))]
public class CombatWeapon : MonoBehaviour
{
    [SerializeField] private float m_damage = 10f;
    [SerializeField, Range(0, 1)] private float m_hitProbability = 0.8f;
    [SerializeField, Range(0, 1)] private float m_critHit = 0.1f;
    [SerializeField] private int m_shotAmmoCost = 1;
    [SerializeField] private int m_actionPoints = 4;
    public int m_range = 1;
    [SerializeField] private string m_iconAnimTrigger;
    [SerializeField] private AudioClip[] m_shotAudioClips = new AudioClip[0];
    [SerializeField] private AudioClip[] m_hitAudioClips = new AudioClip[0];

    public WeaponItem WeaponItem { get { return GetComponent<WeaponItem>(); } }
    public float Damage { get { return m_damage; } }
    public float HitProbability { get { return m_hitProbability; } }
    public float CritHit { get { return m_critHit; } }
    public int ShotAmmoCost { get { return m_shotAmmoCost; } }
    public int ActionPoints { get { return m_actionPoints; } }
    public int Range { get { return m_range; } }
    public Sprite Icon { get { return WeaponItem.Icon; } }
    public string IconAnimTrigger { get { return m_iconAnimTrigger; } }
    public AudioClip ShotAudioClipRandom { get { return RandomClip(m_shotAudioClips); } }
    public AudioClip HitAudioClipRandom { get { return RandomClip(m_hitAudioClips); } }

    private static AudioClip RandomClip(AudioClip[] clips)
    {
        return clips.Length == 0 ? null : clips[Random.Range(0, clips.Length)];
    }
}
