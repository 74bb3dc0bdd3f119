using System;
using System.Windows;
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
