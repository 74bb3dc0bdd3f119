/*
 * Manages the forum list, which can also be opened from a pinned tile. Load fetches forums once
 * and raises ForumsLoaded. LoadFromPin reads the ActiveId query string and either selects the
 * matching forum at once or, before forums are loaded, shows a placeholder VMForum and keeps the
 * id so that Load swaps in the real forum later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base.Platform;
using System.Windows;
namespace EvlaBex.Base.Models
{
    public class VMForums : AVM, IPinnable
    {
        /// <summary>
        /// The empty delegate lets ForumsLoaded be raised directly, without a null check.
        /// </summary>
        public event EventHandler ForumsLoaded = delegate { };

        public VMForum[] All
        {
            get { return GetValue<VMForum[]>(() => All); }
            set { SetValue<VMForum[]>(value, () => All); }
        }

        public VMForum Active
        {
            get { return GetValue<VMForum>(() => Active); }
            private set { SetValue<VMForum>(value, () => Active); }
        }

        public void Load()
        {
            // Loads at most once per instance; a null result or failed request leaves All null, so
            // a later call tries again.
            if (this.All != null)
                return;

            API.GetForums(result =>
            {
                if (result != null)
                {
                    this.All = result.All.Select(e => new VMForum(e)).ToArray();

                    // Applies an id saved by an earlier LoadFromPin; only positive ids are used.
                    if(this.LoadFromPinId > 0)
                        SetActiveForumFromPin();

                    this.ForumsLoaded(this, EventArgs.Empty);
                }
            }, error =>
            {

            });
        }

        public void SetActiveForum(VMForum forum)
        {
            this.Active = forum;
        }

        #region IPinnable Members
        public string DisplayName
        {
            get { return "Forums"; }
        }

        public Uri Tile
        {
            get { return new Uri("/Images/Tiles/Forums.png", UriKind.Relative); }
        }

        public const string ACTIVE_FORUM_QS = "ActiveId";
        public Dictionary<string, string> QueryStrings
        {
            // Returns a new empty dictionary on each read; ACTIVE_FORUM_QS is not written into it.
            get { return new Dictionary<string, string>(); }
        }

        private int LoadFromPinId = -1;
        public void LoadFromPin(Dictionary<string, string> queryStrings)
        {
            if (queryStrings.ContainsKey(ACTIVE_FORUM_QS))
            {
                // int.Parse throws on a non-numeric ActiveId; the empty catch swallows it, leaving
                // LoadFromPinId and Active unchanged.
                try
                {

                    LoadFromPinId = int.Parse(queryStrings[ACTIVE_FORUM_QS]);
                    if (All == null || All.Length == 0)
                    {


                        var forum = new VMForum();

                        forum.LoadFromPin(queryStrings);

                        this.Active = forum;

                        ForumsLoaded(this, EventArgs.Empty);
                    }
                    else
                        SetActiveForumFromPin();
                }
                catch { }
            }
        }

        private void SetActiveForumFromPin()
        {
            foreach (var forum in this.All)
                if (forum.Id == LoadFromPinId)
                {
                    this.Active = forum;
                    // Cleared only on a match; with no match, Active and the saved id stay as they
                    // were.
                    LoadFromPinId = -1;
                    break;
                }
        }
        #endregion
    }
}
