/*
 * Shows or hides a bonus button tile in response to four Inspector-chosen input events and two
 * global bonus events. Every state change goes through SetActive, which toggles the SpriteRenderer
 * and registers or unregisters the bonus with MatchThemUp. The icon is scaled separately with
 * LeanTween: enlarged on a press, returned to its start size on release, or pulsing while dragged.
 * Start must run before any handler fires, because it caches the renderer, the M3BonusType and the
 * icon's starting scale that the handlers use.
 */
using UnityEngine;

public class BonusButtonActiveState : MonoBehaviour
{
    private bool isActive = false;

    [SerializeField]
    private bool stayActiveAfterClick = false;

    // Control events
    [SerializeField]
    private SimpleEvents pressEvent;
    [SerializeField]
    private SimpleEvents releaseEvent;
    [SerializeField]
    private SimpleEvents dragStartEvent;
    [SerializeField]
    private SimpleEvents dragStopEvent;

    [SerializeField]
    private GameObject m_bonusIcon = null;

    private SpriteRenderer spriteRenderer;
    private M3BonusType bonusType;
    /// <summary>
    /// Captured once in Start, and every animation scales relative to it, so repeated tweens never
    /// compound on a scale that is already changed.
    /// </summary>
    private Vector3 m_bonusIconStartScale;

    public bool IsActive
    {
        get { return isActive; }
    }

    /// <summary>
    /// The visual state and the MatchThemUp registration are changed together, so isActive and the
    /// game's active bonus stay in step.
    /// </summary>
    protected void SetActive(bool flag)
    {		
        isActive = flag;
        spriteRenderer.enabled = flag;

        if (flag)
        {
            MatchThemUp.Instance.SetActiveBonus(bonusType);
        }
        else
        {
            MatchThemUp.Instance.SetInactiveBonus(bonusType);
        }
    }

    void Start()
    {
        // Event handling.
        EventManager.Connect(pressEvent, OnPress);
        EventManager.Connect(releaseEvent, OnRelease);
        EventManager.Connect(dragStartEvent, OnDragStart);
        EventManager.Connect(dragStopEvent, OnDragStop);

        EventManager.Connect(SimpleEvents.M3BonusApplied, OnBonusApplied);
        EventManager.Connect(SimpleEvents.M3BonusDeactivateAll, OnBonusDeactivateAll);

        spriteRenderer = GetComponent<SpriteRenderer>();
        bonusType = gameObject.GetComponent<M3BonusType>();
        // The M3BonusType may sit on this object or on its parent, and the parent is tried only
        // when none is found here.
        if (bonusType == null)
        {
            bonusType = transform.parent.gameObject.GetComponent<M3BonusType>();
        }

        m_bonusIconStartScale = m_bonusIcon.transform.localScale;
		
        // By default, the button tile is inactive.
        SetActive(false);
    }

    void OnDestroy()
    {
        EventManager.Disconnect(pressEvent, OnPress);
        EventManager.Disconnect(releaseEvent, OnRelease);
        EventManager.Disconnect(dragStartEvent, OnDragStart);
        EventManager.Disconnect(dragStopEvent, OnDragStop);
        EventManager.Disconnect(SimpleEvents.M3BonusApplied, OnBonusApplied);
        EventManager.Disconnect(SimpleEvents.M3BonusDeactivateAll, OnBonusDeactivateAll);
    }
	
    void OnPress()
    {		
        // A press counts as a hit when the input hit object is this object or its parent, which
        // are the same two places searched for M3BonusType. A press anywhere else deactivates the
        // tile.
        if ((InputManager.Instance.HitObject).Equals(this.gameObject) ||
            (InputManager.Instance.HitObject).Equals(transform.parent.gameObject))
        {
            // In sticky mode, a second press on an already active tile turns it off. A press also
            // turns the tile off whenever MatchThemUp refuses bonus selection.
            if ((stayActiveAfterClick == true && isActive == true) ||
                !MatchThemUp.Instance.CanSelectBonus())
            {
                SetActive(false);
                ReleaseAnimation();
            }
            else
            {
                SetActive(true);
                // Non-sticky tiles get no press animation, because they are only active until the
                // release event.
                if (stayActiveAfterClick == true)
                    PressAnimation();
            }
        }
        else
        {
            SetActive(false);
            ReleaseAnimation();
        }
    }
	
    void OnRelease()
    {
        // Sticky tiles ignore release so that they remain active after the click.
        if (stayActiveAfterClick == true)
        {
            return;
        }

        SetActive(false);
        ReleaseAnimation();
    }

    void OnDragStart()
    {
        if ((InputManager.Instance.HitObject).Equals(this.gameObject) ||
            (InputManager.Instance.HitObject).Equals(transform.parent.gameObject))
        {
            // A drag activates the tile only when bonus selection is allowed. Every other case
            // falls through to deactivation.
            if (MatchThemUp.Instance.CanSelectBonus())
            {
                SetActive(true);
                DragAnimation();
                return;
            }
        }

        SetActive(false);
        ReleaseAnimation();
    }

    void OnDragStop()
    {
        SetActive(false);
        ReleaseAnimation();
    }

    void OnBonusApplied()
    {
        // Only an active tile reacts, so inactive buttons do not send SetInactiveBonus for their
        // own type.
        if (isActive == true)
        {
            SetActive(false);
            ReleaseAnimation();
        }
    }

    void OnBonusDeactivateAll()
    {
        if (isActive == true)
        {
            SetActive(false);
            ReleaseAnimation();
        }
    }

    private void PressAnimation()
    {
        // Cancelling first stops any running tween on the icon, including the endless drag pulse,
        // before the new scale starts.
        LeanTween.cancel(m_bonusIcon);
        LeanTween.scale(m_bonusIcon, m_bonusIconStartScale * MatchThemUp.Instance.BonusAnimPressScale, MatchThemUp.Instance.DraggingItemAnimScaleTime);
    }

    private void ReleaseAnimation()
    {
        LeanTween.cancel(m_bonusIcon);
        LeanTween.scale(m_bonusIcon, m_bonusIconStartScale, MatchThemUp.Instance.DraggingItemAnimScaleTime);
    }

    private void DragAnimation()
    {
        LeanTween.cancel(m_bonusIcon);
        // The icon first shrinks to the minimum scale. When that finishes, it ping-pongs between
        // minimum and maximum until another animation cancels it.
        LeanTween.scale(m_bonusIcon, m_bonusIconStartScale * MatchThemUp.Instance.DraggingItemAnimMinScale, MatchThemUp.Instance.DraggingItemAnimScaleTime)
            .setOnComplete(() =>
        {
            LeanTween.scale(m_bonusIcon, m_bonusIconStartScale * MatchThemUp.Instance.DraggingItemAnimMaxScale, MatchThemUp.Instance.DraggingItemAnimScaleTime).setLoopPingPong();
        });
    }
}
