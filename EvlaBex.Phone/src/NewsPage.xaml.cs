/*
 * A news page that binds to the shared main view model, marks the news section as the active
 * pinnable item, and routes the back key and query strings to the embedded news control and the
 * news view model.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using EvlaBex.Base;
using EvlaBex.Phone.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using EvlaBex.Phone.Pages;

namespace EvlaBex.Phone
{
    public partial class NewsPage : MainPage
    {
        public NewsPage ()
        {
            InitializeComponent();

            // Hands the news control its host page before the data context is set.
            news.SetPage(this);
            DataContext = App.MainVM;
        }

        protected override void OnBackKeyPress (CancelEventArgs e)
        {
            // With an article open, back closes the article and cancels leaving the page;
            // otherwise back navigates as usual.
            if (news.IsArticleVisible)
            {
                news.HideArticle();

                e.Cancel = true;
            }
        }

        protected override void OnNavigatedTo (NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Runs on every arrival, including returns, so the news view model is the active
            // pinnable one whenever this page shows.
            App.MainVM.ActivePinnable = App.MainVM.News;

            // An article left open is refreshed only on a fresh forward visit, not when coming
            // back from another page.
            if (e.NavigationMode != NavigationMode.Back && news.IsArticleVisible)
                news.RefreshActiveArticle();
        }

        protected override PageSection Section
        {
            get { return PageSection.News; }
        }

        protected override void LoadFromQueryStrings (Dictionary<string, string> queryStrings)
        {
            App.MainVM.News.LoadFromPin(queryStrings);
        }
    }
}
