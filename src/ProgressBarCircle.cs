/*
 * Exposes a Value that drives an image's fill amount, clamping negative values to zero, and starts
 * the image empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarCircle : MonoBehaviour
{
    [SerializeField]
    private Image m_progressBarImage;

    public float Value
    {
        get
        {
            return m_value;
        }
        set
        {
            m_value = value < 0 ? 0 : value;
            m_progressBarImage.fillAmount = m_value;
        }
    }

    private float m_value;

    private void Start()
    {
        m_progressBarImage.fillAmount = 0f;
    }

}
