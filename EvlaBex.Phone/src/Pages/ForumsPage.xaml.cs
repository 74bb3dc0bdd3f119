/*
 * Lists the forums from the shared view model, loading them whenever the page is loaded, and makes
 * the whole list the pinnable item while it is shown. A tapped forum is marked active on that same
 * view model before navigating to ForumEntriesPage, whose pivot follows the active forum.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Windows;
using System.Windows.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class ForumsPage : MainPage
    {
        VMForums VM;

        #region ctor
        public ForumsPage()
        {
            this.InitializeComponent();
            this.DataContext = VM = App.MainVM.Forums;
        }
        #endregion ctor

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            App.MainVM.ActivePinnable = App.MainVM.Forums;
        }

        #region event handlers
        private void Forum_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var root = sender as FrameworkElement;
            var forum = root.DataContext as VMForum;
            // Must come before Navigate. The entries page gets its forum from this shared view
            // model, not from the URI, which carries no query.
            this.VM.SetActiveForum(forum);

            NavigationService.Navigate(new Uri("/Pages/ForumEntriesPage.xaml", UriKind.Relative));
        }
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            this.VM.Load();
        }
        #endregion event handlers

        #region nav bar logic
        protected override PageSection Section
        {
            get { return PageSection.Forums; }
        }
        #endregion nav bar logic
    }
}
