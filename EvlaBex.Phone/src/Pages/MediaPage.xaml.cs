/*
 * A media page that binds to the media view model, marks it as the active pinnable item on each
 * arrival, and passes pin query strings to its media control.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using EvlaBex.Base;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class MediaPage : MainPage
    {
        public MediaPage ()
        {
            InitializeComponent();

            DataContext = App.MainVM.Media;
        }

        protected override void OnNavigatedTo (NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // Set on each arrival, including returns, so the media view model is active whenever
            // this page shows.
            App.MainVM.ActivePinnable = App.MainVM.Media;
        }

        protected override PageSection Section
        {
            get { return PageSection.Media; }
        }

        protected override void LoadFromQueryStrings (Dictionary<string, string> queryStrings)
        {
            // Unlike the news page, pin data goes to the control, not the view model.
            mediaControl.LoadFromQueryStrings(queryStrings);
        }
    }
}
