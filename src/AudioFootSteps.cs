/*
 * Loops footstep clips on the attached AudioSource while Play is in effect. Each pass picks a clip
 * index through the randomizer, plays that clip, and waits for its length and then the repeat
 * delay, until Stop ends the coroutine.
 */
using Assets.Scripts.Utils;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioFootSteps : MonoBehaviour
{
    #region Fields

    [SerializeField] private float m_repeatDelay = 0.5f;
    [SerializeField] private bool m_stopAudioSource = true;

    [SerializeField] private float m_pitchMin = 1f;
    [SerializeField] private float m_pitchMax = 1f;
    [Space(20f), Header("Randomize Pitch")]
    [SerializeField] private bool m_randomizePitch;

    [SerializeField] private AudioClip[] m_clips;

    private IEnumerator m_coro;
    private RandomizeListChoice<AudioClip[]> m_audioClipsRnd;
    private AudioSource m_audioSource;

    #endregion

    #region Worker methods

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
        m_audioClipsRnd = new RandomizeListChoice<AudioClip[]>(m_clips);
    }

    public void Play()
    {
        // Only one loop runs at a time; Stop clears the handle so that a later Play can start a
        // new one.
        if (m_coro == null)
        {
            m_coro = PlayRepeat();
            StartCoroutine(m_coro);
        }
    }

    public void Stop()
    {
        if (m_coro != null)
        {
            StopCoroutine(m_coro);
            m_coro = null;
        }
        if (m_stopAudioSource)
        {
            m_audioSource.Stop();
        }
    }

    private IEnumerator PlayRepeat()
    {
        // The pitch is drawn once per Play, so every step in one walk shares it; with both bounds
        // at 1 it stays unchanged.
        if (m_randomizePitch)
        {
            m_audioSource.pitch = Random.Range(m_pitchMin, m_pitchMax);
        }
        while (true)
        {
            var clip = m_clips[m_audioClipsRnd.GetRandomIndex(false)];

            m_audioSource.clip = clip;
            m_audioSource.Play();
            yield return new WaitForSeconds(clip.length);

            yield return new WaitForSeconds(m_repeatDelay);
        }
    }

    #endregion
}
