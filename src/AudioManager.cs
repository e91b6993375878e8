using UnityEngine;

/// <summary>
/// Plays the UI's sound clips on one AudioSource.
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
    private AudioSource mAudioSource;

    public void PlayAudio(AudioClip clip)
    {
        if (mAudioSource == null)
        {
            mAudioSource = gameObject.AddComponent<AudioSource>();
        }
        mAudioSource.clip = clip;
        mAudioSource.Play();
    }
}
