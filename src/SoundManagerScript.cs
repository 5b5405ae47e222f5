using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's one-shot sounds and the looping battle noise from two own audio sources.
/// </summary>
public class SoundManagerScript : MonoBehaviour
{
    public static SoundManagerScript Instance;

    /// <summary>
    /// Each name is also the clip's file name under Resources/sounds.
    /// </summary>
    public enum Sound
    {
        Click,
        Build,
        Upgrade,
        Casern,
        Windmill,
        Mine,
        BattleUnit,
        Win,
        Lose
    }

    private AudioSource _effectsSource;
    private AudioSource _noiseSource;

    private readonly Dictionary<Sound, AudioClip> _clips = new Dictionary<Sound, AudioClip>();

    void Awake()
    {
        Instance = this;

        _effectsSource = gameObject.AddComponent<AudioSource>();
        _noiseSource = gameObject.AddComponent<AudioSource>();
        _noiseSource.loop = true;
        _noiseSource.clip = Resources.Load<AudioClip>("sounds/BattleNoise");

        foreach (Sound sound in Enum.GetValues(typeof(Sound)))
            _clips[sound] = Resources.Load<AudioClip>("sounds/" + sound);
    }

    public static void PlaySound(Sound sound)
    {
        Instance._effectsSource.PlayOneShot(Instance._clips[sound]);
    }

    public void PlayClick()
    {
        PlaySound(Sound.Click);
    }

    /// <summary>
    /// False starts the loop (battle start), true stops it (battle end).
    /// </summary>
    public static void PlayBattleNoise(bool isEnd)
    {
        if (isEnd)
            Instance._noiseSource.Stop();
        else
            Instance._noiseSource.Play();
    }
}
