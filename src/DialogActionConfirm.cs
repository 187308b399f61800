/*
 * A confirm/reject dialog that callers configure before opening: they set localized message and
 * button text IDs, pick the reaction to each button (a MethodCall, a simple event, a plain Action,
 * or any mix), and choose which buttons and the coin image are shown. OnEnable applies the Hide
 * flags when Open activates the GameObject, so they must be set before Open. A click runs the
 * MethodCall, then the simple event, then the Action, and then closes if requested. Close resets
 * the handlers, events and visibility flags to their defaults but leaves the text IDs and the
 * CloseOnConfirm and CloseOnReject flags as they were.
 */
using System;
using TextUtils;
using UnityEngine;
using UnityEngine.UI;
using ZExtra;

public class DialogActionConfirm : DialogBase
{
    [SerializeField]
    private TextLocalization m_messageField;

    [SerializeField]
    private Button m_confirmButton;

    [SerializeField]
    private Text m_confirmText;

    [SerializeField]
    private TextLocalization m_confirmTextLoc;

    [SerializeField]
    private Button m_rejectButton;

    [SerializeField]
    private TextLocalization m_rejectTextLoc;

    [SerializeField]
    private Button m_closeButton;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Image m_confirmCoinImage;

    /// <summary>
    /// Plain callbacks set through SetConfirmHandler and SetRejectHandler; they run after the
    /// MethodCall and the simple event and are cleared by Close.
    /// </summary>
    private Action m_onConfirm;
    private Action m_onReject;

    /// <summary>
    /// Both start as true, so the reject button and the coin image stay hidden unless a caller
    /// turns them on; Close restores these same defaults.
    /// </summary>
    private bool m_hideRejectButton = true;
    private bool m_hideConfirmCoinImage = true;

    public string MessageID
    {
        get { return m_messageField.TextID; }
        set { m_messageField.TextID = value; }
    }

    public string ConfirmButtonTextId
    {
        get { return m_confirmTextLoc.TextID; }
        set { m_confirmTextLoc.TextID = value; }
    }

    public string RejectButtonTextId
    {
        get { return m_rejectTextLoc.TextID; }
        set { m_rejectTextLoc.TextID = value; }
    }

    public MethodCall ConfirmCallback
    {
        get;
        set;
    }

    public MethodCall RejectCallback
    {
        get;
        set;
    }

    /// <summary>
    /// Gates sending ConfirmEvent; the event value alone sends nothing.
    /// </summary>
    public bool SendSimpleConfirmEvent
    {
        get;
        set;
    }

    public bool SendSimpleRejectEvent
    {
        get;
        set;
    }

    public SimpleEvents ConfirmEvent
    {
        get;
        set;
    }

    public SimpleEvents RejectEvent
    {
        get;
        set;
    }

    /// <summary>
    /// Read only in OnEnable, so a change made while the dialog is already active shows only after
    /// it is re-enabled.
    /// </summary>
    public bool HideConfirmButton
    {
        get;
        set;
    }

    public bool HideRejectButton
    {
        get { return m_hideRejectButton; }
        set { m_hideRejectButton = value; }
    }

    public bool HideCloseButton
    {
        get;
        set;
    }

    public bool CloseOnConfirm
    {
        get;
        set;
    }

    public bool CloseOnReject
    {
        get;
        set;
    }

    public Image Icon
    {
        get { return m_icon; }
    }

    /// <summary>
    /// Localization ID for the confirm button in SetModeSimpleYesConfirm.
    /// </summary>
    public string IdTextYes
    {
        get { return "ID_YES"; }
    }

    public bool HideConfirmCoinImage
    {
        get { return m_hideConfirmCoinImage; }
        set { m_hideConfirmCoinImage = value; }
    }

    public void SetConfirmHandler(Action onConfirm)
    {
        m_onConfirm = onConfirm;
    }

    public void SetRejectHandler(Action onReject)
    {
        m_onReject = onReject;
    }

    /// <summary>
    /// Exposes the base fade target, so setting it before Open changes how dark the overlay
    /// becomes.
    /// </summary>
    public float OverlayAlpha
    {
        get { return m_overlayAlpha; }
        set { m_overlayAlpha = value; }
    }

