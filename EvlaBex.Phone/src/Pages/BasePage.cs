/*
 * Common base for the app's pages. It applies theme brushes, tilt and slide transitions, builds
 * each page's application bar from the abstract Buttons, MenuItems and IsMini members through
 * AppBarHelper, and enforces the orientation a page asks for. On each navigation to the page, the
 * bar is restored from the state saved when the page was last left, or built fresh the first time.
 * Then the orientation is forced, ConfigureButtons runs, and the query values parsed from the
 * navigation URI go to LoadFromQueryStrings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public abstract class BasePage : PhoneApplicationPage
    {
        #region Properties

        /// <summary>
        /// Passed to AppBarHelper.Load together with Buttons and MenuItems.
        /// </summary>
        protected abstract bool IsMini { get; }

        protected abstract IEnumerable<IApplicationBarIconButton> Buttons { get; }

        protected abstract IEnumerable<IApplicationBarMenuItem> MenuItems { get; }

        #endregion

        #region Toggle orientation vars

        /// <summary>
        /// Bar state captured in OnNavigatingFrom and reused on return, so the page gets back the
        /// bar it had instead of a rebuilt one; null until the page has been left once.
        /// </summary>
        private AppBarState AppBar;

        /// <summary>
        /// True only while a portrait lock waits for the next orientation change; see
        /// ForceOrientation.
        /// </summary>
        private bool ChangeSupportedOrientation;

        private SupportedPageOrientation SupportedOrientationAfterChange;

        #endregion

        #region Constructors

        public BasePage()
        {
            // An empty bar is created hidden here, and its content is loaded on navigation through
            // AppBarHelper.
            ApplicationBar = new ApplicationBar();
            ApplicationBar.IsVisible = false;
            TiltEffect.SetIsTiltEnabled(this, true);
            Background = new SolidColorBrush(ThemeManager.Background);
            Foreground = new SolidColorBrush(ThemeManager.Foreground);
            SetupNavigationTransitions();
        }

        /// <summary>
        /// Public so a page can rebuild its bar from the current Buttons and MenuItems, with
        /// ConfigureButtons run right after.
        /// </summary>
        public void LoadBar()
        {
            AppBarHelper.Load(Buttons, MenuItems, IsMini);
            ConfigureButtons();
        }

        #endregion

        #region Overrides

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Restoring the saved state keeps any changes made to the bar while the page was
            // shown; the first visit has nothing saved and builds the bar.
            if (AppBar != null)
                AppBarHelper.Load(AppBar);
            else
            {
                LoadBar();
            }
            ForceOrientation();
            ConfigureButtons();
            // e.Uri is the whole page URI, so only the part after '?' produces values.
            LoadFromQueryStrings(CreateQueryStrings(e.Uri.ToString()));
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);
            // Saved on every departure, so a later return to this page, such as by Back, finds it.
            AppBar = AppBarHelper.CurrentAppBar;
        }

        protected virtual void ConfigureButtons()
        {
            // Children can override to configure AppBar.
        }

        protected virtual void LoadFromQueryStrings(Dictionary<string, string> queryStrings)
        {
            // Children override.
        }

        /// <summary>
        /// Defaults to the active theme's setting; pages override this to force their own
        /// orientation.
        /// </summary>
        protected virtual SupportedPageOrientation OverridePageOrientation()
        {
            return Theme.Active.SupportedOrientation;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits the text after the first '?' on '&amp;', skipping empty pieces, then splits each
        /// piece on '=' into key and value, with later duplicate keys overwriting earlier ones. For
        /// example, "/P.xaml?a=1&amp;b=2&amp;" gives {a: 1, b: 2}. A null or empty URI, or one
        /// without '?', gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> CreateQueryStrings(string uri)
        {
            var queryStrings = new Dictionary<string, string>();
            if (String.IsNullOrEmpty(uri))
            {
                return queryStrings;
            }
            var indexOfQs = uri.IndexOf('?');
            if (indexOfQs < 0)
            {
                return queryStrings;
            }
            var values = uri.Substring(indexOfQs + 1);
            var parameters = values.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var parameter in parameters)
            {
                var pair = parameter.Split(new char[] { '=' });
                queryStrings[pair[0]] = pair[1];
            }
            return queryStrings;
        }

        /// <summary>
        /// Forcing portrait while the page is landscape or has no orientation does not set
        /// Orientation directly. Instead, the page is allowed both orientations, and
        /// BasePage_OrientationChanged narrows SupportedOrientations to portrait on the next
        /// change. Forcing landscape from portrait sets Orientation to Landscape at once, and every
        /// other case simply assigns the requested support.
        /// </summary>
        private void ForceOrientation()
        {
            var forceOrientation = OverridePageOrientation();
            if (forceOrientation == SupportedPageOrientation.Portrait)
            {
                switch (this.Orientation)
                {
                    case PageOrientation.None:
                    case PageOrientation.Landscape:
                    case PageOrientation.LandscapeLeft:
                    case PageOrientation.LandscapeRight:
                        // Taken off first, so a page shown again is not subscribed twice.
                        this.OrientationChanged -= BasePage_OrientationChanged;
                        this.OrientationChanged += BasePage_OrientationChanged;
                        this.ChangeSupportedOrientation = true;
                        this.SupportedOrientationAfterChange = forceOrientation;
                        this.SupportedOrientations = SupportedPageOrientation.PortraitOrLandscape;
                        // Returns early so the final assignment cannot lock portrait before the
                        // pending change arrives.
                        return;
                }
            }
            else if (forceOrientation == SupportedPageOrientation.Landscape)
            {
                switch (this.Orientation)
                {
                    case PageOrientation.None:
                    case PageOrientation.Portrait:
                    case PageOrientation.PortraitUp:
                    case PageOrientation.PortraitDown:
                        this.Orientation = PageOrientation.Landscape;
                        break;
                }
            }
            // Also reached when the page already has the requested orientation, or when
            // PortraitOrLandscape is requested.
            this.SupportedOrientations = forceOrientation;
        }

        private void BasePage_OrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            // Runs once per pending lock: the flag and the subscription are both cleared after the
            // first change.
            if (this.ChangeSupportedOrientation)
            {
                this.SupportedOrientations = this.SupportedOrientationAfterChange;
                this.ChangeSupportedOrientation = false;
                this.OrientationChanged -= BasePage_OrientationChanged;
            }
        }

        /// <summary>
        /// Forward navigation slides left and backward navigation slides right, each with a fade,
        /// in both directions.
        /// </summary>
        private void SetupNavigationTransitions()
        {
            NavigationInTransition navigationInTransition = new NavigationInTransition();
            navigationInTransition.Backward = new SlideTransition { Mode = SlideTransitionMode.SlideRightFadeIn };
            navigationInTransition.Forward = new SlideTransition { Mode = SlideTransitionMode.SlideLeftFadeIn };

            NavigationOutTransition navigationOutTransition = new NavigationOutTransition();
            navigationOutTransition.Backward = new SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut };
            navigationOutTransition.Forward = new SlideTransition { Mode = SlideTransitionMode.SlideLeftFadeOut };

            TransitionService.SetNavigationInTransition(this, navigationInTransition);
            TransitionService.SetNavigationOutTransition(this, navigationOutTransition);
        }

        #endregion

    }
}
