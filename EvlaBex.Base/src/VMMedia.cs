/*
 * Holds the three media sections and which one is active, and pins that choice as the active
 * section's display name. LoadFromPin looks the name up among Galleries, Videos and Podcasts,
 * whose names are "Galleries", "Videos" and "Podcasts".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// The media sections: galleries, videos and podcasts; pinning keeps the active one.
    /// </summary>
    public class VMMedia : AVM, IPinnable
    {
        public const string ACTIVE_SECTION_QS = "VMMedia.ActiveSection";

        public VMGalleries Galleries { get; private set; }
        public VMVideos Videos { get; private set; }
        public VMPodcasts Podcasts { get; private set; }

        public IVMEntries ActiveSection
        {
            get { return GetValue<IVMEntries>(() => ActiveSection); }
            set { SetValue<IVMEntries>(value, () => ActiveSection); }
        }

        public VMMedia(IAudioPlayer audioPlayer)
        {
            Galleries = new VMGalleries();
            Videos = new VMVideos();
            // Only the podcasts need the player, to play and track episodes.
            Podcasts = new VMPodcasts(audioPlayer);
        }

        #region IPinnable Members
        public string DisplayName
        {
            get { return "Media"; }
        }

        public Uri Tile
        {
            get { return new Uri("/Images/Tiles/Media.png", UriKind.Relative); }
        }

        public Dictionary<string, string> QueryStrings
        {
            get
            {
                var queryStrings = new Dictionary<string, string>();
                // With no active section the pin carries no keys, and LoadFromPin then leaves
                // ActiveSection as it is.
                if (ActiveSection != null)
                    queryStrings[ACTIVE_SECTION_QS] = ActiveSection.DisplayName;
                return queryStrings;
            }
        }

        public void LoadFromPin(Dictionary<string, string> queryStrings)
        {
            // A name that matches no section, e.g. "Music", keeps the current ActiveSection
            // through ??.
            if (queryStrings.ContainsKey(ACTIVE_SECTION_QS))
                ActiveSection = new IVMEntries[] { Galleries, Videos, Podcasts }
                    .FirstOrDefault(s => s.DisplayName == queryStrings[ACTIVE_SECTION_QS]) ?? ActiveSection;
        }
        #endregion
    }
}
