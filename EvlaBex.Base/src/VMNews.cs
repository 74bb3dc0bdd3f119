/*
 * Holds the news sections, starting with the featured one selected. It pins the selected section
 * by its display name, which LoadFromPin hands back to SelectEntryFromDisplayName.
 */
using System;
using System.Collections.Generic;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// The news sections; pinning keeps the selected one.
    /// </summary>
    public class VMNews : VMEntries, IPinnable
    {
        public const string SELECTED_QS = "VMNews.SelectedEntries";

        public VMNews()
        {
            this.Entries.Add(new VMFeatured());
            // Selecting a section at once gives QueryStrings a section to name from the start.
            this.SelectedEntries = this.Entries[0];
        }

        #region IPinnable Members
        public string DisplayName
        {
            get { return "News"; }
        }

        public Uri Tile
        {
            get { return new Uri("/Images/Tiles/News.png", UriKind.Relative); }
        }

        public Dictionary<string, string> QueryStrings
        {
            get { return new Dictionary<string, string> { { SELECTED_QS, this.SelectedEntries.DisplayName } }; }
        }

        public void LoadFromPin(Dictionary<string, string> queryStrings)
        {
            // A pin without the key leaves the selection as it is.
            if (queryStrings.ContainsKey(SELECTED_QS))
                SelectEntryFromDisplayName(queryStrings[SELECTED_QS]);
        }
        #endregion
    }
}
