/*
 * Pages through videos, asking for the page after the last one loaded, e.g. page 4 after page 3.
 */
using System;

namespace EvlaBex.Base.Models
{
    public class VMVideos : VMEntries<VideoEntry>
    {
        public override string DisplayName
        {
            get { return "Videos"; }
        }

        protected override void LoadMoreImp(Action<APIResponse<VideoEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetVideos(this.LastPageLoaded + 1, OnFinished, OnError);
        }
    }
}
