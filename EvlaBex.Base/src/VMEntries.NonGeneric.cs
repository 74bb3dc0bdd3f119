/*
 * Holds a list of entry sections and the one currently selected. SelectEntryFromDisplayName picks
 * the first section whose DisplayName matches exactly; with no match, SelectedEntries keeps its
 * previous value. Entries is a plain List, so adding sections raises no change notification.
 */
using System.Collections.Generic;

namespace EvlaBex.Base.Models
{
    public abstract class VMEntries : AVM
    {
        #region Properties
        public List<VMEntries<ArticleEntry>> Entries { get; set; }
        public VMEntries<ArticleEntry> SelectedEntries { get { return GetValue<VMEntries<ArticleEntry>>(() => SelectedEntries); } set { SetValue<VMEntries<ArticleEntry>>(value, () => SelectedEntries); } }
        #endregion
        #region c'tor
        public VMEntries()
        {
            this.Entries = new List<VMEntries<ArticleEntry>>();
        }
        #endregion
        #region Helpers
        protected void SelectEntryFromDisplayName(string displayName)
        {
            foreach (var entry in this.Entries)
                if (entry.DisplayName == displayName)
                {
                    this.SelectedEntries = entry;
                    break;
                }
        }
        #endregion
    }
}
