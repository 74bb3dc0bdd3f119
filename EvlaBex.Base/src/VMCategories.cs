/*
 * Builds the category index. Load asks API.GetCategories for every category, sorts them by Title
 * and wraps each as a VMCategory. A null result and a failed request both reach the results
 * callback as null, so the caller deals with a single failure case.
 */
using System;
using System.Linq;
using EvlaBex.Base.Platform;
namespace EvlaBex.Base.Models
{
    public class VMCategories : VMSection<VMCategory>
    {
        public override string DisplayName
        {
            get { return "Categories"; }
        }

        protected override void Load(System.Action<VMCategory[]> results)
        {
            API.GetCategories(result =>
            {
                if (result == null)
                {
                    results(null);
                    return;
                }

                results(result.All.OrderBy(c => c.Title)
                                .Select(c => new VMCategory(c))
                                .ToArray());
            },
            error =>
            {
                results(null);
            });
        }
    }
}
