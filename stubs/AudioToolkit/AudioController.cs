// Stand-in for the Audio Toolkit's AudioController: records what plays and prints it ("Audio: ...").
using System.Collections.Generic;
using UnityEngine;

public static class AudioController
{
    private static AudioObject m_music;
    private static bool m_musicEnabled = true;

    // Every sound and music track played, by audio ID, in order.
    public static readonly List<string> Played = new List<string>();

    public static AudioObject Play(string audioID)
    {
        Played.Add(audioID);
        Debug.Log("Audio: play " + audioID);
        return new AudioObject(audioID);
    }

    // With music disabled nothing plays and null comes back.
    public static AudioObject PlayMusic(string audioID)
    {
        if (!m_musicEnabled)
        {
            return null;
        }
        Played.Add(audioID);
        Debug.Log("Audio: music " + audioID);
        m_music = new AudioObject(audioID);
        return m_music;
    }

    public static void StopMusic()
    {
        if (m_music != null)
        {
            Debug.Log("Audio: stop music " + m_music.audioID);
            m_music = null;
        }
    }

    public static void EnableMusic(bool enable)
    {
        m_musicEnabled = enable;
        if (!enable)
        {
            StopMusic();
        }
    }

    // The music playing now, or null.
    public static AudioObject GetCurrentMusic()
    {
        return m_music;
    }
}
