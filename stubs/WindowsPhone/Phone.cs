// Stand-in for the Windows Phone 8 SDK's Microsoft.Phone.Controls and the phone toolkit: pages,
// the navigation frame, pivots, the browser control, gestures and transitions, with only the
// members that EvlaBex's code and XAML use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    [Flags]
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2, PortraitUp = 5, PortraitDown = 9, LandscapeLeft = 18, LandscapeRight = 34 }

    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }

    public class OrientationChangedEventArgs : EventArgs
    {
        public PageOrientation Orientation { get; private set; }
        public OrientationChangedEventArgs(PageOrientation orientation) { Orientation = orientation; }
    }

    public class PhoneApplicationPage : UserControl
    {
        private PageOrientation _orientation = PageOrientation.Portrait;
        private SupportedPageOrientation _supported = SupportedPageOrientation.Portrait;

        public IApplicationBar ApplicationBar { get; set; }
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        internal bool IsLandscape { get { return (_orientation & PageOrientation.Landscape) != 0; } }

        public PageOrientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation == value)
                    return;
                _orientation = value;
                if (Parent != null)
                    Screen.Landscape = IsLandscape;
                OrientationChanged?.Invoke(this, new OrientationChangedEventArgs(value));
            }
        }

        /// <summary>
        /// Narrowing the supported orientations turns the page to one that is supported.
        /// </summary>
        public SupportedPageOrientation SupportedOrientations
        {
            get { return _supported; }
            set
            {
                _supported = value;
                if (IsLandscape && value == SupportedPageOrientation.Portrait)
                    Orientation = PageOrientation.PortraitUp;
                else if (!IsLandscape && value == SupportedPageOrientation.Landscape)
                    Orientation = PageOrientation.LandscapeLeft;
            }
        }

        /// <summary>
        /// The phone turned: the page follows when it supports the other orientation.
        /// </summary>
        internal void Rotate()
        {
            if (IsLandscape && _supported != SupportedPageOrientation.Landscape)
                Orientation = PageOrientation.PortraitUp;
            else if (!IsLandscape && _supported != SupportedPageOrientation.Portrait)
                Orientation = PageOrientation.LandscapeLeft;
        }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }
        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }
    }

    /// <summary>
    /// Shows the page of an embedded XAML file for each address, through the UriMapper, and keeps
    /// the pages gone back from on its back stack. Navigation runs on the UI thread's queue.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly List<KeyValuePair<Uri, PhoneApplicationPage>> BackStack = new List<KeyValuePair<Uri, PhoneApplicationPage>>();

        public Uri CurrentSource { get; private set; }
        public UriMapperBase UriMapper { get; set; }
        public bool CanGoBack { get { return BackStack.Count > 0; } }
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        internal bool Closed;

        public bool Navigate(Uri source)
        {
            Dispatcher.BeginInvoke(() => Show(source, NavigationMode.New));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack)
                throw new InvalidOperationException("Nothing to go back to.");
            Dispatcher.BeginInvoke(() => Show(null, NavigationMode.Back));
        }

        /// <summary>
        /// The Back key: the page may cancel it; otherwise the frame goes back, or the app closes.
        /// </summary>
        internal void PressBack()
        {
            var args = new CancelEventArgs();
            var page = Content as PhoneApplicationPage;
            if (page != null)
                page.OnBackKeyPress(args);
            if (args.Cancel)
                return;
            if (CanGoBack)
                GoBack();
            else
            {
                Closed = true;
                System.Windows.Phone.Record("app closed");
            }
        }

        private void Show(Uri source, NavigationMode mode)
        {
            Uri uri;
            PhoneApplicationPage page;
            if (mode == NavigationMode.Back)
            {
                uri = BackStack.Last().Key;
                page = BackStack.Last().Value;
            }
            else
            {
                uri = UriMapper == null ? source : UriMapper.MapUri(source);
                try
                {
                    page = (PhoneApplicationPage)XamlLoader.Create(Application.Current.GetType().Assembly, uri.OriginalString.Split('?')[0].TrimStart('/'));
                }
                catch (Exception ex)
                {
                    var failed = new NavigationFailedEventArgs { Uri = source, Exception = ex };
                    NavigationFailed?.Invoke(this, failed);
                    System.Windows.Phone.Record("navigation failed: " + source + ": " + (ex.InnerException ?? ex).Message);
                    return;
                }
            }

            var old = Content as PhoneApplicationPage;
            if (old != null)
            {
                var leaving = new NavigatingCancelEventArgs { Uri = uri, NavigationMode = mode };
                old.OnNavigatingFrom(leaving);
                if (leaving.Cancel)
                    return;
                old.OnNavigatedFrom(new NavigationEventArgs { Uri = uri, Content = page, NavigationMode = mode });
                if (mode == NavigationMode.New)
                    BackStack.Add(new KeyValuePair<Uri, PhoneApplicationPage>(CurrentSource, old));
            }
            if (mode == NavigationMode.Back)
                BackStack.RemoveAt(BackStack.Count - 1);

            CurrentSource = uri;
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext { QueryString = Query(uri) };
            Content = page;
            Screen.Landscape = page.IsLandscape;
            var args = new NavigationEventArgs { Uri = uri, Content = page, NavigationMode = mode };
            page.OnNavigatedTo(args);
            Navigated?.Invoke(this, args);
            page.RaiseLoaded();
        }

        private static Dictionary<string, string> Query(Uri uri)
        {
            var query = new Dictionary<string, string>();
            var parts = uri.OriginalString.Split(new[] { '?' }, 2);
            if (parts.Length > 1)
                foreach (var pair in parts[1].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    query[kv[0]] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
                }
            return query;
        }
    }

    public class TransitionFrame : PhoneApplicationFrame { }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    /// <summary>
    /// Shows one pivot item at a time; data items are drawn as pivot items with the item as header
    /// and the ItemTemplate as content. The first item is selected once the pivot is loaded.
    /// </summary>
    public class Pivot : Selector
    {
        public object Title { get; set; }

        public Pivot()
        {
            Loaded += (s, e) => { if (SelectedItem == null) SelectedIndex = 0; };
        }

        internal FrameworkElement SelectedContainer
        {
            get { int i = SelectedIndex; return i < 0 ? null : LogicalChildren.ElementAtOrDefault(i); }
        }

        internal override FrameworkElement MakeContainer(object item)
        {
            if (item is PivotItem)
                return (PivotItem)item;
            return new PivotItem { Header = item, ContentTemplate = ItemTemplate, Content = item };
        }
    }

    /// <summary>
    /// No item is selected until one is set, whereas the toolkit's ListPicker selects its first
    /// item once it has any and does not allow an empty selection while it holds items.
    /// </summary>
    public class ListPicker : Selector { }

    public class NotifyEventArgs : EventArgs
    {
        public string Value { get; private set; }
        internal NotifyEventArgs(string value) { Value = value; }
    }

    /// <summary>
    /// Holds the HTML it was given; the host shows its text and taps its links.
    /// </summary>
    public class WebBrowser : Control
    {
        public string Html { get; private set; }
        public bool IsScriptEnabled { get; set; }
        public event EventHandler<NotifyEventArgs> ScriptNotify;
        public event LoadCompletedEventHandler LoadCompleted;
        public event NavigationFailedEventHandler NavigationFailed;

        public void NavigateToString(string html)
        {
            // The HTML is only stored, never parsed or rendered. LoadCompleted follows for any
            // string, and NavigationFailed is never raised. IsScriptEnabled is not read, and
            // ScriptNotify comes only from the host's Notify call, whereas the phone raises it
            // from page script through window.external.notify, and only when scripting is enabled.
            Html = html;
            Dispatcher.BeginInvoke(() => LoadCompleted?.Invoke(this, new NavigationEventArgs()));
        }

        internal void Notify(string value) { ScriptNotify?.Invoke(this, new NotifyEventArgs(value)); }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public static class TiltEffect
    {
        /// <summary>
        /// Does nothing here, whereas the toolkit marks the element so that it and its eligible
        /// children tilt when pressed.
        /// </summary>
        public static void SetIsTiltEnabled(DependencyObject source, bool value) { }
    }

    public enum SlideTransitionMode { SlideLeftFadeIn, SlideLeftFadeOut, SlideRightFadeIn, SlideRightFadeOut }
    public class SlideTransition { public SlideTransitionMode Mode { get; set; } }
    public class NavigationInTransition { public SlideTransition Backward { get; set; } public SlideTransition Forward { get; set; } }
    public class NavigationOutTransition { public SlideTransition Backward { get; set; } public SlideTransition Forward { get; set; } }

    public static class TransitionService
    {
        /// <summary>
        /// Both setters do nothing here, so no transition is played, whereas the toolkit attaches
        /// the transitions that run as the page is navigated in or out.
        /// </summary>
        public static void SetNavigationInTransition(UIElement element, NavigationInTransition value) { }
        public static void SetNavigationOutTransition(UIElement element, NavigationOutTransition value) { }
    }

    public class GestureEventArgs : EventArgs
    {
        internal Point Position;
        /// <summary>
        /// Ignores relativeTo and gives the same point for any element, whereas the toolkit gives
        /// the position relative to that element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
        public Orientation Direction { get; internal set; }
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs { }

    public class PinchStartedGestureEventArgs : GestureEventArgs
    {
        internal Point[] Fingers;
        /// <summary>
        /// relativeTo is ignored here as well, and the two finger points are returned as they were
        /// set.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, int index) { return Fingers[index]; }
    }

    public class PinchGestureEventArgs : PinchStartedGestureEventArgs
    {
        public double DistanceRatio { get; internal set; }
    }

    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;

        internal bool RaiseDoubleTap(Point at) { DoubleTap?.Invoke(this, new GestureEventArgs { Position = at }); return DoubleTap != null; }

        internal void RaiseDrag(double dx, double dy)
        {
            DragDelta?.Invoke(this, new DragDeltaGestureEventArgs { HorizontalChange = dx, VerticalChange = dy, Direction = Math.Abs(dx) >= Math.Abs(dy) ? Orientation.Horizontal : Orientation.Vertical });
            DragCompleted?.Invoke(this, new DragCompletedGestureEventArgs());
        }

        /// <summary>
        /// Two fingers 100 apart about the centre, moved to the ratio of that distance.
        /// </summary>
        internal void RaisePinch(Point centre, double ratio)
        {
            Func<double, Point[]> fingers = d => new[] { new Point(centre.X - d / 2, centre.Y), new Point(centre.X + d / 2, centre.Y) };
            PinchStarted?.Invoke(this, new PinchStartedGestureEventArgs { Fingers = fingers(100) });
            var end = new PinchGestureEventArgs { Fingers = fingers(100 * ratio), DistanceRatio = ratio };
            PinchDelta?.Invoke(this, end);
            PinchCompleted?.Invoke(this, end);
        }
    }

    public static class GestureService
    {
        internal static readonly Dictionary<DependencyObject, GestureListener> Listeners = new Dictionary<DependencyObject, GestureListener>();

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            GestureListener listener;
            if (!Listeners.TryGetValue(obj, out listener))
                Listeners[obj] = listener = new GestureListener();
            return listener;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) { Listeners[obj] = value; }
    }
}
