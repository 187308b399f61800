/*
 * Shared dialog behavior. Open marks the dialog open, which adds it to
 * DialogManager.OpenedDialogs; it then moves the dialog to the front, activates it, plays a random
 * open clip and runs the open animation. Close runs the close animation, and when the last tween
 * it created finishes, the object is deactivated and unregistered, OnClose runs, and then the
 * callback passed to Open runs. All motion uses LeanTween: the overlay fades in, the animation
 * target moves from m_initialPosition to the origin, and active buttons pop in one after another.
 * Subclasses change this through Open, Close, OnClose and the anim-target hooks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Utils;

public class DialogBase : MonoBehaviour
{
    /// <summary>
    /// Stored by each Open call, replacing the previous one, and invoked after OnClose.
    /// </summary>
    protected Action m_onClose;

    [Header("Animation")]

    [SerializeField]
    protected bool m_useRealtime;

    /// <summary>
    /// Start point of the open move and end point of the close move.
    /// </summary>
    [SerializeField]
    protected Vector3 m_initialPosition = Vector3.zero;

    [SerializeField]
    protected Image m_overlay;

    [SerializeField]
    protected GameObject m_animTarget;

    [SerializeField]
    protected float m_openTime = 0.35f;

    [SerializeField]
    protected float m_closeTime = 0.35f;

    [SerializeField]
    protected float m_overlayTime = 0.7f;

    /// <summary>
    /// Overlay opacity reached at the end of the fade-in and the starting point of the fade-out.
    /// </summary>
    [SerializeField]
    protected float m_overlayAlpha = 0.6f;

    [SerializeField]
    protected LeanTweenType m_openTween = LeanTweenType.easeOutSine;

    [SerializeField]
    protected LeanTweenType m_closeTween = LeanTweenType.easeInSine;

    [SerializeField]
    protected float m_buttonsTime = 0.5f;

    [SerializeField]
    protected float m_buttonsCloseTime = 0.25f;

    /// <summary>
    /// Stagger between consecutive active buttons in both the open and the close animation.
    /// </summary>
    [SerializeField]
    protected float m_buttonsDelay = 0.1f;

    [SerializeField]
    protected LeanTweenType m_buttonsTween = LeanTweenType.easeOutElastic;

    [SerializeField]
    protected LeanTweenType m_buttonsCloseTween = LeanTweenType.easeInElastic;

    /// <summary>
    /// When true, buttons close from the last array entry to the first.
    /// </summary>
    [SerializeField]
    protected bool m_buttonsCloseRevOrder;

    [SerializeField]
    protected GameObject[] m_buttons;

    [SerializeField]
    protected AudioSource m_audioSource;

    [SerializeField]
    protected AudioClip[] m_openClips;

    /// <summary>
    /// Built in Awake from m_openClips and used by OpenAudio to pick a clip index.
    /// </summary>
    protected RandomizeListChoice<AudioClip[]> m_openClipsRnd;

    private bool m_isOpen;

    /// <summary>
    /// The setter keeps DialogManager.OpenedDialogs in step. The value stays true through the close
    /// animation and becomes false only in its completion callback, so Open does nothing until the
    /// close finishes.
    /// </summary>
    public bool IsOpen
    {
        get { return m_isOpen; }
        private set
        {
            m_isOpen = value;

            if (IsOpen)
                DialogManager.Instance.OpenedDialogs.Add(this);
            else
                DialogManager.Instance.OpenedDialogs.Remove(this);
        }
    }

    #region Methods

    protected virtual void Awake()
    {
        m_openClipsRnd = new RandomizeListChoice<AudioClip[]>(m_openClips);
    }

    protected virtual void Start()
    {
        SetButtonsOnClick();
    }

    public void Open()
    {
        Open(null);
    }

    /// <summary>
    /// SetAsLastSibling draws the dialog above its siblings; the guard ignores Open while already
    /// open, keeping the first onClose.
    /// </summary>
    public virtual void Open(Action onClose)
    {
        if (!IsOpen)
        {
            IsOpen = true;

            gameObject.transform.SetAsLastSibling();
            m_onClose = onClose;
            gameObject.SetActive(true);

            OpenAudio();
            OpenAnimation();
        }
    }

    protected virtual void OnClose()
    {
    }

    /// <summary>
    /// Only starts the animation; deactivation, OnClose and the callback all wait for its
    /// completion.
    /// </summary>
    public virtual void Close()
    {
        if (IsOpen)
        {
            CloseAnimation(() =>
            {
                gameObject.SetActive(false);

                IsOpen = false;

                OnClose();

                if (m_onClose != null)
                    m_onClose();
            });
        }
    }

    /// <summary>
    /// Half the overlay fade, e.g. 0.7 s gives 0.35 s; zero without an overlay.
    /// </summary>
    protected float OverlayDelay()
    {
        return m_overlay ? (m_overlayTime * 0.5f) : 0f;
    }

    /// <summary>
    /// Example with defaults: 0.35 + 0.7 = 1.05 s.
    /// </summary>
    protected float OpenAndOverlayTime
    {
        get { return m_openTime + m_overlayTime; }
    }

    // Dialog animation

    private void OpenAnimation()
    {
        // Open overlay
        if (m_overlay)
        {
            // Alpha reset to zero so the fade always starts from transparent.
            m_overlay.color = new Color(m_overlay.color.r, m_overlay.color.g, m_overlay.color.b, 0f);
            LeanTween.value(m_overlay.gameObject,
                delegate(float t)
                {
                    m_overlay.color = new Color(m_overlay.color.r, m_overlay.color.g, m_overlay.color.b, t);
                },
                0f, m_overlayAlpha, m_overlayTime)
                .setUseEstimatedTime(m_useRealtime);
        }

        // Open animation
        if (m_animTarget)
        {
            AnimTargetOpenAnimation();
        }

        if (m_buttons != null)
        {
            // Buttons start at 90% of the target's arrival time: (0.35 + 0.35) * 0.9 = 0.63 s,
            // then 0.73, 0.83 and so on for each later active button.
            float delay = (m_openTime + OverlayDelay()) * 0.9f;
            float buttonDelay = 0f;

            for (int i = 0; i < m_buttons.Length; i++)
            {
                // Inactive buttons are skipped and do not add to the stagger.
                if (m_buttons[i].gameObject.activeSelf)
                {
                    m_buttons[i].transform.localScale = Vector3.zero;
                    LeanTween.scale(m_buttons[i], Vector3.one, m_buttonsTime)
                        .setDelay(delay + buttonDelay)
                        .setEase(m_buttonsTween)
                        .setUseEstimatedTime(m_useRealtime);

                    buttonDelay += m_buttonsDelay;
                }
            }
        }
    }

    protected virtual void AnimTargetOpenAnimation()
    {
        m_animTarget.transform.localPosition = m_initialPosition;
        LeanTween.moveLocal(m_animTarget, Vector3.zero, m_openTime)                
            .setEase(m_openTween)
            .setDelay(OverlayDelay())
            .setUseEstimatedTime(m_useRealtime);
    }

    /// <summary>
    /// Through the ref parameters the hook reports its tween as the new last tween and pushes the
    /// overlay fade back by half the close time.
    /// </summary>
    protected virtual void AnimTargetCloseAnimation(ref LTDescr lastDesc, ref float moveDelay)
    {
        lastDesc = LeanTween.moveLocal(m_animTarget, m_initialPosition, m_closeTime)
                            .setEase(m_closeTween)
                            .setDelay(moveDelay)
                            .setUseEstimatedTime(m_useRealtime);
        moveDelay += m_closeTime * 0.5f;
    }

    /// <summary>
    /// Tweens are created in the order buttons, target, overlay, and the completion is attached to
    /// the last one created. Example with defaults: buttons close from 0 s, moveDelay = 0.25 * 0.9
    /// = 0.225 s, the target moves back at 0.225 s, then moveDelay becomes 0.4 s and the overlay
    /// fades out from 0.4 s over 0.7 s.
    /// </summary>
    private void CloseAnimation(Action onComplete)
    {
        LTDescr lastDesc = null;

        float totalButtonsTime = 0f;

        // Close buttons
        if (m_buttons != null)
        {
            // One close duration whenever the array has entries, whatever the number of buttons or
            // whether any is active.
            totalButtonsTime = m_buttons.Length > 0 ? m_buttonsCloseTime : 0f;
            float buttonDelay = 0f;

            for (int i = 0; i < m_buttons.Length; i++)
            {
                int buttonId = i;

                if (m_buttonsCloseRevOrder)
                    buttonId = m_buttons.Length - i - 1;

                if (m_buttons[buttonId].gameObject.activeSelf)
                {
                    lastDesc = LeanTween.scale(m_buttons[buttonId], Vector3.zero, m_buttonsCloseTime)
                                        .setEase(m_buttonsCloseTween)
                                        .setDelay(buttonDelay)
                                        .setUseEstimatedTime(m_useRealtime);
                    buttonDelay += m_buttonsDelay;
                }
            }
        }

        float moveDelay = totalButtonsTime * 0.9f;

        // Close animation
        if (m_animTarget)
        {
            AnimTargetCloseAnimation(ref lastDesc, ref moveDelay);
        }

        // Close overlay
        if (m_overlay)
        {
            m_overlay.color = new Color(m_overlay.color.r, m_overlay.color.g, m_overlay.color.b, m_overlayAlpha);
            lastDesc = LeanTween.value(m_overlay.gameObject,
                delegate(float t)
                {
                    m_overlay.color = new Color(m_overlay.color.r, m_overlay.color.g, m_overlay.color.b, t);
                },
                m_overlayAlpha, 0f, m_overlayTime)
                .setDelay(moveDelay)
                .setUseEstimatedTime(m_useRealtime);
        }

        // Subscribe on complete
        if (lastDesc != null)
            lastDesc.setOnComplete(onComplete);
        else if (onComplete != null)
            onComplete();
    }

    protected virtual void OpenAudio()
    {
        // Open audio
        if (m_openClipsRnd == null)
            return;

        // A negative index is treated as no clip.
        var clipIndex = m_openClipsRnd.GetRandomIndex(false);
        if (m_audioSource && clipIndex >= 0)
        {
            m_audioSource.PlayOneShot(m_openClips[clipIndex]);
        }
    }

    /// <summary>
    /// Adds a click-sound listener to each entry that has a Button, only when an audio source is
    /// assigned.
    /// </summary>
    private void SetButtonsOnClick()
    {
        // Handle clicks on all buttons
        for (int i = 0; i < m_buttons.Length; i++)
        {
            var button = m_buttons[i].GetComponent<Button>();
            if (button && m_audioSource)
            {
                button.onClick.AddListener(() =>
                {
                    m_audioSource.PlayOneShot(DialogManager.ButtonClick);
                });
            }
        }
    }

    #endregion
}
