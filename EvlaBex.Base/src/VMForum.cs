/*
 * Pages through one forum's threads by asking the API for the page after the last one loaded. The
 * forum can be pinned by its Id and rebuilt from that pin.
 */
using System;
using System.Collections.Generic;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// The threads of one forum, paged through the base class; pinnable by the forum's Id.
    /// </summary>
    public class VMForum : VMEntries<ArticleEntry>, IPinnable
    {
        public int Id { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Used when restoring from a pin: LoadFromPin then sets Id, and Name stays null.
        /// </summary>
        public VMForum()
        {
        }

        public VMForum(Forum forum)
        {
            Id = forum.Id;
            Name = forum.Name;
        }

        public override string DisplayName
        {
            // Falls back to "Forum" when no name is known, as after a restore from a pin.
            get { return Name ?? "Forum"; }
        }

        protected override void LoadMoreImp(Action<APIResponse<ArticleEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetForumEntries(this.LastPageLoaded + 1, this.Id, OnFinished, OnError);
        }

        #region IPinnable Members
        public Uri Tile
        {
            get { return new Uri("/Images/Tiles/Forums.png", UriKind.Relative); }
        }

        public Dictionary<string, string> QueryStrings
        {
            get { return new Dictionary<string, string> { { VMForums.ACTIVE_FORUM_QS, Id.ToString() } }; }
        }

        public void LoadFromPin(Dictionary<string, string> queryStrings)
        {
            // Throws if the key is missing or its value is not an int.
            Id = int.Parse(queryStrings[VMForums.ACTIVE_FORUM_QS]);
        }
        #endregion
    }
}
