/*
 * Acts as the single scene-wide point for on-screen combat feedback. It stacks text messages,
 * spawns coloured damage text at world positions and fires the "Show" trigger on the animators for
 * headshot, miss, victory, defeat and infection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HudMessenger : MonoBehaviour
{
    public static HudMessenger Instance
    {
        get 
        { 
            return s_instance;
        }
    }

	/// <summary>
	/// Each new message is placed above the previous one, at its y plus its height from
	/// GetRectSizeByScale. The first message goes at y 0.7, and x is always m_offsetX.
	/// </summary>
	public void AddMessage(string message)
    {
        var hudMessage = Instantiate(m_hudMessagePrefab);

        var pos = hudMessage.transform.position;
        pos.x = m_offsetX;
        if (m_topGuiText != null)
        {
            pos.y = m_topGuiText.transform.position.y + m_topGuiText.GetComponent<RectTransform>().GetRectSizeByScale().y;
        }
        else
        {
            pos.y = 0.7f;
        }
        hudMessage.transform.position = pos;
        // The newest message becomes the anchor for the next one.
        m_topGuiText = hudMessage;
        hudMessage.text = message;
    }

    public void AddHealthLost(Vector3 worldPos, string message, Color color)
    {
        var healthLostMessage = Instantiate(m_healthLostMessagePrefab, worldPos, Quaternion.identity);
        healthLostMessage.text = message;
        healthLostMessage.color = color;
    }

    public void ShowHeadshot()
    {
        m_headShotAnim.SetTrigger("Show");
    }

    public void ShowVictory()
    {
        m_victoryAnim.SetTrigger("Show");
    }

    public void ShowDefeat()
    {
        m_defeatAnim.SetTrigger("Show");
    }

    public void ShowMiss()
    {
        m_missAnim.SetTrigger("Show");
    }

    public void ShowInfected()
    {
        m_infectedAnim.SetTrigger("Show");
    }

    /// <summary>
    /// If a second instance wakes, it logs an error and leaves the first as Instance.
    /// </summary>
    void Awake()
    {
        if (s_instance)
        {
            Debug.LogError("Attempt to initialize singleton " + name +
                " second time.");
        }
        else
        {
            s_instance = this;
        }
    }

    [SerializeField] private Text m_hudMessagePrefab;
    [SerializeField] private Text m_healthLostMessagePrefab;
    [SerializeField] private Animator m_headShotAnim;
    [SerializeField] private Animator m_missAnim;
    [SerializeField] private Animator m_victoryAnim;
    [SerializeField] private Animator m_defeatAnim;
    [SerializeField] private Animator m_infectedAnim;
    [SerializeField][Range(0f, 10f)] private float m_offsetX = 0.5f;
    private Text m_topGuiText;
    private static HudMessenger s_instance;
}
