/*
 * Shows one forum per pivot item from the shared forums view model and opens a tapped entry in the
 * aec1 viewer, with a progress indicator in the system tray. ShowArticle switches IsViewing and
 * the indicator on together, the viewer's ArticleLoaded event turns the indicator off, and
 * HideArticle clears both. Each pivot selection makes that forum the pinnable item and fetches its
 * entries when it is shown empty. The indicator is created lazily in InitArticleViewer, and
 * ShowArticle and HideArticle rely on that having run.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class ForumEntriesPage : MainPage
    {
        #region fields
        private ProgressIndicator loadingIndicator;
        /// <summary>
        /// True from ShowArticle until the viewer itself is hidden; it stays true while only an
        /// overlay is closed.
        /// </summary>
        private bool IsViewing;
        #endregion fields

        #region ctor
        public ForumEntriesPage()
        {
            this.InitializeComponent();
            this.aec1.ArticleLoaded += Article_Loaded;
            this.DataContext = App.MainVM.Forums;
            this.Loaded += delegate
            {
                // A pinned forum opens before the forums may have loaded; the pivot follows
                // Active once they have.
                App.MainVM.Forums.Load();
                this.InitArticleViewer();
            };

            this.OrientationChanged += delegate
            {
                this.InitArticleViewer();
            };
        }
        #endregion ctor

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The forum the pivot shows becomes the pinnable item, so pinning from this page
            // targets that forum rather than the forum list.
            App.MainVM.ActivePinnable = this.thePiv.SelectedItem as VMForum;

            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back && this.aec1.IsVisible)
            {
                this.aec1.Refresh();
            }
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // While viewing, back is always cancelled, so with an overlay open it takes two
            // presses to leave the article: the first closes the overlay, the second closes the
            // viewer.
            e.Cancel = IsViewing;

            if (IsViewing)
            {
                HideArticle();
            }
        }

        protected override void LoadFromQueryStrings(Dictionary<string, string> queryStrings)
        {
            // The navigation's query values are passed unchanged to the shared forums view model,
            // the same object the page's DataContext points at.
            App.MainVM.Forums.LoadFromPin(queryStrings);
        }

        #region nav bar logic
        protected override bool IsMini
        {
            get { return false; }
        }

        protected override PageSection Section
        {
            // ForumsEntries matches none of the four section buttons checked in
            // MainPage.ConfigureButtons, so all of them stay enabled here, the forum button
            // included.
            get { return PageSection.ForumsEntries; }
        }
        #endregion nav bar logic

        #region event handlers
        private void Article_Click(object sender, RoutedEventArgs e)
        {
            var root = sender as FrameworkElement;
            ShowArticle(root.DataContext as ArticleEntry);
        }
        private void Article_Loaded(object sender, EventArgs e)
        {
            this.loadingIndicator.IsVisible = false;
        }

        private void thePiv_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var forum = this.thePiv.SelectedItem as VMForum;
            if (forum != null)
                App.MainVM.ActivePinnable = forum;
            // An empty forum is treated as not yet fetched, so each forum loads on its first
            // selection. A forum that truly has no entries refreshes again every time it is
            // reselected.
            if (forum != null && forum.Items.Count == 0)
            {
                forum.Refresh();
            }
        }
        #endregion event handlers

        #region methods
        private void HideArticle()
        {
            if (this.aec1.IsOverlayVisible)
            {
                this.aec1.HideOverlay();
            }
            else
            {
                IsViewing = this.loadingIndicator.IsVisible = false;
                this.aec1.Hide();
            }
        }
        private void InitArticleViewer()
        {
            this.InitLoadingIndicator();
            this.aec1.InitArticleViewer(this.forumEntriesRoot.ActualWidth, this.forumEntriesRoot.ActualHeight);
        }
        private void InitLoadingIndicator()
        {
            // InitArticleViewer runs on every Loaded and orientation change, but this guard means
            // only one indicator is ever created and attached to the tray.
            if (this.loadingIndicator != null) return;

            this.loadingIndicator = new ProgressIndicator
            {
                IsIndeterminate = true,
                Text = "Loading . . .",
                IsVisible = false,
            };
            SystemTray.SetProgressIndicator(this, this.loadingIndicator);
        }
        private void ShowArticle(ArticleEntry entry)
        {
            aec1.LoadEntry(entry);
            IsViewing = this.loadingIndicator.IsVisible = true;
        }
        #endregion methods
    }
}
