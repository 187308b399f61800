/*
 * Shows a localized message dialog with an optional icon; it pops in by scaling its animation
 * target from zero to full size after the overlay delay, and shrinks back to zero on close.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogSimpleClose : DialogBase
{
    #region Variables

    [SerializeField]
    private TextUtils.TextLocalization m_messageTextLoc;

    [SerializeField]
    private Image m_icon;

    #endregion

    #region Properties

    /// <summary>
    /// Proxies the TextID of the localization component, which chooses the displayed string.
    /// </summary>
    public string MessageID { get { return m_messageTextLoc.TextID; } set { m_messageTextLoc.TextID = value; } }

    public Image Icon { get { return m_icon; } }

    #endregion

    public override void Open(Action onClose)
    {
        if (!IsOpen)
        {
            m_initialPosition = Vector3.zero;
            base.Open(onClose);
            if (m_animTarget)
            {
                m_animTarget.transform.localScale = Vector3.zero;
                LeanTween.scale(m_animTarget, Vector3.one, m_openTime).setEase(m_openTween).setDelay(OverlayDelay()).setUseEstimatedTime(m_useRealtime);
            }
        }
    }

    public override void Close()
    {
        if (IsOpen)
        {
            base.Close();
            if (m_animTarget)
            {
                LeanTween.scale(m_animTarget, Vector3.zero, m_closeTime).setEase(m_closeTween).setUseEstimatedTime(m_useRealtime); ;
            }
        }
    }

    protected override void OnClose()
    {
        // Dropping the sprite on close keeps one message's icon from showing on the next.
        m_icon.sprite = null;
    }

    public void SetMultipleMessageIDs(params string[] messageIds)
    {
        // The single ID is cleared first so only the list of IDs drives the text.
        MessageID = string.Empty;
        m_messageTextLoc.SetMultipleTextIDs(messageIds);
    }

}
