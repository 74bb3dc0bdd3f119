using System;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// A section loaded whole, such as the categories or the brands. All is null until it has
    /// loaded, and stays null after a failure, so a later Load tries again.
    /// </summary>
    public abstract class VMSection<T> : AVM
    {
        public abstract string DisplayName { get; }

        public T[] All
        {
            get { return GetValue<T[]>(() => All); }
            private set { SetValue<T[]>(value, () => All); OnAllChanged(); }
        }

        public void Load()
        {
            if (All != null)
                return;

            Load(results => UI.Invoke(() => All = results));
        }

        /// <summary>
        /// Lets a subclass notify what it derives from All.
        /// </summary>
        protected virtual void OnAllChanged()
        {
        }

        protected abstract void Load(Action<T[]> results);

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
