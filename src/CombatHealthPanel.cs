/*
 * Shows the player's health as a percentage text and a horizontally scaled fill bar, driven by
 * player events rather than polling. A health change tweens the displayed value. Damage also plays
 * particles, and any change pulses the health sign. Invulnerability turns switch the panel into a
 * frozen colour scheme, fading freeze overlays in or out. Damage absorbed while invulnerable plays
 * a sound and a shrinking pulse on the bar background. Awake must set the colours and overlays
 * before Start pushes the first health value.
 */
using UnityEngine;

public class CombatHealthPanel : MonoBehaviour
{
    [SerializeField] private TextMesh m_healthText;
    [SerializeField] private TextMesh m_healthTextShadow;
    [SerializeField] private SpriteRenderer m_barBack;
    [SerializeField] private SpriteRenderer m_fill;
    [SerializeField] private ParticleSystem m_particles;
    [SerializeField] private SpriteRenderer m_healthSign;
    [SerializeField] private SpriteRenderer m_healthSignFreezeEffect;
    [SerializeField] private SpriteRenderer m_barBackFreezeEffect;
    [SerializeField] private Color m_normalBackColor;
    [SerializeField] private Color m_normalFillColor;
    [SerializeField] private Color m_normalTextColor;
    [SerializeField] private Color m_freezeBackColor;
    [SerializeField] private Color m_freezeFillColor;
    [SerializeField] private Color m_freezeTextColor;
    [SerializeField] private AudioClip m_absorbDamageClip;

    /// <summary>
    /// Length of the normal/frozen colour cross-fade, in seconds; it is also the end value of the
    /// tween, so progress comes out as 0..1.
    /// </summary>
    [SerializeField] private float m_transitionAnimTime = 0.5f;
    [SerializeField] private float m_absorbDamageAnimTime = 0.5f;
    /// <summary>
    /// Multiplies the bar background's starting scale to give the size that the absorb pulse
    /// shrinks to; 0.7 makes it 70%.
    /// </summary>
    [SerializeField] private float m_absorbDamageAnimScaleCoef = 0.7f;
    /// <summary>
    /// Number of ping-pong repeats for one absorb pulse.
    /// </summary>
    [SerializeField] private int m_absorbDamageAnimRepeat = 4;
    
    private float m_targetValue;
    private float m_curValue;
    private LTDescr m_scaleHealthDesc;
    private Transform m_fillTransform;
    /// <summary>
    /// True while the frozen colours are shown; the scheme switches only when this flag disagrees
    /// with the current invulnerability turns.
    /// </summary>
    private bool m_frozen;
    /// <summary>
    /// Blocks a second absorb pulse from starting while one is still playing.
    /// </summary>
    private bool m_absorbDamageAnimActive;
    private Vector3 m_absorbDamageScale;

    private void Awake()
    {
    	m_fillTransform = m_fill.transform;
        // Freeze overlays start fully transparent and only fade in through Transition.
        m_healthSignFreezeEffect.color = new Color(m_healthSignFreezeEffect.color.r, m_healthSignFreezeEffect.color.g,
            m_healthSignFreezeEffect.color.b, 0);
        m_barBackFreezeEffect.color = new Color(m_barBackFreezeEffect.color.r, m_barBackFreezeEffect.color.g,
            m_barBackFreezeEffect.color.b, 0);
        m_healthSign.color = m_normalBackColor;
        m_barBack.color = m_normalBackColor;
        m_healthText.color = m_normalTextColor;
        m_fill.color = m_normalFillColor;

        // Taken from the scale in Awake, before any pulse can alter it, so every pulse shrinks
        // toward the same size.
        m_absorbDamageScale = m_barBack.transform.localScale * m_absorbDamageAnimScaleCoef;
    }

	private void Start()
    {
    	// Shows the current health before subscribing. Because m_curValue starts at 0, the bar
    	// animates up from empty.
    	OnHealthChanged(CombatManager.Instance.Player.Health);
    	CombatManager.Instance.Player.HealthChanged += OnHealthChanged;
        CombatManager.Instance.Player.InvulnerabilityTurnsChanged += OnInvulnerabilityTurnsChanged;
        CombatManager.Instance.Player.DamageAbsorbInvulnerability += OnDamageAbsorbInvulnerability;
	}

    private void OnDestroy()
    {
        // Guarded because the manager or player may already be destroyed during teardown.
        if (CombatManager.Instance && CombatManager.Instance.Player)
        {
            CombatManager.Instance.Player.HealthChanged -= OnHealthChanged;
            CombatManager.Instance.Player.InvulnerabilityTurnsChanged -= OnInvulnerabilityTurnsChanged;
            CombatManager.Instance.Player.DamageAbsorbInvulnerability -= OnDamageAbsorbInvulnerability;
        }
    }

