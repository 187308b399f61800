/*
 * Plays clips on the attached AudioSource a set number of times or endlessly, with an optional
 * random start delay, random pitch and random clip choice. A static list shared by all instances
 * records which clips are sounding, so a per-component limit can skip a clip that is already
 * playing too often elsewhere; LeanTween removes each entry once the clip's length has passed.
 */
using Assets.Scripts.Utils;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayRepeat : MonoBehaviour
{
    #region Fields

    private const int c_repeatEndlessValue = -1;
    private static List<AudioClip> m_playingClips = new List<AudioClip>();

    [SerializeField] private bool m_playOnAwake;

    /// <summary>
    /// A value of -1 in either the limit or the repeat count means there is no limit.
    /// </summary>
    [SerializeField] private int m_samePlayingClipsLimit = c_repeatEndlessValue;
    [SerializeField] private int m_repeatCount = 1;
    [SerializeField] private float m_repeatDelay = 0.5f;
    [SerializeField] private bool m_stopAudioSource = true;

    [SerializeField] private float m_pitchMin = 1f;
    [SerializeField] private float m_pitchMax = 1f;
    [Space(20f)]
    [Header("Randomize Pitch")]
    [SerializeField] private bool m_randomizePitch;

    [Space(20f)]
    [Header("Randomize clip")]
    [SerializeField] private bool m_randomizeClip;
    [SerializeField] private AudioClip[] m_clips;

    [Space(20f)]
    [Header("Randomize start delay")]
    [SerializeField] private bool m_randomizeStartDelay;
    [SerializeField] private Vector2 m_startDelay;

    private int m_repeates;
    private RandomizeListChoice<AudioClip[]> m_audioClipsRnd;
    private AudioSource m_audioSource;

    #endregion

    #region Worker methods

    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>();
        m_audioClipsRnd = new RandomizeListChoice<AudioClip[]>(m_clips);
        if (m_playOnAwake)
        {
            Play();
        }
    }

    public void Play()
    {
        Play(null);
    }

    public void Play(System.Action onPlayCompleted)
    {
        // Each Play ends a loop still running (whose onPlayCompleted is then not called) and
        // restarts the count, so a count of 3 gives three passes of the loop.
        StopAllCoroutines();
        m_repeates = m_repeatCount;
        StartCoroutine(PlayRepeat(onPlayCompleted));
    }

    /// <summary>
    /// Stopping ends every coroutine on this component, so onPlayCompleted is not called, while
    /// list entries still expire on their LeanTween timers.
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
        if (m_stopAudioSource)
        {
            m_audioSource.Stop();
        }
    }

    private IEnumerator PlayRepeat(System.Action onPlayCompleted)
    {
        if (m_randomizeStartDelay)
        {
            yield return new WaitForSeconds(Random.Range(m_startDelay.x, m_startDelay.y));
        }
        if (m_randomizePitch)
        {
            m_audioSource.pitch = Random.Range(m_pitchMin, m_pitchMax);
        }
        while (m_repeates == c_repeatEndlessValue || m_repeates > 0)
        {
            if (m_repeates != c_repeatEndlessValue)
            {
                m_repeates--;
            }

            AudioClip clip = null;
            if (m_randomizeClip)
            {
                clip = m_clips[m_audioClipsRnd.GetRandomIndex(false)];
            }
            else
            {
                clip = m_audioSource.clip;
            }

            // When the limit is reached the clip is skipped, but the pass still uses up a repeat
            // and waits the repeat delay; with a limit of 2 and two copies of the clip already
            // listed, a third instance stays silent for that pass.
            if (m_samePlayingClipsLimit == c_repeatEndlessValue || m_playingClips.Count(c => c.Equals(clip)) < m_samePlayingClipsLimit)
            {
                m_playingClips.Add(clip);
                LeanTween.delayedCall(clip.length, () => { m_playingClips.Remove(clip); });
                m_audioSource.clip = clip;
                m_audioSource.Play();
                yield return new WaitForSeconds(m_audioSource.clip.length);
            }
            yield return new WaitForSeconds(m_repeatDelay);
        }

        if (onPlayCompleted != null)
        {
            onPlayCompleted();
        }
    }

    #endregion
}
