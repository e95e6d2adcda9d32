using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds and music through AudioSources: an owner's sounds on the owner's object,
/// the others and the music on one object kept across scenes. Sounds play only while the sound
/// setting is on, music while the music setting is on. Clips come from Resources/Sounds; a missing
/// clip is a blank one.
/// </summary>
public static class SoundManager
{
    static GameObject _host;
    static List<AudioSource> _sources = new List<AudioSource>();
    static AudioSource _music;

    public static void PlaySound(string name, bool loop = false)
    {
        PlaySound(null, name, loop);
    }

    public static void PlaySound(MonoBehaviour owner, string name, bool loop = false)
    {
        if (!SaveManager.GetSoundSettings(SoundType.SOUNDS))
            return;
        AudioSource source = Source(owner, name);
        source.loop = loop;
        source.Play();
    }

    public static void StopSound(MonoBehaviour owner, string name, bool fade = false)
    {
        AudioSource source = _sources.Find(s => s && s.gameObject == Owner(owner) && s.clip.name == name);
        if (source)
            source.Stop();
    }

    public static void PlayMusic(string name, bool fadeIn, bool loop)
    {
        if (_music && _music.clip.name != name)
            _music.Stop();
        _music = Source(null, name);
        _music.loop = loop;
        if (SaveManager.GetSoundSettings(SoundType.MUSIC))
            _music.Play();
    }

    public static void StopMusic(string name, bool fade)
    {
        if (_music && _music.clip.name == name)
            _music.Stop();
    }

    /// <summary>
    /// Saves the setting and applies it: off stops what plays, music on plays the last music again.
    /// </summary>
    public static void SwitchSound(SoundType type, bool on)
    {
        SaveManager.SaveSoundSettings(on, type);
        if (type == SoundType.MUSIC)
        {
            if (_music && on)
                _music.Play();
            else if (_music)
                _music.Stop();
        }
        else if (!on)
        {
            foreach (AudioSource s in _sources)
                if (s && s != _music)
                    s.Stop();
        }
    }

    static GameObject Owner(MonoBehaviour owner)
    {
        if (owner)
            return owner.gameObject;
        if (_host == null)
        {
            _host = new GameObject("SoundManager");
            Object.DontDestroyOnLoad(_host);
        }
        return _host;
    }

    static AudioSource Source(MonoBehaviour owner, string name)
    {
        GameObject go = Owner(owner);
        AudioSource source = _sources.Find(s => s && s.gameObject == go && s.clip.name == name);
        if (source == null)
        {
            source = go.AddComponent<AudioSource>();
            source.clip = Resources.Load("Sounds/" + name) as AudioClip ?? AudioClip.Create(name, 44100, 1, 44100, false);
            _sources.RemoveAll(s => !s);
            _sources.Add(source);
        }
        return source;
    }
}
