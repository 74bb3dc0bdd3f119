/*
 * Shows the shared article list and opens a tapped article in the aec viewer, which covers the
 * list. The view model comes from App.MainVM and is refreshed each time the page is constructed.
 * The viewer is sized to articlesRoot once layout has run and again on each orientation change.
 * Back presses and forward navigations go to the viewer first, so it can close or reload before
 * the page itself reacts.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class ArticlesPage : BasePage
    {
        VMEntries<ArticleEntry> VM;

        #region ctor
        public ArticlesPage()
        {
            this.InitializeComponent();
            this.VM = App.MainVM.Articles;
            this.VM.Refresh();
            this.DataContext = VM;

            // Sized in Loaded rather than in the constructor because ActualWidth and ActualHeight
            // are still zero before the first layout pass.
            this.Loaded += delegate
            {
                this.aec.InitArticleViewer(this.articlesRoot.ActualWidth, this.articlesRoot.ActualHeight);
            };

            this.OrientationChanged += delegate
            {
                this.aec.InitArticleViewer(this.articlesRoot.ActualWidth, this.articlesRoot.ActualHeight);
            };
        }
        #endregion ctor

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // Each back press closes one layer, the overlay before the viewer. Only when neither
            // is showing is the press left uncancelled, and the page then navigates back.
            if (this.aec.IsOverlayVisible)
            {
                this.aec.HideOverlay();
                e.Cancel = true;
            }
            else if(this.aec.IsVisible)
            {
                this.aec.Hide();
                e.Cancel = true;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Arriving via Back keeps whatever the viewer was showing; any other arrival with the
            // viewer open reloads it.
            if (e.NavigationMode != System.Windows.Navigation.NavigationMode.Back && this.aec.IsVisible)
            {
                this.aec.Refresh();
            }
        }

        #region nav bar logic
        protected override bool IsMini
        {
            get { return true; }
        }

        protected override IEnumerable<IApplicationBarIconButton> Buttons
        {
            get { return null; }
        }
        protected override IEnumerable<IApplicationBarMenuItem> MenuItems
        {
            get
            {
                yield return AppBarHelper.SettingsItem;
                yield return AppBarHelper.LoginItem;
            }
        }
        #endregion nav bar logic

        #region event handlers
        private void Article_Click(object sender, RoutedEventArgs e)
        {
            // The tapped element's DataContext is the ArticleEntry its item template was bound to.
            var root = sender as FrameworkElement;
            var entry = root.DataContext as ArticleEntry;
            aec.LoadEntry(entry);
        }
        #endregion event handlers

        
    }
}
