using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using EvlaBex.Base.Models;
using EvlaBex.Base.Platform;
using EvlaBex.Phone.Imp;

namespace EvlaBex.Phone
{
	public partial class App : Application
	{
		public PhoneApplicationFrame RootFrame { get; private set; }

        public static object DataContext { get; set; }
        public static VMMain MainVM { get; set; }

		public App()
		{
			UnhandledException += Application_UnhandledException;

			InitializeComponent();
			InitializePhoneApplication();
			Factory.Initialize(new PhoneUIThread(), new PhoneHttpUtility(), new PhoneLocalStorage());
			Theme.Load();

            // create the main vm
            MainVM = new VMMain(new PhoneAudioPlayer());

			if (Debugger.IsAttached)
			{
				Current.Host.Settings.EnableFrameRateCounter = true;
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			}
		}


		// Code to execute when the application is launching (eg, from Start)
		// This code will not execute when the application is reactivated
		private void Application_Launching(object sender, LaunchingEventArgs e)
		{
		}

		// Code to execute when the application is activated (brought to foreground)
		// This code will not execute when the application is first launched
		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
		}

		// Code to execute when the application is deactivated (sent to background)
		// This code will not execute when the application is closing
		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
		}

		// Code to execute when the application is closing (eg, user hit Back)
		// This code will not execute when the application is deactivated
		private void Application_Closing(object sender, ClosingEventArgs e)
		{
		}

		// Code to execute if a navigation fails
		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// A navigation has failed; break into the debugger
				Debugger.Break();
			}
		}

		// Code to execute on Unhandled Exceptions
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// An unhandled exception has occurred; break into the debugger
				Debugger.Break();
			}
		}

		#region Phone application initialization

		// Avoid double-initialization
		private bool phoneApplicationInitialized = false;

		// Do not add any additional code to this method
		private void InitializePhoneApplication()
		{
			if (phoneApplicationInitialized)
				return;

			// Create the frame but don't set it as RootVisual yet; this allows the splash
			// screen to remain active until the application is ready to render.
			RootFrame = new TransitionFrame();
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			// Handle navigation failures
			RootFrame.NavigationFailed += RootFrame_NavigationFailed;
			RootFrame.UriMapper = new AssociationUriMapper();


			// Ensure we don't initialize again
			phoneApplicationInitialized = true;
		}

		// Do not add any additional code to this method
		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Set the root visual to allow the application to render
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			// Remove this handler since it is no longer needed
			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}
		#endregion

		#region Url Mapper

		class AssociationUriMapper : System.Windows.Navigation.UriMapperBase
		{
			string tempUri;

			public override Uri MapUri(Uri uri)
			{
				tempUri = System.Net.HttpUtility.UrlDecode(uri.ToString());

				if (tempUri.Contains(@"verge-iphone://authorize?session_key="))
				{
					var start = tempUri.IndexOf("session_key");
					var str = tempUri.Substring(start);

					var len = "session_key".Length + 1;

					var id = str.Substring(len);

					return new Uri("/Pages/LoginPage.xaml?SessionId=" + id, UriKind.Relative);
				}
				return uri;
			}
		}
		#endregion
	}
}
