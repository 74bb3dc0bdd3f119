/*
 * Sets out the services each platform supplies: UI-thread dispatch and messages, HTML and URL
 * coding, callback-based settings storage, pinning to Start, and an audio player whose state
 * changes arrive by event.
 */
using System;
using System.Collections.Generic;
using EvlaBex.Base.Models;

namespace EvlaBex.Base.Platform
{
    public interface IUIThread
    {
        void Invoke(Action a);
        Action Wrap(Action a);
        void ShowMessage(string message);
    }

    public interface IHttpUtility
    {
        string HtmlDecode(string value);
        string UrlDecode(string value);
        string UrlEncode(string value);
    }

    public interface ILocalStorage
    {
        /// <summary>
        /// Results come back through callbacks rather than a return value; API.SessionKey sees the
        /// value only if onLoaded runs before LoadSetting returns.
        /// </summary>
        void LoadSetting(string key, Action<object> onLoaded, Action<Exception> onError);
        void StoreSetting(string key, object value, Action onFinished, Action<Exception> onError);
    }

    public interface IPinnable
    {
        string DisplayName { get; }
        Uri Tile { get; }
        /// <summary>
        /// Pairs with LoadFromPin: each implementation restores its state from the same keys it
        /// writes here.
        /// </summary>
        Dictionary<string, string> QueryStrings { get; }
        void LoadFromPin(Dictionary<string, string> queryStrings);
    }

    public interface IPinner
    {
        void Pin(IPinnable pinnable);
    }

    /// <summary>
    /// The player's state, named as the phone's own.
    /// </summary>
    public enum AudioPlayState
    {
        Unknown,
        Stopped,
        Paused,
        Playing,
        Closed
    }

    public class AudioPlayStateChangedEventArgs : EventArgs
    {
        public AudioPlayState CurrentState { get; set; }
    }

    public interface IAudioPlayer
    {
        TimeSpan Duration { get; }
        TimeSpan Position { get; }
        AudioPlayState CurrentState { get; }
        bool IsPlaying();
        /// <summary>
        /// Overload for one episode; VMPodcast.IsPlaying uses it.
        /// </summary>
        bool IsPlaying(VMPodcast podcastEntry);
        bool IsPlayingPodcast();
        bool IsActiveTrack(VMPodcast podcastEntry);
        void FastForward();
        void Pause();
        void Play(VMPodcast podcast);
        void Rewind();
        bool Seek(TimeSpan position);
        event EventHandler<AudioPlayStateChangedEventArgs> PlayStateChanged;
    }
}
