// Stand-in for SoundManagerPro's SoundManager and SoundConnection (a plain sound device that only keeps what plays).
using UnityEngine;

public class SoundConnection
{
    public string Name { get; }

    public SoundConnection(string name)
    {
        Name = name;
    }
}

public static class SoundManager
{
    public enum PlayMethod
    {
        ContinuousPlayThrough
    }

    public static string CurrentMusic { get; private set; }
    public static float MusicVolume { get; private set; } = 1f;
    public static float SFXVolume { get; private set; } = 1f;
    public static string LastSFX { get; private set; }

    public static void SetVolumeMusic(float volume)
    {
        MusicVolume = volume;
    }

    public static void SetVolumeSFX(float volume)
    {
        SFXVolume = volume;
    }

    public static SoundConnection CreateSoundConnection(string name, PlayMethod method, params AudioClip[] clips)
    {
        // Method and clips are dropped; SoundManagerPro's connection plays its clips.
        return new SoundConnection(name);
    }

    public static void PlayConnection(string name)
    {
        CurrentMusic = name;
    }

    public static void PlayConnection(SoundConnection connection)
    {
        CurrentMusic = connection.Name;
    }

    public static void PlaySFX(string clipName, bool looping = false, float delay = 0f, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default)
    {
        // Plays nothing; records the name only while SFX volume is above zero.
        if (SFXVolume > 0f)
        {
            LastSFX = clipName;
        }
    }

    public static void StopSFX()
    {
        // nothing keeps sounding here: only the last name is kept
    }
}
