// Stand-in for the Windows Phone 8 SDK's Microsoft.Phone.Shell, Microsoft.Phone.Tasks and
// Microsoft.Phone.BackgroundAudio: the app bar, tiles, the system tray, the application service,
// launchers and the background audio player. What the app asks of the phone is recorded for the
// host to show.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode { Default, Minimized }
    public class ApplicationBarStateChangedEventArgs : EventArgs { }

    public interface IApplicationBar
    {
        Color BackgroundColor { get; set; }
        IList Buttons { get; }
        double DefaultSize { get; }
        Color ForegroundColor { get; set; }
        bool IsMenuEnabled { get; set; }
        bool IsVisible { get; set; }
        IList MenuItems { get; }
        double MiniSize { get; }
        ApplicationBarMode Mode { get; set; }
        double Opacity { get; set; }
        event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
    }

    public interface IApplicationBarIconButton : IApplicationBarMenuItem
    {
        Uri IconUri { get; set; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public Color BackgroundColor { get; set; }
        public IList Buttons { get; } = new List<object>();
        public double DefaultSize { get { return 72; } }
        public Color ForegroundColor { get; set; }
        public bool IsMenuEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public IList MenuItems { get; } = new List<object>();
        public double MiniSize { get { return 30; } }
        public ApplicationBarMode Mode { get; set; }
        public double Opacity { get; set; } = 1;
        /// <summary>
        /// Nothing in this stub raises StateChanged, while on the phone it fires when the user
        /// opens or closes the menu.
        /// </summary>
        public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged;
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;
        public ApplicationBarMenuItem(string text) { Text = text; }
        internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem, IApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public ApplicationBarIconButton(Uri iconUri) : base(null) { IconUri = iconUri; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public class ShellTile
    {
        private static readonly List<ShellTile> Tiles = new List<ShellTile>();
        /// <summary>
        /// The list starts empty here, while on the phone the first active tile is always the app's
        /// own primary tile.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles { get { return Tiles.ToList(); } }
        public Uri NavigationUri { get; private set; }
        internal ShellTileData Data;

        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (Tiles.Any(t => t.NavigationUri == navigationUri))
                throw new InvalidOperationException("A tile with this address is already pinned.");
            // Pinning here only records a line and the app keeps running, while on the phone
            // creating a tile takes the user to the Start screen and sends the app to the
            // background.
            Tiles.Add(new ShellTile { NavigationUri = navigationUri, Data = initialData });
            System.Windows.Phone.Record("tile created: " + initialData.Title + " -> " + navigationUri);
        }

        public void Update(ShellTileData data)
        {
            Data = data;
            System.Windows.Phone.Record("tile updated: " + data.Title + " -> " + NavigationUri);
        }
    }

    public class ProgressIndicator
    {
        public bool IsIndeterminate { get; set; }
        public bool IsVisible { get; set; }
        public string Text { get; set; }
    }

    public static class SystemTray
    {
        internal static readonly Dictionary<DependencyObject, ProgressIndicator> Indicators = new Dictionary<DependencyObject, ProgressIndicator>();
        /// <summary>
        /// The visibility is ignored in this stub, while on the phone this shows or hides the
        /// system tray for that page.
        /// </summary>
        public static void SetIsVisible(DependencyObject element, bool isVisible) { }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) { Indicators[element] = progressIndicator; }
    }

    public enum IdleDetectionMode { Enabled, Disabled }
    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Activated, Deactivated and Closing are never raised in this stub; only Launching is,
        /// through Launch. On the phone they are raised as the app resumes, leaves the foreground
        /// or exits.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService() { Current = this; }

        internal void Launch() { Launching?.Invoke(this, new LaunchingEventArgs()); }
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }
        /// <summary>
        /// Each task in this stub only records a line, while on the phone Show opens the browser or
        /// other app and sends this one to the background.
        /// </summary>
        public void Show() { System.Windows.Phone.Record("task: browser " + Uri); }
    }

    public class EmailComposeTask
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public void Show() { System.Windows.Phone.Record("task: email \"" + Subject + "\" " + Body); }
    }

    public class SmsComposeTask
    {
        public string Body { get; set; }
        public void Show() { System.Windows.Phone.Record("task: sms " + Body); }
    }

    public class ShareLinkTask
    {
        public Uri LinkUri { get; set; }
        public string Title { get; set; }
        public void Show() { System.Windows.Phone.Record("task: share \"" + Title + "\" " + LinkUri); }
    }

    public class MarketplaceReviewTask
    {
        public void Show() { System.Windows.Phone.Record("task: store review"); }
    }

    public enum MediaPlaybackControls { None, All }

    public class MediaPlayerLauncher
    {
        public Uri Media { get; set; }
        public MediaPlaybackControls Controls { get; set; }
        public void Show() { System.Windows.Phone.Record("task: media player " + Media); }
    }
}

