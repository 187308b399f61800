/*
 * After an optional delay, fades a UI text to transparent while moving it at a fixed velocity,
 * then calls BeforeDestroy and destroys its object. Child text objects get the outline's color
 * with the same fading alpha.
 */
using System;
using System.Collections;
using UnityEngine;

public class MessageFader : MonoBehaviour
{
    [SerializeField]
    private float m_delay = 1f;

    [SerializeField]
    private float m_fadeOutTime = 1f;

    [SerializeField]
    private Vector2 m_velocity = Vector2.zero;

    /// <summary>
    /// Starts as an empty action, so it can be called without a null check.
    /// </summary>
    public Action BeforeDestroy = () => { };

    private IEnumerator Start()
    {
        UnityEngine.UI.Text guiText = GetComponent<UnityEngine.UI.Text>();
        UnityEngine.UI.Outline guiTextShadow = GetComponent<UnityEngine.UI.Outline>();

        if (m_delay > 0)
        {
            yield return new WaitForSeconds(m_delay);
        }

        var startTime = Time.time;

        Color color = guiText.color;
        Color shadowColor = guiTextShadow.effectColor;
        float start = color.a;

        // Alpha falls linearly from its start value to zero over m_fadeOutTime; e.g. halfway
        // through, a start alpha of 1 is 0.5. The loop ends once alpha drops below 0.01.
        while (color.a >= 0.01f)
        {
            color.a = Mathf.Lerp(start, 0, (Time.time - startTime) / m_fadeOutTime);
            shadowColor.a = color.a;
            guiText.color = color;
            SetChildrenColor(shadowColor);

            transform.position += (Vector3)m_velocity * Time.deltaTime;

            yield return null;
        }

        BeforeDestroy();

        Destroy(gameObject);
    }

    private void SetChildrenColor(Color newColor)
    {
        // Each direct child is expected to have a GUIText component.
        foreach (Transform t in transform)
        {
            t.GetComponent<GUIText>().color = newColor;
        }
    }
}
