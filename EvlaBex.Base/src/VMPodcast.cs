/*
 * Presents one parsed podcast episode to the views and routes play, pause, skip and seek commands
 * to the audio player owned by its host list. Whether it is playing is asked of the player each
 * time, so the host calls NotifyPlayState when the player's state changes.
 */
using System;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// One podcast episode and the player commands for it.
    /// </summary>
    public class VMPodcast : AVM, IEntry
    {
        private readonly VMPodcasts Host;
        private readonly PodcastEntry Entry;

        public VMPodcast(VMPodcasts host, PodcastEntry entry)
        {
            Host = host;
            Entry = entry;
        }

        public long Id { get { return Entry.Id; } }
        public string Title { get { return Entry.Title; } }
        public string Author { get { return Entry.Author; } }
        public DateTime PublishedOn { get { return Entry.PublishedOn; } }
        public string Body { get { return Entry.Body; } }
        public string Mp3Link { get { return Entry.Mp3Link; } }

        public bool IsPlaying
        {
            get { return Host.Player.IsPlaying(this); }
        }

        internal void NotifyPlayState()
        {
            Notify(() => IsPlaying);
        }

        public void Select()
        {
            Host.ActivePodcast = this;
        }

        public void PlayPause()
        {
            // Toggles: a playing episode pauses, and any other episode is started through Play.
            if (IsPlaying)
                Host.Player.Pause();
            else
                Host.Player.Play(this);
        }

        public void Rewind()
        {
            // Skipping is ignored unless this episode is the player's active track.
            if (Host.IsActiveTrack(this))
                Host.Player.Rewind();
        }

        public void FastForward()
        {
            if (Host.IsActiveTrack(this))
                Host.Player.FastForward();
        }

        public bool Seek(TimeSpan position)
        {
            // Returns false without touching the player when another track is active.
            return Host.IsActiveTrack(this) && Host.Player.Seek(position);
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
