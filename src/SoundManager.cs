// The app's sound player, kept across scenes: the background music source and the effects source.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource musicSource;
    public AudioSource fxSource;
    public AudioClip homeMusic;
    public AudioClip BM_MO_KHOA;
    public AudioClip NHO_BM_QUAY_VIDEO;
    public AudioClip KE_HOACH_HOC_TAP;
    public AudioClip CON_HOAN_THANH_3_BH;

    void Awake()
    {
        // The first instance wins: any later copy destroys its own object, and the survivor is
        // kept across scene loads.
        if (instance != null && instance != this) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// All effects share one source, so a new effect cuts off one that is still playing.
    /// </summary>
    public void PlayFxSound(AudioClip clip)
    {
        fxSource.clip = clip;
        fxSource.Play();
    }

    /// <summary>
    /// Music always loops and restarts from the beginning, even when the same clip is already
    /// playing.
    /// </summary>
    public void PlayMusicBackGround(AudioClip clip)
    {
        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.Play();
    }

    /// <summary>
    /// Passing true pauses the music; passing false resumes it from where it stopped.
    /// </summary>
    public void PauseIsPlayMusicBackGround(bool pause)
    {
        if (pause) musicSource.Pause();
        else musicSource.UnPause();
    }

    public void PauseFxAndMusic()
    {
        fxSource.Pause();
        musicSource.Pause();
    }

    public void PlayFxAndMusic()
    {
        fxSource.UnPause();
        musicSource.UnPause();
    }

    public void StopfxSource() { fxSource.Stop(); }

    public void StopMusic() { musicSource.Stop(); }

    public void ChangeMusicEn() { PlayMusicBackGround(homeMusic); }
}
