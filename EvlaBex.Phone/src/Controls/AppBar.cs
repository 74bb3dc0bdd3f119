/*
 * Builds and swaps the phone application bar for whichever page the root frame is showing. One
 * shared set of buttons and menu items is created once, and the static constructor wires each
 * click either to page navigation or to a settable Action hook that pages assign. Pages save the
 * current bar as an AppBarState snapshot and restore it with Load. Load clears the bar, refills
 * it, appends the About item and hides the bar when no content was supplied. Every bar access goes
 * through GetBar, which falls back to an inert EmptyBar when the page has no bar.
 */
namespace EvlaBex.Phone.Controls {
	using Microsoft.Phone.Controls;
	using Microsoft.Phone.Shell;
	using Microsoft.Phone.Tasks;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO.IsolatedStorage;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using EvlaBex.Base;
	using EvlaBex.Base.Platform;
	using EvlaBex.Phone.Imp;
	using EvlaBex.Phone.Pages;

	/// <summary>
	/// Load takes a snapshot of bar contents and mode so it can be restored.
	/// </summary>
	public class AppBarState {
		public IApplicationBarIconButton[] Buttons { get; set; }
		public IApplicationBarMenuItem[] Items { get; set; }
		public bool IsMini { get; set; }
	}

	public static class AppBarHelper {
		#region Static
		/// <summary>
		/// Only the Pin to Start item uses this.
		/// </summary>
		static IPinner Pinner = new PhonePinner();
		/// <summary>
		/// Pages assign these hooks; a click whose hook is null does nothing.
		/// </summary>
		public static Action AddCommentAction { get; set; }
		public static Action ConfirmAction { get; set; }
		public static Action CommentsAction { get; set; }
		public static Action CancelAction { get; set; }
		public static Action SaveImageAction { get; set; }

		public static Action ShareAction { get; set; }

		/// <summary>
		/// Private, yet Load appends it to every bar it builds.
		/// </summary>
		static ApplicationBarMenuItem AboutItem = new ApplicationBarMenuItem("About");
		public static ApplicationBarMenuItem PinToStartItem = new ApplicationBarMenuItem("Pin to Start");
		public static ApplicationBarMenuItem SettingsItem = new ApplicationBarMenuItem("Settings");
		public static ApplicationBarMenuItem SaveImageItem = new ApplicationBarMenuItem("Save to phone");
		public static ApplicationBarMenuItem LoginItem = new ApplicationBarMenuItem("Login");

		/// <summary>
		/// These instances are shared by all pages and moved from bar to bar, so the single Click
		/// subscription in the static constructor serves every page.
		/// </summary>
		public static ApplicationBarIconButton ConfirmButton = new ApplicationBarIconButton(new Uri("/Images/appbar.check.rest.png", UriKind.Relative)) { Text = "Confirm" };
		public static ApplicationBarIconButton CancelButton = new ApplicationBarIconButton(new Uri("/Images/appbar.cancel.rest.png", UriKind.Relative)) { Text = "Cancel" };

		public static ApplicationBarIconButton NewsButton = new ApplicationBarIconButton(new Uri("/Images/appbar.news.png", UriKind.Relative)) { Text = "News" };
		public static ApplicationBarIconButton SectionsButton = new ApplicationBarIconButton(new Uri("/Images/appbar.sections.png", UriKind.Relative)) { Text = "Sections" };
		public static ApplicationBarIconButton ForumButton = new ApplicationBarIconButton(new Uri("/Images/appbar.comments.png", UriKind.Relative)) { Text = "Forums" };
		public static ApplicationBarIconButton FollowingButton = new ApplicationBarIconButton(new Uri("/Images/appbar.following.png", UriKind.Relative)) { Text = "Following" };
		public static ApplicationBarIconButton MediaButton = new ApplicationBarIconButton(new Uri("/Images/appbar.media.png", UriKind.Relative)) { Text = "Media" };

		public static ApplicationBarIconButton IEButton = new ApplicationBarIconButton(new Uri("/Images/appbar.ie.png", UriKind.Relative)) { Text = "Open in IE" };
		public static ApplicationBarIconButton ShareButton = new ApplicationBarIconButton(new Uri("/Images/appbar.share.png", UriKind.Relative)) { Text = "Share" };
		public static ApplicationBarIconButton AddCommentButton = new ApplicationBarIconButton(new Uri("/Images/appbar.add.comment.png", UriKind.Relative)) { Text = "Add Comment" };
		public static ApplicationBarIconButton CommentsButton = new ApplicationBarIconButton(new Uri("/Images/appbar.comments.png", UriKind.Relative)) { Text = "Comments" };

		static IApplicationBar Bar {
			get {
				return GetBar();
			}
		}

		static ArticleEntry ActiveArticle {
			get {
				return App.MainVM.ActiveArticle;
			}
		}

		/// <summary>
		/// Falls back when the frame content is not a PhoneApplicationPage or the page has no bar,
		/// so reads and writes then land in EmptyBar instead of failing.
		/// </summary>
		static IApplicationBar GetBar() {
			var page = ((App)Application.Current).RootFrame.Content as PhoneApplicationPage;
			if(page != null && page.ApplicationBar != null)
				return page.ApplicationBar;
			return EmptyBar.Default;
		}

		private class EmptyBar : IApplicationBar {
			public Color BackgroundColor { get; set; }

			/// <summary>
			/// Static, so every EmptyBar shares these lists, and items loaded while no real bar
			/// exists stay here until the next Clear.
			/// </summary>
			static List<object> buttons = new List<object>();
			public IList Buttons { get { return buttons; } }

			public double DefaultSize { get { return 0; } }

