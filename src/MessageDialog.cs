/*
 * Shows a text message and, on Close, runs the callback given to Open before hiding itself. A null
 * callback is skipped.
 */
using System;
using UnityEngine;

public class MessageDialog : MonoBehaviour
{
    [SerializeField]
    private TextMesh m_messageText;

    private Action m_onClose;

    public void Open (string text, Action onClose)
    {
        m_messageText.text = text;
        m_onClose = onClose;

        gameObject.SetActive(true);
    }

    public void Close ()
    {
        if (m_onClose != null)
        {
            m_onClose();
        }

        gameObject.SetActive(false);
    }
}
