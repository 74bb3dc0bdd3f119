/*
 * A sign-in page whose view model handles signing in, either with a typed user name and password
 * or with a session id read from the page's query string, and signing out.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using EvlaBex.Base;
using EvlaBex.Base.Models;

namespace EvlaBex.Phone.Pages
{
    public partial class LoginPage : PhoneApplicationPage
    {
        readonly VMLogin VM;

        public LoginPage ()
        {
            InitializeComponent();

            // One view model serves as both the binding source and the target of the button
            // handlers.
            DataContext = VM = new VMLogin();
        }

        protected override void OnNavigatedTo (System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // The authorize link carries the session key that the site handed out.
            string sessionId;
            // Without the query key, the page waits for the user to enter credentials.
            if (NavigationContext.QueryString.TryGetValue("SessionId", out sessionId))
                VM.Login(sessionId);
        }

        void Login_Click (object sender, RoutedEventArgs e)
        {
            // The password box's text is passed as the password.
            VM.Login(tbUserName.Text, tbPassword.Password);
        }

        void Logout_Click (object sender, RoutedEventArgs e)
        {
            VM.Logout();
        }
    }
}
