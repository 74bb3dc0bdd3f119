using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;

namespace EvlaBex.Phone.Controls
{
    /// <summary>
    /// The news sections in a pivot, each an infinite list of articles, and the article viewer.
    /// </summary>
    public partial class NewsControl : UserControl
    {
        public NewsControl()
        {
            InitializeComponent();

            // The viewer is sized from the root grid once it is measured, and the pinned or
            // selected section is shown.
            this.Loaded += delegate
            {
                this.aec.InitArticleViewer(this.newsRoot.ActualWidth, this.newsRoot.ActualHeight);
                this.newsPiv.SelectedItem = App.MainVM.News.SelectedEntries;
            };
        }

        public bool IsArticleVisible
        {
            get { return this.aec.IsVisible; }
        }

        public void SetPage(PhoneApplicationPage page)
        {
            page.OrientationChanged += delegate
            {
                this.aec.InitArticleViewer(this.newsRoot.ActualWidth, this.newsRoot.ActualHeight);
            };
        }

        /// <summary>
        /// Closes the overlay if one is open, otherwise the viewer.
        /// </summary>
        public void HideArticle()
        {
            if (this.aec.IsOverlayVisible)
                this.aec.HideOverlay();
            else
                this.aec.Hide();
        }

        public void RefreshActiveArticle()
        {
            this.aec.Refresh();
        }

        private void Article_Click(object sender, RoutedEventArgs e)
        {
            var root = sender as FrameworkElement;
            this.aec.LoadEntry(root.DataContext as ArticleEntry);
        }

        /// <summary>
        /// A section's articles load the first time it is shown.
        /// </summary>
        private void NewsPiv_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var section = this.newsPiv.SelectedItem as VMEntries<ArticleEntry>;
            if (section == null)
                return;
            App.MainVM.News.SelectedEntries = section;
            if (section.ItemsCount == 0)
                section.Refresh();
        }
    }
}
