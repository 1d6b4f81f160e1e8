/*
 * Lazily created, scene-persistent audio hub with three AudioSources for looping music, looping
 * ambience and one-shot effects. Music volume, effect volume and voice-over on/off live in
 * PlayerPrefs; the static setters update both the prefs and the live sources. Ambience follows the
 * effect setting, and music and ambience play at 80% of their setting. Dialog ducking and fading
 * change the sources directly, then restore from prefs or from volumes saved by FadeMusicOut.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class SoundManager : MonoBehaviour
{
    AudioSource musicSrc;
    AudioSource ambientSrc;
    AudioSource effectSrc;

    static SoundManager instance;
    public static SoundManager Instance
    {
        get
        {
            // Creates the manager on first access only while playing; in edit mode with no
            // instance this returns null.
            if (instance == null && Application.isPlaying)
            {
                GameObject container = new GameObject("SoundManagerContainer");
                DontDestroyOnLoad(container);
                container.AddComponent<SoundManager>();
                instance = container.GetComponent<SoundManager>();
            }

            return instance;
        }
    }

    static bool _voEnabled;
    public static bool VOEnabled
    {
        get { return _voEnabled; }
        set
        {
            _voEnabled = value;
            // Each assignment also writes the pref, including the one Awake makes with the loaded
            // value.
            PlayerPrefs.SetInt("VOEnabled", value ? 1 : 0);
        }
    }

    public static float MusicVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("MusicVolume", 1f);
        }

        set
        {
            Instance.musicVolume = value;
            PlayerPrefs.SetFloat("MusicVolume", value);
        }
    }

    public static float EffectVolume
    {
        get
        {
            return PlayerPrefs.GetFloat("EffectVolume", 1f);
        }

        set
        {
            Instance.effectVolume = value;
            PlayerPrefs.SetFloat("EffectVolume", value);
        }
    }

    /// <summary>
    /// The getter returns the source volume after the 0.8 scaling, so a setting of 0.5 reads back
    /// as 0.4.
    /// </summary>
    public float musicVolume
    {
        get
        {
            return musicSrc.volume;
        }
        set
        {
            musicSrc.volume = value * 0.8f;
        }
    }

    float effectVolume
    {
        get
        {
            return effectSrc.volume;
        }
        set
        {
            effectSrc.volume = value;
            ambientSrc.volume = value * 0.8f;
        }
    }

    public void Awake()
    {
        musicSrc = gameObject.AddComponent<AudioSource>();
        ambientSrc = gameObject.AddComponent<AudioSource>();
        effectSrc = gameObject.AddComponent<AudioSource>();

        // Applies saved settings, defaulting to full volume and voice-over on.
        musicVolume = MusicVolume;
        effectVolume = EffectVolume;
        VOEnabled = PlayerPrefs.GetInt("VOEnabled", 1) == 1;

        uiClickSnd = Resources.Load<AudioClip>("Effects/UI_Click");
    }

    #region Play Sounds
    AudioClip uiClickSnd;
    public void PlayClick()
    {
        PlayEffectOnce(uiClickSnd);
    }

    public void PlayVOOnce(AudioClip[] snds, float volumePercent = 1f)
    {
        if (!VOEnabled)
            return;

        PlayEffectOnce(snds, volumePercent);
    }

    public void PlayVOOnce(AudioClip snd, float volumePercent = 1f)
    {
        if (!VOEnabled)
            return;

        PlayEffectOnce(snd, volumePercent);
    }

    /// <summary>
    /// With the vo flag set, voice-over muting applies to the delayed sound too.
    /// </summary>
    public IEnumerator PlayDelayedEffectOnce(AudioClip[] snd, float delay, bool vo = false, float volumePercent = 1f)
    {
        // The checks run before the wait, so toggling VOEnabled during the delay has no effect;
        // nothing plays unless the caller runs this with StartCoroutine.
        if (snd == null || (vo && !VOEnabled))
            yield break;

        yield return new WaitForSeconds(delay);
        PlayEffectOnce(snd, volumePercent);
    }

    public IEnumerator PlayDelayedEffectOnce(AudioClip snd, float delay, bool vo = false, float volumePercent = 1f)
    {
        if (snd == null || (vo && !VOEnabled))
            yield break;

        yield return new WaitForSeconds(delay);
        PlayEffectOnce(snd, volumePercent);
    }
    
    public void PlayEffectOnce(AudioClip[] snds, float volumePercent = 1f)
    {
        if(snds == null || snds.Length == 0)
            return;

        // Integer Random.Range excludes the upper bound, so every index can be chosen.
        PlayEffectOnce(snds[UnityEngine.Random.Range(0, snds.Length)], volumePercent);
    }

    public void PlayEffectOnce(AudioClip snd, float volumePercent = 1f)
    {
        if (snd == null)
            return;

        // PlayOneShot lets effects overlap on one source; volumePercent scales the source volume.
        effectSrc.PlayOneShot(snd, volumePercent);
    }

    public void PlayMusicOnce(AudioClip snd)
    {
        musicSrc.Stop();
        musicSrc.loop = false;
        musicSrc.clip = snd;
        musicSrc.Play();
    }

    public void PlayMusicLoop(AudioClip music, AudioClip ambient)
    {
        // A new clip starts silent and fades to 80% of the music setting over half a second; the
        // same clip skips the fade.
        if (musicSrc.clip != music)
        {
            musicSrc.loop = true;
            musicSrc.clip = music;
            musicSrc.volume = 0f;
            musicSrc.DOFade(MusicVolume * 0.8f, 0.5f);
        }

        musicSrc.Play();

        // A null ambient leaves the ambient source as it was.
        if (ambient != null)
        {
            ambientSrc.loop = true;
            ambientSrc.clip = ambient;
            ambientSrc.volume = 0f;
            ambientSrc.DOFade(EffectVolume * 0.8f, 0.5f);
            ambientSrc.Play();
        }
    }

    public void StopMusic()
    {
        // Null checks let this run after the sources are gone, such as during teardown.
        if (musicSrc != null) musicSrc.Stop();
        if (ambientSrc != null) ambientSrc.Stop();
    }
    #endregion

    #region Dialogs
    public void DialogStart()
    {
        // Ducks both tracks to a quarter for dialog.
        musicSrc.volume *= 0.25f;
        ambientSrc.volume *= 0.25f;
    }

    public void DialogComplete()
    {
        // Recomputes from saved settings rather than undoing the ducking, so any number of
        // DialogStart calls is fully reverted.
        musicVolume = MusicVolume;
        // Restores ambience to its usual 80% of the effect setting.
        ambientSrc.volume = EffectVolume * 0.8f;
    }
    #endregion

    float _storedMusicVolume;
    float _storedAmbVolume;

    public void FadeMusicOut()
    {
        // Saves whatever the sources hold now; calling this again mid-fade saves the partly faded
        // level.
        _storedMusicVolume = musicSrc.volume;
        _storedAmbVolume = ambientSrc.volume;

        musicSrc.DOFade(0f, 0.5f);
        ambientSrc.DOFade(0f, 0.5f);
    }

    public void FadeMusicIn()
    {
        // A zero saved volume, as after a previous FadeMusicIn or with no FadeMusicOut, leaves
        // that source untouched.
        if (_storedMusicVolume > 0f)
            musicSrc.DOFade(_storedMusicVolume, 0.5f);

        if (_storedAmbVolume > 0f)
            ambientSrc.DOFade(_storedAmbVolume, 0.5f);

        _storedMusicVolume = 0f;
        _storedAmbVolume = 0f;
    }
}
