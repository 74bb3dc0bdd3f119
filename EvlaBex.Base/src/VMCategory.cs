/*
 * Wraps one Category as a pageable list of its article entries. LoadMoreImp asks
 * API.GetCategoryEntries for the page after LastPageLoaded using CategoryId. ToString shows the
 * category's Title, while DisplayName stays "Category".
 */
using System;

namespace EvlaBex.Base.Models
{
    public class VMCategory : VMEntries<ArticleEntry>
    {
        private Category BackingCategory;

        public int CategoryId { get { return BackingCategory.Id; } }
        public override string DisplayName
        {
            get { return "Category"; }
        }

        public VMCategory(Category c)
        {
            BackingCategory = c;
        }

        protected override void LoadMoreImp(Action<APIResponse<ArticleEntry>> OnFinished, Action<Exception> OnError)
        {
            API.GetCategoryEntries(this.LastPageLoaded + 1, this.CategoryId, OnFinished, OnError);
        }
        public override string ToString()
        {
            return this.BackingCategory.Title;
        }
    }
}
