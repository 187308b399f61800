/*
 * Plays one-shot clips through the AudioSource that RequireComponent keeps on this object.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SimpleAudioPlay : MonoBehaviour
{
    private AudioSource m_audioSource;

    public SimpleAudioPlay()
    {
    }

    private void Start()
    {
        // PlayOneShot needs this set first; before Start runs, the field is null.
        this.m_audioSource = base.GetComponent<AudioSource>();
    }

    public void PlayOneShot(AudioClip audioClip)
    {
        this.m_audioSource.PlayOneShot(audioClip, this.m_audioSource.volume);
    }
}
