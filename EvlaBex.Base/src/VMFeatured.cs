/*
 * Lists featured articles as a paged list; each LoadMoreImp call requests the page after
 * LastPageLoaded from API.GetFeatured.
 */
using System;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    public class VMFeatured : VMEntries<ArticleEntry>
    {
        public override string DisplayName
        {
            get { return "Featured"; }
        }

        protected override void LoadMoreImp(Action<APIResponse<ArticleEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetFeatured(this.LastPageLoaded + 1, OnFinished, OnError);
        }
    }
}
