using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Shell;
using EvlaBex.Phone.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;

namespace EvlaBex.Phone.Pages
{
    /// <summary>
    /// Categories and brands; tapping one opens its articles.
    /// </summary>
    public partial class SectionsPage : MainPage
    {
        public SectionsPage()
        {
            this.InitializeComponent();
            this.DataContext = App.MainVM;
        }

        protected override PageSection Section
        {
            get { return PageSection.Sections; }
        }

        /// <summary>
        /// Nothing on this page is pinnable, so the menu leaves Pin to Start out.
        /// </summary>
        protected override IEnumerable<IApplicationBarMenuItem> MenuItems
        {
            get
            {
                yield return AppBarHelper.SettingsItem;
                yield return AppBarHelper.LoginItem;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Each loads once; a failed load is tried again the next time.
            App.MainVM.Categories.Load();
            App.MainVM.Brands.Load();
        }

        private void Section_Click(object sender, RoutedEventArgs e)
        {
            var root = sender as FrameworkElement;
            App.MainVM.Articles = root.DataContext as VMEntries<ArticleEntry>;
            NavigationService.Navigate(new Uri("/Pages/ArticlesPage.xaml", UriKind.Relative));
        }
    }
}
