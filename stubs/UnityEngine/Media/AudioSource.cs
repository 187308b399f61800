// Part of the stand-in for the Unity engine: audio components without output. A played clip counts as playing for its length.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_playing;
        private float m_start;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }

        public bool isPlaying
        {
            get { return m_playing && clip != null && (loop || (Time.time - m_start) * Mathf.Abs(pitch) < clip.length); }
        }

        public void Play()
        {
            m_playing = true;
            m_start = Time.time;
        }

        public void Stop() { m_playing = false; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class AudioListener : Behaviour
    {
        public static bool pause { get; set; }
    }

    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }
}
