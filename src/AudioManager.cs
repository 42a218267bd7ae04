/*
 * Creates one AudioSource per configured sound type on this GameObject during Initialize, then
 * plays or stops those sources by type. Initialize must run before Play, Stop, PlayTick or
 * ResetTick, because they all read the dictionary it fills. When Config.IncrementTickPitch is set,
 * the tick sound's pitch rises with each PlayTick and ResetTick restores it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public enum SoundType
    {
        SmallBounce,
        BigBounce,
        Turn,
        Teleport,
        Collide,
        YellowButton,
        RedButton,
        Fail,
        UIButton,
        ListItem,
        TabHeader,
        SettingsLeftPane,
        Win,
        StartTile,
        FinishTile,
        BlockHalfRise,
        BlockFullRise,
        BlockFall,
        TilePlace,
        TileRemove,
        InvalidTilePlace,
        Intro,
        BallDrop,
        TilePick,
        IntroWind,
        IntroPing,
        Tick,
        PlayButton,
        StopButton
    }

    [Serializable]
    public class Sound
    {
        public SoundType Type;
        public AudioClip Clip;
    }

    /// <summary>
    /// This array is filled in the inspector. Entries with no clip are skipped, and a later entry
    /// that repeats a type is logged and ignored, so the first entry for each type wins.
    /// </summary>
    public Sound[] Sounds;
    /// <summary>
    /// Each type has its own source, so different sounds can overlap, while playing a type again
    /// restarts its own source.
    /// </summary>
    private Dictionary<SoundType, AudioSource> audioSources;

    public void Initialize(SceneManager scene)
    {
		audioSources = new Dictionary<SoundType, AudioSource>();

        foreach (Sound sound in Sounds)
        {
            if (sound.Clip == null) continue;
            if (audioSources.ContainsKey(sound.Type))
            {
                Debug.LogError(string.Format(
                    "Duplicate sound type '{0}' in Sounds. " + 
                    "Check the Sounds array in the AudioManager inspector.", 
                    sound.Type.ToString()));
                continue;
            }

            // Each accepted entry gets a separate AudioSource component on this GameObject.
            var newAudioSource = this.gameObject.AddComponent<AudioSource>();
            newAudioSource.clip = sound.Clip;
            audioSources.Add(sound.Type, newAudioSource);
        }

        // This sets the tick's starting pitch.
        ResetTick();
    }

    public void Play(SoundType type)
    {
        // While audio is disabled nothing starts, but Stop still works.
        if (!Config.EnableAudio) return;

        // A type with no clip is ignored silently here, while Stop logs an error for the same
        // case.
        if (audioSources.ContainsKey(type))
        {
            audioSources[type].Play();
        }
    }

    public void Stop(SoundType type)
    {
        if (audioSources.ContainsKey(type))
        {
            audioSources[type].Stop();
        }
        else
        {
            Debug.LogError(string.Format("Sound '{0}' not present in audioSources.", type.ToString()));
        }
    }

    public void PlayTick()
    {
        Play(SoundType.Tick);

        // The pitch rises by 0.5 after each play, so the next tick sounds higher: 1, 1.5, 2 and so
        // on up to 4. At 4 the check fails and the pitch stays there.
        if (Config.IncrementTickPitch &&
            audioSources[SoundType.Tick].pitch < 4f)
        {
            audioSources[SoundType.Tick].pitch += 0.5f;
        }
    }

    public void ResetTick()
    {
        // When the option is off the pitch is never changed, so there is nothing to reset.
        if (Config.IncrementTickPitch)
        {
            audioSources[SoundType.Tick].pitch = 1f;
        }
    }
}
