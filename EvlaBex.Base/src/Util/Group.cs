using System.Collections.Generic;

namespace EvlaBex.Base.Util
{
    /// <summary>
    /// A titled group of items. Groups are equal when their titles are, so a Union of groups keeps
    /// one group a title.
    /// </summary>
    public class Group<T> : List<T>
    {
        public string Title { get; private set; }

        public Group(string title, IEnumerable<T> items)
            : base(items)
        {
            Title = title;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Group<T>;
            return other != null && other.Title == Title;
        }

        public override int GetHashCode()
        {
            return Title == null ? 0 : Title.GetHashCode();
        }

        public override string ToString()
        {
            return Title;
        }
    }
}
