// Stand-in for the audio service: what would play goes to the log unless muted; the mute flags are
// kept in PlayerPrefs. No audio device is used.
using UnityEngine;

public static class SoundManager
{
    const string SoundMutedKey = "SoundMuted";
    const string MusicMutedKey = "MusicMuted";

    public static bool GetSoundMuted() { return PlayerPrefs.GetInt(SoundMutedKey, 0) == 1; }

    public static bool GetMusicMuted() { return PlayerPrefs.GetInt(MusicMutedKey, 0) == 1; }

    public static void SetSoundMuted(bool muted) { PlayerPrefs.SetInt(SoundMutedKey, muted ? 1 : 0); }

    public static void SetMusicMuted(bool muted)
    {
        PlayerPrefs.SetInt(MusicMutedKey, muted ? 1 : 0);
        if (muted) Debug.Log("[music] stop");
    }

    public static void PlaySound(string name)
    {
        if (!GetSoundMuted()) Debug.Log("[sound] " + name);
    }

    public static void PlaySoundUI(string name)
    {
        if (!GetSoundMuted()) Debug.Log("[sound] " + name);
    }

    public static void StopSound(string name)
    {
        Debug.Log("[sound] stop " + name);
    }

    public static void PlayMusic(string name)
    {
        if (!GetMusicMuted()) Debug.Log("[music] " + name);
    }
}
