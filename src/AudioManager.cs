/*
 * Keeps one persistent manager that switches the music and effect groups of a mixer on or off and
 * plays one-shot effects through a shared source; Start applies the player's saved settings, so
 * GamePlayer must exist by then.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    #region Fields

    [SerializeField] private AudioMixer m_masterMixer;
    [SerializeField] private AudioSource m_sfxAudioSource;

    private static AudioManager m_instance;

    #endregion

    #region Properties

    public static AudioManager Instance { get { return m_instance; } }
    public static bool IsInstantiated { get { return m_instance != null; } }

    public AudioMixer MasterMixer { get { return m_masterMixer; } }

    #endregion

    #region Worker methods   

    private void Awake()
    {
        // Check for instance
        if (m_instance)
        {
            // Enable only one instance of the manager
            Debug.LogError("Attempt to initialize singleton " + name + " second time.");
        }
        else
        {
            m_instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start()
    {
        SetMusic(GamePlayer.Instance.GetSoundSetting());
        SetSfx(GamePlayer.Instance.GetSfxSetting());
    }

    /// <summary>
    /// Off sets the exposed MusicVolume parameter to -80 dB, the mixer's silent floor, and on
    /// clears the override so the value from the mixer snapshot returns rather than a fixed level.
    /// </summary>
    public void SetMusic(bool isOn)
    {
        if (isOn)
        {
            m_masterMixer.ClearFloat("MusicVolume");
        }
        else
        {
            m_masterMixer.SetFloat("MusicVolume", -80f);
        }
    }

    public void SetSfx(bool isOn)
    {
        if (isOn)
        {
            m_masterMixer.ClearFloat("SfxVolume");
        }
        else
        {
            m_masterMixer.SetFloat("SfxVolume", -80f);
        }
    }

    /// <summary>
    /// Goes through Instance, so it needs the manager's Awake to have run.
    /// </summary>
    public static void PlaySfx(AudioClip clip)
    {
        Instance.PlaySfxInternal(clip);
    }

    private void PlaySfxInternal(AudioClip clip)
    {
        m_sfxAudioSource.PlayOneShot(clip);
    }

    #endregion	
}
