/*
 * Wraps one Brand as a pageable list of its article entries. DisplayName is always "Brand", while
 * ToString gives the brand's own name. Each LoadMoreImp call asks API.GetBrandEntries for the page
 * after LastPageLoaded, using the brand's Id.
 */
using System;

namespace EvlaBex.Base.Models
{
    public class VMBrand : VMEntries<ArticleEntry>
    {
        private Brand BackingBrand;

        public string Name { get { return BackingBrand.Name; } }
        public override string DisplayName
        {
            get { return "Brand"; }
        }

        public VMBrand(Brand b)
        {
            BackingBrand = b;
        }

        protected override void LoadMoreImp(Action<APIResponse<ArticleEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetBrandEntries(this.LastPageLoaded + 1, this.BackingBrand.Id, OnFinished, OnError);
        }
        public override string ToString()
        {
            return this.Name;
        }
    }
}
