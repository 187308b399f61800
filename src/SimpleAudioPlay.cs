/*
 * Plays one-shot clips through the AudioSource that RequireComponent keeps on this object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SimpleAudioPlay : MonoBehaviour
{
    private AudioSource m_audioSource;

    private void Start()
    {
        // PlayOneShot needs this set first; before Start runs, the field is null.
        m_audioSource = GetComponent<AudioSource>();
    }

    public void PlayOneShot(AudioClip audioClip)
    {
        m_audioSource.PlayOneShot(audioClip, m_audioSource.volume);
    }
}