    private void OnHealthChanged(int health)
	{
		float maxH = CombatManager.Instance.Player.MaxHealth;
		// For example, 45 of 60 health gives 0.75, which UpdateData shows as "75%".
		var newTarget = health/maxH;
		// Particles are stopped on every call and restarted only in the damage branch, so healing
		// or an unchanged value never leaves them running.
		m_particles.Stop();
		// Comparing against float.Epsilon counts any real change. An equal value starts no tween.
		if (newTarget - m_targetValue > float.Epsilon)
		{
			m_targetValue = newTarget;
			// Cancels the tween already running on this object so the new one can continue from
			// the current displayed value.
			LeanTween.cancel(gameObject);
			LeanTween.value(gameObject, t =>
			{
				m_curValue = t;
				UpdateData();
			}, m_curValue, m_targetValue, 0.4f).setOnComplete(() =>
			{
				StopScaleHealthSymbol();
			});
			StartScaleHealthSymbol();
		}
		else if (m_targetValue - newTarget > float.Epsilon)
		{
			m_targetValue = newTarget;
			LeanTween.cancel(gameObject);
			m_particles.Play();
			StartScaleHealthSymbol();
			LeanTween.value(gameObject, t =>
			{
				m_curValue = t;
				UpdateData();
			}, m_curValue, m_targetValue, 0.4f).setOnComplete(() =>
			{
				m_particles.Stop();
				StopScaleHealthSymbol();
			});
		}
	}

    private void OnInvulnerabilityTurnsChanged(int invulnerabilityTurns)
    {
        // Switches the scheme only on the edge between zero and non-zero turns. Further changes in
        // turn count while frozen do nothing.
        if (m_frozen && invulnerabilityTurns == 0)
        {
            m_frozen = false;
            Transition(m_freezeBackColor, m_normalBackColor, m_freezeFillColor, m_normalFillColor, m_freezeTextColor, m_normalTextColor, 0);
        }
        else if (!m_frozen && invulnerabilityTurns > 0)
        {
            m_frozen = true;
            Transition(m_normalBackColor, m_freezeBackColor, m_normalFillColor, m_freezeFillColor, m_normalTextColor, m_freezeTextColor, 1);
        }
    }

    private void OnDamageAbsorbInvulnerability(float damage)
    {
        // The sound plays on every absorbed hit, even when the pulse animation is skipped.
        AudioManager.PlaySfx(m_absorbDamageClip);
        if (!m_absorbDamageAnimActive)
        {
            m_absorbDamageAnimActive = true;
            LeanTween.scale(m_barBack.gameObject, m_absorbDamageScale, m_absorbDamageAnimTime).setLoopPingPong().setRepeat(m_absorbDamageAnimRepeat).setOnComplete(() =>
            {
                // Clearing the flag only on completion lets the next absorbed hit start a new
                // pulse.
                m_absorbDamageAnimActive = false;
            });
        }
    }

    private void UpdateData()
    {
        // Rounds the 0..1 value to a whole percent; 0.754 shows as "75%".
        string dataText = Mathf.RoundToInt(m_curValue * 100) + "%";
        m_healthText.text = dataText;
        m_healthTextShadow.text = dataText;
        m_fillTransform.localScale = new Vector3(m_curValue, 1, 1);
    }
    
    private void StartScaleHealthSymbol()
    {
        if (m_scaleHealthDesc == null)
        {
            // Only one pulse at a time; StopScaleHealthSymbol clears the field when the health
            // tween ends.
            m_scaleHealthDesc = LeanTween.scale(m_healthSign.gameObject, Vector3.one * 1.2f, .15f).setLoopPingPong();
        }
    }

    private void StopScaleHealthSymbol()
    {
        m_scaleHealthDesc = null;
        LeanTween.cancel(m_healthSign.gameObject);
        // Scales the sign back to normal size, because the cancelled pulse may have stopped
        // part-way.
        LeanTween.scale(m_healthSign.gameObject, Vector3.one, .1f);
    }
    
    private void Transition(Color sourceBackColor, Color targetBackColor, Color sourceFillColor, Color targetFillColor, Color sourceTextColor, Color targetTextColor, float freezeAlpha)
    {
        // The tween value f runs from 0 to the animation time over that same time, so f divided by
        // it gives 0..1 lerp progress.
        LeanTween.value(m_fill.gameObject, f =>
            {
                var animPathPos = f / m_transitionAnimTime;
                m_healthSign.color = Color.Lerp(sourceBackColor, targetBackColor, animPathPos);
                m_barBack.color = Color.Lerp(sourceBackColor, targetBackColor, animPathPos);
                m_healthText.color = Color.Lerp(sourceTextColor, targetTextColor, animPathPos);
                m_fill.color = Color.Lerp(sourceFillColor, targetFillColor, animPathPos);
            }, 0, m_transitionAnimTime, m_transitionAnimTime);
            
            // freezeAlpha is 1 when freezing and 0 when thawing, so both overlays fade in or out
            // with the colour change.
            LeanTween.alpha(m_healthSignFreezeEffect.gameObject, freezeAlpha, m_transitionAnimTime);
            LeanTween.alpha(m_barBackFreezeEffect.gameObject, freezeAlpha, m_transitionAnimTime);
    }
}