namespace Microsoft.Phone.BackgroundAudio
{
    public enum PlayState { Unknown, Stopped, Paused, Playing, BufferingStarted, BufferingStopped, TrackReady, TrackEnded, Rewinding, FastForwarding, Shutdown, Error }

    public class AudioTrack
    {
        public Uri Source { get; private set; }
        public string Title { get; private set; }
        public string Artist { get; private set; }
        public string Album { get; private set; }
        public TimeSpan Duration { get; internal set; }

        /// <summary>
        /// albumArt is dropped here, while the phone's AudioTrack keeps it as AlbumArt.
        /// </summary>
        public AudioTrack(Uri source, string title, string artist, string album, Uri albumArt)
        {
            Source = source;
            Title = title;
            Artist = artist;
            Album = album;
        }
    }

    /// <summary>
    /// Plays a WAV track by the clock: the file is fetched for its length, and the position runs
    /// while playing. Fast forward and rewind jump 30 seconds.
    /// </summary>
    public class BackgroundAudioPlayer
    {
        private static readonly HttpClient Client = new HttpClient();
        public static BackgroundAudioPlayer Instance { get; } = new BackgroundAudioPlayer();

        private AudioTrack _track;
        private TimeSpan _position;
        private DateTime _since;

        public PlayState PlayerState { get; private set; }
        public bool CanSeek { get { return _track != null && PlayerState != PlayState.Error; } }
        public event EventHandler PlayStateChanged;

        public AudioTrack Track
        {
            get { return _track; }
            set
            {
                _track = value;
                _position = TimeSpan.Zero;
                try
                {
                    var wav = Client.GetByteArrayAsync(value.Source).Result;
                    value.Duration = TimeSpan.FromSeconds((double)BitConverter.ToInt32(wav, 40) / BitConverter.ToInt32(wav, 28));
                    SetState(PlayState.TrackReady);
                }
                catch (Exception)
                {
                    SetState(PlayState.Error);
                }
            }
        }

        public TimeSpan Position
        {
            get
            {
                if (_track == null)
                    return TimeSpan.Zero;
                var at = PlayerState == PlayState.Playing ? _position + (DateTime.Now - _since) : _position;
                return at > _track.Duration ? _track.Duration : at;
            }
            set
            {
                if (!CanSeek)
                    throw new InvalidOperationException("No track to seek in.");
                _position = value < TimeSpan.Zero ? TimeSpan.Zero : value > _track.Duration ? _track.Duration : value;
                _since = DateTime.Now;
            }
        }

        public void Play()
        {
            if (!CanSeek)
                return;
            _since = DateTime.Now;
            SetState(PlayState.Playing);
        }

        public void Pause()
        {
            _position = Position;
            SetState(PlayState.Paused);
        }

        public void FastForward() { if (CanSeek) Position = Position + TimeSpan.FromSeconds(30); }
        public void Rewind() { if (CanSeek) Position = Position - TimeSpan.FromSeconds(30); }

        private void SetState(PlayState state)
        {
            PlayerState = state;
            System.Windows.Phone.Record("audio: " + state + " " + (_track == null ? "" : _track.Title) + " at " + Position.ToString(@"hh\:mm\:ss"));
            PlayStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
