/*
 * Base class for paged entry lists. Subclasses supply LoadMoreImp to fetch the page after
 * LastPageLoaded, and this class handles paging state, busy flags and merging into Items. LoadMore
 * appends the next page, while Refresh resets to page one, clears Items and reloads. The IsLoading
 * and IsRefreshing flags keep the two from overlapping, and successful results are applied inside
 * Platform.UI.Invoke.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvlaBex.Base.Platform;
namespace EvlaBex.Base.Models
{
    public abstract class VMEntries<T> : AVM, IVMEntries where T : class, IEntry
    {
        /// <summary>
        /// Starts at 0 with TotalPages at 1, so the first LoadMore asks for page 1, and LoadMore
        /// stops once the two are equal.
        /// </summary>
        protected int LastPageLoaded;
        protected int TotalPages;

        public System.Collections.ObjectModel.ObservableCollection<T> Items { get; protected set; }
        public abstract string DisplayName { get; }
        public int ItemsCount { get { return Items.Count; } }
        /// <summary>
        /// Reports true while any request is running, even when there are no items yet.
        /// </summary>
        public bool HasItems { get { return (IsLoading || IsRefreshing) ? true : (ItemsCount > 0); } }
        /// <summary>
        /// Unlike ItemsCount, tolerates a null Items and gives 0.
        /// </summary>
        public int TotalItems { get { return Items == null ? 0 : Items.Count; } }
        bool IsMakingRequest { get { return IsLoading || IsRefreshing; } }

        public bool IsLoading
        {
            get { return GetValue<bool>(() => IsLoading); }
            set { SetValue(value, () => IsLoading); Notify(() => HasItems); }
        }

        public bool IsRefreshing
        {
            get { return GetValue<bool>(() => IsRefreshing); }
            set { SetValue(value, () => IsRefreshing); Notify(() => HasItems); }
        }

        public VMEntries()
        {
            Items = new System.Collections.ObjectModel.ObservableCollection<T>();
            TotalPages = 1;
        }

        /// <summary>
        /// Returns -1 when Items is null or when item is not a T.
        /// </summary>
        public int IndexOf(object item)
        {
            if (Items == null)
                return -1;

            var t = item as T;

            if (t == null)
                return -1;

            return Items.IndexOf(t);
        }

        public void Refresh()
        {
            if (IsMakingRequest)
                return;

            IsRefreshing = true;

            // Zeroing LastPageLoaded makes LoadMoreImp request page 1; the saved value restores
            // the paging position if the request fails or returns null.
            int lastPageLoaded = this.LastPageLoaded;
            this.LastPageLoaded = 0;

            LoadMoreImp(result =>
            {
                Platform.UI.Invoke(() =>
                {
                    if (result != null)
                    {
                        LastPageLoaded = result.CurrentPage;
                        TotalPages = result.TotalPages;
                        Items.Clear();
                        AddUniqueEntries(result.Entries);
                    }
                    else
                    {
                        LastPageLoaded = lastPageLoaded;
                    }
                    IsRefreshing = false;
                });
            }, e =>
            {
                LastPageLoaded = lastPageLoaded;
                IsRefreshing = false;
            });

        }

        public void LoadMore()
        {
            if (IsMakingRequest)
                return;

            // Stops once all known pages are loaded: after page 3 of 3, this returns without
            // making a request.
            if (LastPageLoaded == TotalPages)
                return;

            IsLoading = true;

            this.LoadMoreImp(result =>
            {
                if (result != null)
                {
                    Platform.UI.Invoke(() =>
                    {
                        this.LastPageLoaded = result.CurrentPage;
                        this.TotalPages = result.TotalPages;
                        AddUniqueEntries(result.Entries);
                        this.IsLoading = false;
                    });
                }
                else
                {
                    // A null result leaves the paging state as it was, so the same page is
                    // requested next time.
                    this.IsLoading = false;
                }
            }, e =>
            {
                IsLoading = false;
            });
        }

        private void AddUniqueEntries(T[] entries)
        {
           
            foreach (T i in entries)
            {
                // Entries are matched by Id: a match is replaced in place, and anything new is
                // appended. For example, Items [1, 2, 3] merged with [2, 4] become [1, 2', 3, 4].
                T item = Items.FirstOrDefault(x => x.Id == i.Id);
                if (item == null)
                {
                    Items.Add(i);
                }
                else
                {
                    int d =  Items.IndexOf(item);
                    Items.Remove(item);
                    Items.Insert(d, i);
                }
            }
        }

        public override string ToString()
        {
            return this.DisplayName;
        }

        protected abstract void LoadMoreImp(Action<APIResponse<T>> OnFinished, Action<Exception> OnError);
    }
}