    /// <summary>
    /// Runs inside base.Open when SetActive(true) activates the object, which happens before the
    /// button pop-in, so hidden buttons are skipped by that animation.
    /// </summary>
    private void OnEnable()
    {
        m_confirmButton.gameObject.SetActive(!HideConfirmButton);
        m_rejectButton.gameObject.SetActive(!HideRejectButton);
        m_closeButton.gameObject.SetActive(!HideCloseButton);
        m_confirmCoinImage.gameObject.SetActive(!HideConfirmCoinImage);
    }

    public override void Open(Action onClose)
    {
        if (!IsOpen)
        {
            // With a zero start position the base move tween goes from the origin to the origin,
            // so the target stays put and the scale tween below is the visible animation.
            m_initialPosition = Vector3.zero;

            base.Open(onClose);

            // Open animation
            if (m_animTarget)
            {
                // Starts at zero scale and grows after OverlayDelay, e.g. 0.35 s for a 0.7 s
                // overlay fade, the same delay as the base move tween.
                m_animTarget.transform.localScale = Vector3.zero;
                LeanTween.scale(m_animTarget, Vector3.one, m_openTime)
                    .setEase(m_openTween)
                    .setDelay(OverlayDelay())
                    .setUseEstimatedTime(m_useRealtime);
            }
        }
    }

    /// <summary>
    /// The reset runs before the IsOpen check, so calling Close on a closed dialog still restores
    /// the defaults.
    /// </summary>
    public override void Close()
    {
        m_onConfirm = null;
        m_onReject = null;
        ConfirmCallback = null;
        RejectCallback = null;
        SendSimpleConfirmEvent = false;
        SendSimpleRejectEvent = false;
        ConfirmEvent = SimpleEvents.Unknown;
        RejectEvent = SimpleEvents.Unknown;
        HideConfirmButton = false;
        HideRejectButton = true;
        HideCloseButton = false;
        HideConfirmCoinImage = true;

        if (IsOpen)
        {
            base.Close();

            // Close animation
            if (m_animTarget)
            {
                // This tween starts at once and its completion is not tracked; the object is
                // deactivated when the tween the base class tracks finishes.
                LeanTween.scale(m_animTarget, Vector3.zero, m_closeTime)
                    .setEase(m_closeTween)
                    .setUseEstimatedTime(m_useRealtime);
            }
        }
    }

    /// <summary>
    /// Called from the base close completion after deactivation; each caller must set Icon again.
    /// </summary>
    protected override void OnClose()
    {
        m_icon.sprite = null;
    }

    /// <summary>
    /// Close comes last, so all three handlers run before it resets them; when CloseOnConfirm is
    /// true, anything a handler set on this dialog is reset as well.
    /// </summary>
    public void OnConfirmButtonClicked()
    {
        if (ConfirmCallback != null && ConfirmCallback.IsValid())
            ConfirmCallback.Run();

        if (SendSimpleConfirmEvent)
            EventManager.SendSimpleEvent(ConfirmEvent);

        if (m_onConfirm != null)
            m_onConfirm();

        if (CloseOnConfirm)
            Close();
    }

    public void OnRejectButtonClicked()
    {
        if (RejectCallback != null && RejectCallback.IsValid())
            RejectCallback.Run();

        if (SendSimpleRejectEvent)
            EventManager.SendSimpleEvent(RejectEvent);

        if (m_onReject != null)
            m_onReject();

        if (CloseOnReject)
            Close();
    }

    /// <summary>
    /// Leaves HideCloseButton and the reject handler untouched.
    /// </summary>
    public void SetModeSimpleYesConfirm(string messageId)
    {
        ConfirmButtonTextId = IdTextYes;
        CloseOnConfirm = true;
        HideConfirmButton = false;
        HideRejectButton = true;
        MessageID = messageId;
    }

    /// <summary>
    /// Hides both action buttons, so only the close button, if shown, can dismiss the dialog.
    /// </summary>
    public void SetModeSimpleClose(string messageId)
    {
        HideConfirmButton = true;
        HideRejectButton = true;
        MessageID = messageId;
    }

    /// <summary>
    /// Writes the price straight into the confirm label, e.g. 150 becomes "150", shows the coin
    /// image, and keeps the dialog open after confirm, so the confirm handler decides when to call
    /// Close.
    /// </summary>
    public void SetModeBuyWithCoinsConfirm(string messageId, int coins)
    {
        m_confirmText.text = coins.ToString();
        CloseOnConfirm = false;
        HideConfirmButton = false;
        HideRejectButton = true;
        HideConfirmCoinImage = false;
        MessageID = messageId;
    }
}
