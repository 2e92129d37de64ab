using UnityEngine;

/// <summary>
/// Plays one-off sound effects through its AudioSource, so overlapping calls are all heard.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
    public AudioSource audioSource;

    protected void Awake()
    {
        _instance = this;

        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
        }
    }

    public void PlaySFX(AudioClip clip, float volume)
    {
        audioSource.PlayOneShot(clip, volume);
    }
}
