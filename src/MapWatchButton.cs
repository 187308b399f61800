/*
 * Handles the watch button on the map. When time rewind is allowed, it turns the hour hand by a
 * set number of hours, plays the show animations and a click sound, and ignores further clicks
 * until the turn finishes.
 */
using UnityEngine;

public class MapWatchButton : MonoBehaviour
{
    public float m_tweenTime = 1.2f;
    public int m_hoursToRotate = 2;
    public Transform m_hoursArrow;
    public Animator m_timeOverlay;

    [SerializeField]
    private AudioClip m_clickClip;

    /// <summary>
    /// Each hour is 30 degrees of the dial. With 2 hours the target drops from 270 to 210, and it
    /// keeps accumulating across clicks.
    /// </summary>
    private float m_targetAngle = 270f;
    private bool m_isActive = true;

    public void OnClick()
    {
        if (m_isActive)
        {
			EventManager.SendSimpleEvent(SimpleEvents.Tutorial1);

			// The tutorial event and the click event are both sent even when rewind is not
			// allowed.
			if (MapManager.IsTimeRewindAllowed())
            {
				m_isActive = false;

				m_targetAngle -= m_hoursToRotate * 30;

				LeanTween.rotateZ(
				    m_hoursArrow.gameObject, m_targetAngle, m_tweenTime)
				    .setEase(LeanTweenType.easeInSine)
				    .setOnComplete(() =>
				    {
				        m_isActive = true;
				    });

				GetComponent<Animator>().SetTrigger("Show");
				m_timeOverlay.SetTrigger("Show");
                
				AudioManager.PlaySfx(m_clickClip);
			}

			EventManager.SendSimpleEvent(SimpleEvents.MapClickWatchButton);
        }
    }
} 
