/*
 * Turns a button on or off when one configured simple event fires. The handler is connected in
 * Awake and disconnected in OnDestroy. Enabled state is read from the 3D collider, or from the 2D
 * collider when there is none. Setting it also switches the renderers and activates or deactivates
 * every direct child.
 */
using UnityEngine;

/// <summary>
/// Special component that handles any simple event.
/// Can be customized to handle the following ActionTypes: enable, disable, toggle.
/// </summary>
public class ButtonEventHandler : MonoBehaviour
{
    public enum Action
    {
        EnableButton,
        DisableButton,
        ToggleButton
    }

    public SimpleEvents m_eventToHandle;
    public Action m_eventAction;

    private void Awake()
    {
        EventManager.Connect(m_eventToHandle, HandleEvent);
    }

    private void OnDestroy()
    {
        EventManager.Disconnect(m_eventToHandle, HandleEvent);
    }

    private void HandleEvent() // handle any simple event, using the parameters passed
    {
        switch (m_eventAction)
        {
            case Action.EnableButton:
                SetEnabled(true);
                break;
            case Action.DisableButton:
                SetEnabled(false);
                break;
            case Action.ToggleButton:
                // Toggle reads only collider state, so on an object with no collider of either
                // kind a toggle always enables.
                SetEnabled(!IsEnabled());
                break;
        }
    }

    bool IsEnabled()
    {
        Collider collider = GetComponent<Collider>();
        // A 3D collider takes precedence, and the 2D collider is checked only when none exists.
        if (collider)
            return collider.enabled;
        else
        {
            Collider2D collider2D = GetComponent<Collider2D>();
            return collider2D && collider2D.enabled;
        }
    }

    void SetEnabled(bool yes)
    {
        Collider collider = GetComponent<Collider>();
        if (collider)
            collider.enabled = yes;
        else
        {
            Collider2D collider2D = GetComponent<Collider2D>();
            if (collider2D)
                collider2D.enabled = yes;
        }

        // Renderer and SpriteRenderer are set independently, so both change when both are found.
        if (GetComponent<Renderer>())
            GetComponent<Renderer>().enabled = yes;

        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer)
            spriteRenderer.enabled = yes;

        // Only direct children are iterated here, and deeper descendants follow their parent's
        // active state.
        foreach (Transform t in transform)
            t.gameObject.SetActive(yes);
    }
}
