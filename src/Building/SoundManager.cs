using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and its music as the player's options (kept in PlayerPrefs) allow.
/// The clips are the Resources under Sounds/: one for each SoundName, Music, WinBattle, LostBattle and BuildingDestroy;
/// a world sound plays from Sounds/{audio source name}, one at a time for each key.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private const string MUSIC_PREFS = "MusicOn";
    private const string SOUND_PREFS = "SoundOn";

    private static SoundManager instance;

    public AudioClip[] buildingDestroy;
    public AudioClip winBattleMusic;
    public AudioClip lostBattleMusic;

    private AudioClip music;
    private AudioSource soundSource;
    private AudioSource musicSource;
    private Dictionary<SoundName, AudioClip> sounds = new Dictionary<SoundName, AudioClip>();
    private Dictionary<string, AudioSource> worldSources = new Dictionary<string, AudioSource>();

    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SoundManager");
                DontDestroyOnLoad(go);
                go.AddComponent<AudioSource>();
                go.AddComponent<SoundManager>();
            }
            return instance;
        }
    }

    public bool MusicOn
    {
        get { return PlayerPrefs.GetInt(MUSIC_PREFS, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(MUSIC_PREFS, value ? 1 : 0);
            PlayerPrefs.Save();
            CheckMusic();
        }
    }

    public bool SoundOn
    {
        get { return PlayerPrefs.GetInt(SOUND_PREFS, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(SOUND_PREFS, value ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    private void Awake()
    {
        instance = this;
        soundSource = GetComponent<AudioSource>();
        GameObject musicObject = new GameObject("Music");
        musicObject.transform.parent = transform;
        musicSource = musicObject.AddComponent<AudioSource>();

        music = Resources.Load<AudioClip>("Sounds/Music");
        winBattleMusic = Resources.Load<AudioClip>("Sounds/WinBattle");
        lostBattleMusic = Resources.Load<AudioClip>("Sounds/LostBattle");
        buildingDestroy = new AudioClip[] { Resources.Load<AudioClip>("Sounds/BuildingDestroy") };
    }

    /// <summary>Plays the music or stops it as the options say</summary>
    public void CheckMusic()
    {
        if (MusicOn)
        {
            if (!musicSource.isPlaying)
            {
                musicSource.clip = music;
                musicSource.Play();
            }
        }
        else
        {
            StopMusic();
        }
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    /// <summary>A sound of the game; stopPrevious cuts the one it plays, else the sound plays over it</summary>
    public static void PlaySound(SoundName name, bool stopPrevious = true)
    {
        if (!Instance.SoundOn)
        {
            return;
        }
        AudioClip clip;
        if (!instance.sounds.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sounds/" + name);
            instance.sounds.Add(name, clip);
        }
        if (clip == null)
        {
            return;
        }
        if (stopPrevious)
        {
            instance.soundSource.Stop();
            instance.soundSource.clip = clip;
            instance.soundSource.Play();
        }
        else
        {
            instance.soundSource.PlayOneShot(clip);
        }
    }

    /// <summary>A sound at a place of the world; a new one of the same key cuts the last</summary>
    public static void PlayWorldSound(AudioClip clip, Vector3 position, string key, string audioSourceName)
    {
        if (!Instance.SoundOn || clip == null)
        {
            return;
        }
        AudioSource source;
        if (!instance.worldSources.TryGetValue(key, out source) || source == null)
        {
            GameObject prefab = Resources.Load<GameObject>("Sounds/" + audioSourceName);
            GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(audioSourceName);
            go.transform.parent = instance.transform;
            source = go.GetComponent<AudioSource>();
            if (source == null)
            {
                source = go.AddComponent<AudioSource>();
            }
            instance.worldSources[key] = source;
        }
        source.transform.position = position;
        source.Stop();
        source.clip = clip;
        source.Play();
    }
}
