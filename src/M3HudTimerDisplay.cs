/*
 * Shows the match's remaining time as mm:ss, refreshed once a second by a coroutine, and switches
 * the text to a set color once the level's tasks are accomplished. The timer is found by the
 * M3Timer tag. If a timer exists but has no timeout, the parent object is hidden and no coroutine
 * starts.
 */
using UnityEngine;
using System.Collections;

public class M3HudTimerDisplay : MonoBehaviour {

    private MatchTimer matchTimer;
    private TextMesh textMesh;

    [SerializeField]
    private Color taskAccomplishedColor = Color.green;
	
    void Start ()
    {
		GameObject timerObject = GameObject.FindWithTag("M3Timer");
		if (null != timerObject)
		{
			matchTimer = timerObject.GetComponent<MatchTimer>();
		}

        textMesh = GetComponent<TextMesh>();
        UpdateText();
        // With no timer found, the coroutine still starts, but its loop exits at once and the text
        // stays empty.
        if (matchTimer && !matchTimer.HasTimeout)
        {
            transform.parent.gameObject.SetActive(false);
            return;
        }

        StartCoroutine("UpdateTextRoutine");
	}

    IEnumerator UpdateTextRoutine()
    {
        while (matchTimer)
        {
            UpdateText();
            yield return new WaitForSeconds(1f);
        }
    }

    void UpdateText()
    {
        if (matchTimer && matchTimer.HasTimeout)
        {
            float time = matchTimer.TimeToEnd;
            // E.g. 125.4 seconds gives 02:05; the clamp keeps 59.6 from rounding up to 60.
            int minutes = Mathf.Max(0, Mathf.FloorToInt(time / 60.0f));
            int seconds = Mathf.Clamp(Mathf.RoundToInt(time % 60.0f), 0, 59);

            textMesh.text = minutes.ToString ("00") + ":" + seconds.ToString ("00");
        }
        else {
            textMesh.text = string.Empty;
        }

        if (MatchThemUp.Instance.HasTasks () && MatchThemUp.Instance.IsTaskAccomplished ())
        {
            textMesh.color = taskAccomplishedColor;
        }
    }
}
