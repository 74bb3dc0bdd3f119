/*
 * Pages through photo galleries, asking for the page after the last one loaded, e.g. page 3 once
 * page 2 is in.
 */
using System;

namespace EvlaBex.Base.Models
{
    public class VMGalleries : VMEntries<GalleryEntry>
    {
        public override string DisplayName
        {
            get { return "Galleries"; }
        }

        protected override void LoadMoreImp(Action<APIResponse<GalleryEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetGalleries(this.LastPageLoaded + 1, OnFinished, OnError);
        }
    }
}