			public Color ForegroundColor { get; set; }

			public bool IsMenuEnabled { get; set; }

			public bool IsVisible { get; set; }

			static List<object> menuItems = new List<object>();
			public IList MenuItems { get { return menuItems; } }

			public double MiniSize { get { return 0; } }

			public ApplicationBarMode Mode { get; set; }

			public double Opacity { get; set; }

			/// <summary>
			/// Starts with an empty handler so the event is never null.
			/// </summary>
			public event EventHandler<ApplicationBarStateChangedEventArgs> StateChanged = (s, e) => { };

			public static readonly EmptyBar Default = new EmptyBar();
		}

		static AppBarHelper() {
			ShareButton.Click += (s, e) => {
				if(ShareAction != null)
					ShareAction();
			};
			// ActiveArticle.Url must be an absolute URL, or the Uri constructor throws
			// UriFormatException.
			IEButton.Click += (s, e) => new WebBrowserTask() { Uri = new Uri(ActiveArticle.Url, UriKind.Absolute) }.Show();

			AboutItem.Click += (s, e) => LaunchIfDifferentPage("/Pages/AboutPage.xaml");
			ForumButton.Click += (s, e) => LaunchIfDifferentPage("/Pages/ForumsPage.xaml");
			NewsButton.Click += (s, e) => LaunchIfDifferentPage("/NewsPage.xaml");
			LoginItem.Click += (s, e) => LaunchIfDifferentPage("/Pages/LoginPage.xaml");
			MediaButton.Click += (s, e) => LaunchIfDifferentPage("/Pages/MediaPage.xaml");
			SectionsButton.Click += (s, e) => LaunchIfDifferentPage("/Pages/SectionsPage.xaml");
			AddCommentButton.Click += (s, e) => SafeInvoke(AddCommentAction);
			CancelButton.Click += (s, e) => SafeInvoke(CancelAction);
			CommentsButton.Click += (s, e) => SafeInvoke(CommentsAction);
			ConfirmButton.Click += (s, e) => SafeInvoke(ConfirmAction);
			SaveImageItem.Click += (s, e) => SafeInvoke(SaveImageAction);

			// Pins whatever item is active at click time, not when the bar was built.
			PinToStartItem.Click += (s, e) => {
				var pinnable = App.MainVM.ActivePinnable;
				Pinner.Pin(pinnable);
			};
			SettingsItem.Click += (s, e) => LaunchIfDifferentPage("/Pages/SettingsPage.xaml");
		}



		/// <summary>
		/// Each read builds a fresh snapshot, and ToArray copies the lists, so a later Clear on the
		/// live bar leaves a saved state intact.
		/// </summary>
		public static AppBarState CurrentAppBar {
			get {
				return new AppBarState() {
					Buttons = Bar.Buttons.Cast<IApplicationBarIconButton>().ToArray(),
					Items = Bar.MenuItems.Cast<IApplicationBarMenuItem>().ToArray(),
					IsMini = Bar.Mode == ApplicationBarMode.Minimized
				};
			}
		}

		public static bool IsVisible {
			get {
				return Bar.IsVisible;
			}
			set {
				Bar.IsVisible = value;
			}
		}


		/// <summary>
		/// Compares the exact source string. For example, "/Pages/AboutPage.xaml?x=1" differs from
		/// "/Pages/AboutPage.xaml", so it still navigates.
		/// </summary>
		public static void LaunchIfDifferentPage(string pageUri) {
			var appFrame = ((App)Application.Current).RootFrame;
			var current = appFrame.CurrentSource.ToString();
			if(current == pageUri) return;

			var frame = Application.Current.RootVisual as PhoneApplicationFrame;
			frame.Navigate(new Uri(pageUri, UriKind.Relative));
		}

		public static void Load(AppBarState state) {
			Load(state.Buttons, state.Items, state.IsMini);
		}

		/// <summary>
		/// The live bar is emptied first, so the result holds only what is passed here plus About.
		/// </summary>
		public static void Load(IEnumerable<IApplicationBarIconButton> buttons, IEnumerable<IApplicationBarMenuItem> menuItems, bool mini) {
			Clear();

			// Set by at least one supplied button or item; About does not count. With both
			// arguments null or empty, the bar ends up hidden even though it holds About.
			bool used = false;
			if(buttons != null)
				foreach(var btn in buttons) {
					Bar.Buttons.Add(btn);
					used = true;
				}
			if(menuItems != null)
				foreach(var item in menuItems) {
					Bar.MenuItems.Add(item);
					used = true;
				}

			// A snapshot from CurrentAppBar already contains AboutItem, so restoring it would
			// otherwise add About twice.
			if(!Bar.MenuItems.Contains(AboutItem))
				Bar.MenuItems.Add(AboutItem);

			Bar.Mode = mini ? ApplicationBarMode.Minimized : ApplicationBarMode.Default;
			Bar.IsVisible = used;

			// Runs after the contents are set, so the theme is applied to the final bar.
			ThemeManager.MatchOverriddenTheme(Bar);
		}


		/// <summary>
		/// Hands bar construction to the page; nothing happens when the content is not a BasePage.
		/// </summary>
		public static void LoadFromPage() {
			var page = ((App)Application.Current).RootFrame.Content as BasePage;
			if(page != null) {
				page.LoadBar();
			}
		}

		/// <summary>
		/// Only Load calls this, just before it refills the bar.
		/// </summary>
		private static void Clear() {
			Bar.Buttons.Clear();
			Bar.MenuItems.Clear();
		}

		private static void SafeInvoke(Action a) {
			if(a != null) {
				a();
			}
		}
		#endregion
	}


}
