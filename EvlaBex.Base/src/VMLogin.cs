using System;
using EvlaBex.Base.Platform;

namespace EvlaBex.Base.Models
{
    /// <summary>
    /// Logs in with a user name and password, or with a session key the site handed out, and
    /// logs out; each outcome is told through the UI message.
    /// </summary>
    public class VMLogin : AVM
    {
        public bool IsLoggedIn
        {
            get { return GetValue<bool>(() => IsLoggedIn); }
            private set { SetValue<bool>(value, () => IsLoggedIn); }
        }

        public VMLogin()
        {
            IsLoggedIn = API.IsLoggedIn;
        }

        public void Login(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
            {
                UI.ShowMessage("Enter your user name and password.");
                return;
            }

            API.Login(userName, password, () => OnLoggedIn(), OnError);
        }

        public void Login(string sessionKey)
        {
            API.UseSessionKey(sessionKey, () => OnLoggedIn(), OnError);
        }

        public void Logout()
        {
            API.Logout(() =>
            {
                IsLoggedIn = API.IsLoggedIn;
                UI.ShowMessage("You are logged out.");
            }, OnError);
        }

        private void OnLoggedIn()
        {
            IsLoggedIn = API.IsLoggedIn;
            UI.ShowMessage("You are logged in.");
        }

        private void OnError(Exception error)
        {
            IsLoggedIn = API.IsLoggedIn;
            UI.ShowMessage("Login failed: " + error.Message);
        }
    }
}
