/*
 * Animates a percentage bar for one player value, read each frame from a dictionary data source
 * under a raw key and a normalized key. Two fill images are kept: one jumps to the new normalized
 * value at once, and the other eases toward it at a speed chosen so the gap closes in the tween
 * time. While the two fills differ, colors mark growth or loss and the icon pulses. Once they
 * meet, normal colors return and the pulse stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapParamBar : MonoBehaviour
{
    public Image m_icon;
    public Image m_bar;
    public Image m_fill;
    public Image m_fillImmediate;
    public Text m_text;

    public DictionaryDataSource m_dataSource;
    public string dataSourceName;
    public string dataSourceNameNormalized;
    /// <summary>
    /// Raw value from the previous frame. A change in it, not in the normalized value, starts a new
    /// tween.
    /// </summary>
    private float m_lastValue;

    public float m_tweenTime = 0.75f;

    public Color m_colorFillNormal = Color.black;
    public Color m_colorFillGrow = Color.green;
    public Color m_colorFillReduce = Color.red;

    public Color m_backColorNormal = Color.yellow;
    public Color m_backColorGrow = Color.green;
    public Color m_backColorReduce = Color.red;

    /// <summary>
    /// Fill units per second for the easing image. It is recomputed at each change so the remaining
    /// gap closes in m_tweenTime, e.g. a gap of 0.3 over 0.75 s gives 0.4 per second.
    /// </summary>
    private float m_speed;

    /// <summary>
    /// Handle of the looping icon pulse. Null means no pulse is running, which keeps StartScaleIcon
    /// from stacking tweens.
    /// </summary>
    private LTDescr m_scaleIconDesc;

    /// <summary>
    /// Both fills start at the normalized value, so the first display shows no animation. Both
    /// dictionary entries must hold boxed floats, or the casts throw.
    /// </summary>
    private void Start()
    {
        var data = m_dataSource.GetData();
        float val = (float)data[dataSourceNameNormalized];
        m_lastValue = (float)data[dataSourceName];
        m_fillImmediate.fillAmount = val;
        m_fill.fillAmount = val;
        m_text.text = Mathf.RoundToInt(val * 100f) + "%";
    }

    private void Update()
    {
        var data = m_dataSource.GetData();
        float val = (float)data[dataSourceName];
        float valNorm = (float)data[dataSourceNameNormalized];

        // Both directions do the same work here. The direction is chosen below by comparing the
        // two fills.
        if (m_lastValue < val)
        {
            m_fillImmediate.fillAmount = valNorm;
            m_speed = Mathf.Abs(m_fillImmediate.fillAmount - m_fill.fillAmount) / m_tweenTime;
            StartScaleIcon();
        }
        else if (m_lastValue > val)
        {
            m_fillImmediate.fillAmount = valNorm;
            m_speed = Mathf.Abs(m_fillImmediate.fillAmount - m_fill.fillAmount) / m_tweenTime;
            StartScaleIcon();
        }

        // The 0.0001 tolerance treats the fills as equal once float steps leave them nearly the
        // same.
        if (Mathf.Abs(m_fill.fillAmount - m_fillImmediate.fillAmount) > 0.0001f)
        {
            Color backColor;

            // Growing: the immediate fill shows the new, larger part in the grow color, and the
            // easing fill is drawn on top in the normal color, so the new part appears to fill in.
            if (m_fill.fillAmount < m_fillImmediate.fillAmount)
            {
                m_fillImmediate.color = m_colorFillGrow;
                m_fill.color = m_colorFillNormal;
                m_fill.transform.SetAsLastSibling();

                backColor = m_backColorGrow;
                m_icon.color = backColor;
                m_bar.color = backColor;
                m_text.color = backColor;
            }
            else
            {
                // Shrinking: the immediate fill, in the normal color, is drawn on top of the
                // easing fill, leaving the lost part visible in the reduce color as it drains.
                m_fillImmediate.color = m_colorFillNormal;
                m_fill.color = m_colorFillReduce;
                m_fillImmediate.transform.SetAsLastSibling();

                backColor = m_backColorReduce;
                m_icon.color = backColor;
                m_bar.color = backColor;
                m_text.color = backColor;
            }

            // Step toward the target. If the step passes it, the sign of the gap flips and the
            // fill snaps to the target, e.g. a gap of 0.01 with a step of 0.02 lands exactly.
            float speedDir = Mathf.Sign(m_fillImmediate.fillAmount - m_fill.fillAmount);
            m_fill.fillAmount += speedDir * Time.deltaTime * m_speed;

            if (Mathf.Sign(m_fillImmediate.fillAmount - m_fill.fillAmount) != speedDir)
            {
                m_fill.fillAmount = m_fillImmediate.fillAmount;
            }
        }
        else
        {
            var backColor = m_backColorNormal;
            m_icon.color = backColor;
            m_bar.color = backColor;
            m_text.color = backColor;

            StopScaleIcon();
        }

        // The text changes only when the raw value changes, showing the normalized value as a
        // rounded percent, e.g. 0.456 becomes 46%.
        if (m_lastValue != val)
        {
            m_text.text = Mathf.RoundToInt(valNorm * 100f) + "%";
        }

        m_lastValue = val;
    }

    /// <summary>
    /// Starts a 0.2 s ping-pong scale to 1.1 only if no pulse is already running.
    /// </summary>
    private void StartScaleIcon()
    {
        if (m_scaleIconDesc == null)
        {
            m_scaleIconDesc = LeanTween.scale(m_icon.gameObject, Vector3.one * 1.1f, 0.2f).setLoopPingPong();
        }
    }

    /// <summary>
    /// Cancels every tween on the icon object, then eases it back to unit scale over 0.1 s.
    /// Clearing the handle lets the next change start a new pulse.
    /// </summary>
    private void StopScaleIcon()
    {
        if (m_scaleIconDesc != null)
        {
            m_scaleIconDesc = null;
            LeanTween.cancel(m_icon.gameObject);
            LeanTween.scale(m_icon.gameObject, Vector3.one, 0.1f);
        }
    }
}
