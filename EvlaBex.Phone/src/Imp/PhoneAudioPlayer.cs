/*
 * Adapts the phone's single BackgroundAudioPlayer to the app's IAudioPlayer contract. Tracks the
 * app starts are tagged with the fixed ARTIST and ALBUM constants, which lets IsVergeTrack tell
 * the app's own podcasts from any other track in the shared player. IsActiveTrack then matches a
 * podcast by title. The player's state changes are re-raised as PlayStateChanged, carrying the
 * state mapped onto the app's own enum, and every instance reads and drives the same player
 * singleton.
 */
using System;
using EvlaBex.Base.Platform;
using EvlaBex.Base.Models;
using Microsoft.Phone.BackgroundAudio;

namespace EvlaBex.Phone.Imp
{
    public class PhoneAudioPlayer : IAudioPlayer
    {
        private const string ARTIST = "EvlaBex";
        private const string ALBUM = "Podcasts";

        /// <summary>
        /// Null when no track is loaded, and each caller here checks for that.
        /// </summary>
        private static AudioTrack GetTrack()
        {
            return BackgroundAudioPlayer.Instance.Track;
        }

        public PhoneAudioPlayer()
        {
            // Each instance adds its own handler to the singleton's event.
            BackgroundAudioPlayer.Instance.PlayStateChanged += Instance_PlayStateChanged;
        }
        
        public TimeSpan Duration
        {
            get 
            {
                AudioTrack track = GetTrack();
                if (track == null)
                    return TimeSpan.Zero;
                return track.Duration; 
            }
        }

        public TimeSpan Position
        {
            get { return BackgroundAudioPlayer.Instance.Position; }
        }

        public Base.Platform.AudioPlayState CurrentState
        {
            get
            {
                // Taken by name; a phone state the app does not name is Unknown.
                Base.Platform.AudioPlayState state;
                return Enum.TryParse(BackgroundAudioPlayer.Instance.PlayerState.ToString(), out state) ? state : Base.Platform.AudioPlayState.Unknown;
            }
        }

        public bool IsPlaying()
        {
            return BackgroundAudioPlayer.Instance.PlayerState == Microsoft.Phone.BackgroundAudio.PlayState.Playing;
        }

        public bool IsPlaying(VMPodcast podcastEntry)
        {
            return IsPlaying() && IsActiveTrack(podcastEntry);
        }

        public bool IsPlayingPodcast()
        {
            return IsPlaying() && IsVergeTrack(GetTrack());
        }

        public bool IsActiveTrack(VMPodcast podcastEntry)
        {
            if (podcastEntry == null)
                return false;
            AudioTrack track = GetTrack();
            return IsVergeTrack(track) && track.Title == podcastEntry.Title;
        }

        public void FastForward()
        {
            BackgroundAudioPlayer.Instance.FastForward();
        }

        public void Pause()
        {
            BackgroundAudioPlayer.Instance.Pause();
        }

        /// <summary>
        /// Replaces the track only when this podcast is not already loaded, so calling Play again
        /// on the same episode resumes it rather than restarting it.
        /// </summary>
        public void Play(VMPodcast podcast)
        {
            if (!IsActiveTrack(podcast))
            {
                // Mp3Link must hold an absolute URI, otherwise the Uri constructor throws; no
                // album art is given (the last argument is null).
                var track = new AudioTrack(new Uri(podcast.Mp3Link, UriKind.Absolute), podcast.Title, ARTIST, ALBUM, null);
                BackgroundAudioPlayer.Instance.Track = track;
            }
            BackgroundAudioPlayer.Instance.Play();
        }

        public void Rewind()
        {
            BackgroundAudioPlayer.Instance.Rewind();
        }

        /// <summary>
        /// Returns false when the player cannot seek or when setting Position throws, and true once
        /// the new position is accepted.
        /// </summary>
        public bool Seek(TimeSpan position)
        {
            if (BackgroundAudioPlayer.Instance.CanSeek)
            {
                try
                {
                    BackgroundAudioPlayer.Instance.Position = position;
                    return true;
                }
                catch { }
            }
            return false;
        }

        #region Event Handling

        /// <summary>
        /// Starts with an empty handler so it can be raised with no subscribers and no null check.
        /// </summary>
        public event EventHandler<AudioPlayStateChangedEventArgs> PlayStateChanged = delegate { };

        void Instance_PlayStateChanged(object sender, EventArgs e)
        {
            var args = new AudioPlayStateChangedEventArgs();
            // Reads the state at raise time from the player rather than from the incoming event
            // args.
            args.CurrentState = CurrentState;
            PlayStateChanged(this, args);
        } 

        #endregion

        private static bool IsVergeTrack(AudioTrack track)
        {
            if (track == null)
                return false;
            // Both tag fields must match, so a track with the same title from another source is
            // not treated as the app's.
            return track.Album == ALBUM && track.Artist == ARTIST;
        }

    }
}
