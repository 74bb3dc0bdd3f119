/*
 * Builds an alphabetical brand index. Load fetches all brands through API.GetBrands, sorts them by
 * Name and wraps each as a VMBrand. It hands the array to the results callback, or null when the
 * request fails. BrandGroups derives alphabetical sections from All, and OnAllChanged raises a
 * change for BrandGroups whenever All changes, so the grouping is always computed from the current
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base.Util;

namespace EvlaBex.Base.Models
{
    public class VMBrands : VMSection<VMBrand>
    {
        /// <summary>
        /// Placeholder sections for "#" and "a" through "z", 27 in all. Being static, they are
        /// shared by every VMBrands instance, and their lists are never filled here.
        /// </summary>
        private static List<Group<VMBrand>> emptyGroups = new List<Group<VMBrand>>()
            {
                new Group<VMBrand>("#", new List<VMBrand>()),
                new Group<VMBrand>("a", new List<VMBrand>()),
                new Group<VMBrand>("b", new List<VMBrand>()),
                new Group<VMBrand>("c", new List<VMBrand>()),
                new Group<VMBrand>("d", new List<VMBrand>()),
                new Group<VMBrand>("e", new List<VMBrand>()),
                new Group<VMBrand>("f", new List<VMBrand>()),
                new Group<VMBrand>("g", new List<VMBrand>()),
                new Group<VMBrand>("h", new List<VMBrand>()),
                new Group<VMBrand>("i", new List<VMBrand>()),
                new Group<VMBrand>("j", new List<VMBrand>()),
                new Group<VMBrand>("k", new List<VMBrand>()),
                new Group<VMBrand>("l", new List<VMBrand>()),
                new Group<VMBrand>("m", new List<VMBrand>()),
                new Group<VMBrand>("n", new List<VMBrand>()),
                new Group<VMBrand>("o", new List<VMBrand>()),
                new Group<VMBrand>("p", new List<VMBrand>()),
                new Group<VMBrand>("q", new List<VMBrand>()),
                new Group<VMBrand>("r", new List<VMBrand>()),
                new Group<VMBrand>("s", new List<VMBrand>()),
                new Group<VMBrand>("t", new List<VMBrand>()),
                new Group<VMBrand>("u", new List<VMBrand>()),
                new Group<VMBrand>("v", new List<VMBrand>()),
                new Group<VMBrand>("w", new List<VMBrand>()),
                new Group<VMBrand>("x", new List<VMBrand>()),
                new Group<VMBrand>("y", new List<VMBrand>()),
                new Group<VMBrand>("z", new List<VMBrand>())
            };

        public override string DisplayName
        {
            get { return "Brands"; }
        }

        public IEnumerable<Group<VMBrand>> BrandGroups
        {
            get
            {
                // Returns null while All is null, so no placeholder sections are produced before a
                // load.
                if (this.All == null)
                    return null;

                // Groups by GetKey, then Union adds the placeholders, so each of the 27 titles
                // appears even when no brand uses it. The final OrderBy sorts the combined
                // sequence by Title, and brands inside a group keep All's order, which Load sorted
                // by Name.
                return this.All
                            .GroupBy(b => GetKey(b))
                            .OrderBy(grp => grp.Key)
                            .Select(grp => new Group<VMBrand>(grp.Key, grp))
                            .Union(emptyGroups)
                            .OrderBy(b => b.Title);
            }
        }

        protected override void OnAllChanged()
        {
            Notify(() => BrandGroups);
        }

        private static string GetKey(VMBrand b)
        {
            // The key is the lower-cased first character, with digits folded into "#": a name
            // starting with "4" goes to "#", and "Zeta" goes to "z". Other characters such as "&"
            // form their own key, and an empty Name makes Substring throw.
            string key = b.Name.Substring(0, 1).ToLower();
            if (char.IsDigit(key[0]))
                return "#";
            return key;
        }

        protected override void Load(System.Action<VMBrand[]> results)
        {
            API.GetBrands(brands =>
            {
                results(brands.All
                                .OrderBy(b => b.Name)
                                .Select(b => new VMBrand(b))
                                .ToArray());
            },
            (Exception error) =>
            {
                // A failed request is reported as a null array rather than as an exception.
                results(null);
            });
        }
    }
}
