/*
 * Plays clips from Resources/Sound on four AudioSources on one persistent object, one per
 * ChannelPlayType and indexed by its value, with only the background channel looping. A new play
 * on a channel stops what that channel was playing, and the mute flag applies to every source.
 */
using UnityEngine;
using UniSound;

namespace UniSound
{
    /// <summary>
    /// 声音通道，每个通道一个AudioSource
    /// </summary>
    public enum ChannelPlayType
    {
        BGMusic,
        Speech,
        UI,
        Fight
    }
}

/// <summary>
/// 声音系统：背景音乐循环播放，其余通道播放一次
/// </summary>
public class SoundSystem : Singleton<SoundSystem>
{
    private AudioSource[] sources;

    public bool isMuted { get; private set; }

    public void Initialize()
    {
        GameObject go = new GameObject("SoundSystem");
        Object.DontDestroyOnLoad(go);
        // Four matches the ChannelPlayType members; a new member needs a larger array.
        sources = new AudioSource[4];
        for (int i = 0; i < sources.Length; i++)
        {
            sources[i] = go.AddComponent<AudioSource>();
            sources[i].loop = i == (int)ChannelPlayType.BGMusic;
            // Applies a mute that was set before Initialize.
            sources[i].mute = isMuted;
        }
    }

    public void PlayBGMusic(string name)
    {
        AudioSource source = sources[(int)ChannelPlayType.BGMusic];
        // 同一首已在播放则继续
        if (source.isPlaying && source.clip.name == name)
        {
            return;
        }
        Play(ChannelPlayType.BGMusic, name, 1);
    }

    public void PlaySpeech(string name)
    {
        Play(ChannelPlayType.Speech, name, 1);
    }

    public void PlayUI(string name)
    {
        Play(ChannelPlayType.UI, name, 1);
    }

    public void PlayFight(string name, float delay = 0, float volumeOffset = 0)
    {
        if (delay > 0)
        {
            // The delay runs on TimerUtil in game seconds, and the channel keeps playing until the
            // timer fires.
            TimerUtil.SetTimeOut(delay, () => Play(ChannelPlayType.Fight, name, 1 + volumeOffset));
        }
        else
        {
            Play(ChannelPlayType.Fight, name, 1 + volumeOffset);
        }
    }

    public void Stop(ChannelPlayType channel)
    {
        sources[(int)channel].Stop();
    }

    /// <summary>
    /// 参数为false时静音，为true时开启声音
    /// </summary>
    public void SetSoundOn(bool on)
    {
        isMuted = !on;
        foreach (AudioSource source in sources)
        {
            source.mute = isMuted;
        }
    }

    private void Play(ChannelPlayType channel, string name, float volume)
    {
        AudioSource source = sources[(int)channel];
        source.Stop();
        // A missing clip leaves the channel stopped, because Play is skipped.
        source.clip = Resources.Load("Sound/" + name, typeof(AudioClip)) as AudioClip;
        source.volume = volume;
        if (source.clip != null)
        {
            source.Play();
        }
    }
}
