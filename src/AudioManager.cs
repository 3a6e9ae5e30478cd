using UnityEngine;

/// <summary>
/// Plays the game's sounds once each on its AudioSource; the master volume is the listener's.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    AudioSource Source;

    void Awake()
    {
        Instance = this;
        Source = GetComponent<AudioSource>();
    }

    public static void PlaySFX(AudioClip _clip, float _volume = 1f)
    {
        Instance.Source.PlayOneShot(_clip, _volume);
    }

    public static void SetVolume_Master(float _volume)
    {
        AudioListener.volume = _volume;
    }
}
