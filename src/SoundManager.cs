/*
 * Plays looping background music from one AudioSource, which is added on first use and kept on the
 * singleton that persists across scenes.
 */
using MoreMountains.Tools;
using UnityEngine;

public class SoundManager : MMPersistentSingleton<SoundManager>
{
    /// <summary>
    /// Null until music plays.
    /// </summary>
    public AudioSource SourceBGM { get; protected set; }

    public void PlayBGM(AudioClip clip)
    {
        if (SourceBGM == null)
            SourceBGM = gameObject.AddComponent<AudioSource>();
        SourceBGM.clip = clip;
        SourceBGM.loop = true;
        SourceBGM.Play();
    }
}
