/*
 * Pages through podcasts like the other sections, but wraps each parsed episode in a VMPodcast
 * that points back here for the shared player. It listens for the player's state changes and moves
 * them to the UI thread. There it tells every loaded episode to re-raise IsPlaying, then raises
 * its own PlayStateChanged with the same arguments.
 */
using System;
using System.Linq;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// The podcasts, paged through the base class, played through the audio player.
    /// </summary>
    public class VMPodcasts : VMEntries<VMPodcast>
    {
        /// <summary>
        /// Internal so the episodes can reach the player through their host.
        /// </summary>
        internal IAudioPlayer Player { get; private set; }

        public event EventHandler<AudioPlayStateChangedEventArgs> PlayStateChanged = delegate { };

        public VMPodcasts(IAudioPlayer player)
        {
            Player = player;
            // Handled through UI.Invoke so that bound items and listeners are updated on the UI
            // thread.
            Player.PlayStateChanged += (s, e) => UI.Invoke(() =>
            {
                foreach (var podcast in Items)
                    podcast.NotifyPlayState();
                PlayStateChanged(this, e);
            });
        }

        public override string DisplayName
        {
            get { return "Podcasts"; }
        }

        /// <summary>
        /// The podcast the podcast page shows.
        /// </summary>
        public VMPodcast ActivePodcast
        {
            get { return GetValue<VMPodcast>(() => ActivePodcast); }
            set { SetValue<VMPodcast>(value, () => ActivePodcast); }
        }

        public AudioPlayState PlayState
        {
            // The play state, position and duration are read from the player each time, not
            // stored.
            get { return Player.CurrentState; }
        }

        public TimeSpan CurrentAudioPosition
        {
            get { return Player.Position; }
        }

        public TimeSpan CurrentAudioDuration
        {
            get { return Player.Duration; }
        }

        public bool IsActiveTrack(VMPodcast podcast)
        {
            return Player.IsActiveTrack(podcast);
        }

        protected override void LoadMoreImp(Action<APIResponse<VMPodcast>> OnFinished, Action<Exception> OnError)
        {
            API.GetPodcasts(this.LastPageLoaded + 1, result =>
            {
                // Page numbers pass through unchanged; only the entries are wrapped.
                OnFinished(new APIResponse<VMPodcast>
                {
                    CurrentPage = result.CurrentPage,
                    TotalPages = result.TotalPages,
                    Entries = result.Entries.Select(p => new VMPodcast(this, p)).ToArray()
                });
            }, OnError);
        }
    }
}
