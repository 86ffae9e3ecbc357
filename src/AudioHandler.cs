/*
 * Plays one-shot sound effects through a pool of at most 16 AudioSources, each created as a child
 * of the object holding this component, and plays music through that object's own AudioSource. All
 * state is static and is set in Start, so the static play methods rely on an instance having
 * started. Each play call takes an idle pooled source or grows the pool, and returns silently when
 * every source is busy and the pool is full. Volumes come from PlayerPrefs: effects use master
 * times sfx, and music uses master times music.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AudioHandler : MonoBehaviour
{
    private const int MaxAudios = 16;

    static readonly List<AudioSource> audios = new List<AudioSource>(MaxAudios);
    static System.Random rand;
    static GameObject self;
    static AudioSource musicPlayer;

    private void Start()
    {
        self = gameObject;
        musicPlayer = gameObject.GetComponent<AudioSource>();
        UpdateVolume();

        rand = new System.Random();
    }

    /// <summary>
    /// Returns the first idle pooled source. If none is idle, it creates a new child source at
    /// effect volume, up to the list's initial capacity of 16, and otherwise returns null. Capacity
    /// never grows, because a source is added only while Count is below it.
    /// </summary>
    private static AudioSource GetSource()
    {
        // Pooled sources are destroyed along with their GameObject, e.g. on a scene load, so
        // destroyed entries are dropped before they fill the pool.
        audios.RemoveAll(x => x == null);
        var sources = audios.Where(x => x != null && !x.isPlaying);

        if (sources.Count() > 0)
        {
            return sources.First();
        }
        else
        {
            if (audios.Count < audios.Capacity)
            {
                GameObject audioPlayer = new GameObject("AudioPlayer");
                audioPlayer.transform.SetParent(self.transform);
                AudioSource source = audioPlayer.AddComponent<AudioSource>();
                source.volume = PlayerPrefs.GetFloat("masterVolume", 1f) * PlayerPrefs.GetFloat("sfxVolume", 1f);
                audios.Add(source);
                return source;
            }
            else
            {
                return null;
            }
        }
    }

    internal static void PlaySound(string soundName)
    {
        AudioSource source = GetSource();
        
        if (source == null)
        {
            return;
        }

        // The clip is loaded by name from Resources under Sounds/Sounds on every play, and a
        // missing name gives a null clip.
        source.clip = Resources.Load<AudioClip>($"Sounds/Sounds/{soundName}");
        // Pitch is reset because a reused source keeps whatever pitch its previous sound set.
        source.pitch = 1f;
        source.Play();
    }

    internal static void PlayPitchedSound(string soundName, float pitch)
    {
        AudioSource source = GetSource();

        if (source == null)
        {
            return;
        }

        source.clip = Resources.Load<AudioClip>($"Sounds/Sounds/{soundName}");
        source.pitch = pitch;
        source.Play();
    }

    internal static void PlaySound(string soundName, float maxPitchDiff)
    {
        AudioSource source = GetSource();

        if (source == null)
        {
            return;
        }

        source.clip = Resources.Load<AudioClip>($"Sounds/Sounds/{soundName}");
        // Pitch is picked in hundredths. With maxPitchDiff 0.33 this gives integers 67 to 133,
        // with the +1 because Next excludes its upper bound, so the pitch runs from 0.67 to 1.33.
        source.pitch = rand.Next(100 - (int)(maxPitchDiff * 100), 100 + (int)(maxPitchDiff * 100) + 1) / 100f;
        source.Play();
    }

    /// <summary>
    /// This is an instance method so UI events can call it, and it always uses a random pitch
    /// spread of 0.33.
    /// </summary>
    public void UIPlaySound(string soundName)
    {
        PlaySound(soundName, 0.33f);
    }

    /// <summary>
    /// Does nothing until Start has stored the music source.
    /// </summary>
    internal static void SetMusic(string musicName)
    {
        if (musicPlayer == null)
        {
            return;
        }

        musicPlayer.Stop();
        musicPlayer.clip = Resources.Load<AudioClip>($"Sounds/Music/{musicName}");
        musicPlayer.Play();
    }

    /// <summary>
    /// Call this after changing any volume preference; it reapplies the values to every live pooled
    /// source and to the music player.
    /// </summary>
    internal static void UpdateVolume()
    {
        float masterVolume = PlayerPrefs.GetFloat("masterVolume", 1f);
        float sfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1f);
        foreach (var source in audios.Where(x => x != null))
        {
            source.volume = masterVolume * sfxVolume;
        }

        musicPlayer.volume = masterVolume * PlayerPrefs.GetFloat("musicVolume", 1f);
    }
}
