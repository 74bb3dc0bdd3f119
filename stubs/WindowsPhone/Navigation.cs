// Stand-in for the Windows Phone 8 SDK's System.Windows.Navigation and System.Windows.Input: the
// frame's navigation arguments and the touch and text-input types EvlaBex uses.
using System.Collections.Generic;
using System.ComponentModel;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public object Content { get; internal set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public Uri Uri { get; internal set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public class NavigationFailedEventArgs : EventArgs
    {
        public Uri Uri { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool Handled { get; set; }
    }

    public abstract class UriMapperBase
    {
        public abstract Uri MapUri(Uri uri);
    }

    public class NavigationContext
    {
        public IDictionary<string, string> QueryString { get; internal set; }
    }

    public class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame Frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { Frame = frame; }
        public bool CanGoBack { get { return Frame.CanGoBack; } }
        public bool Navigate(Uri source) { return Frame.Navigate(source); }
        public void GoBack() { Frame.GoBack(); }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);
    public class MouseButtonEventArgs : RoutedEventArgs { }
    public class ManipulationStartedEventArgs : RoutedEventArgs { }
    public class ManipulationCompletedEventArgs : RoutedEventArgs { }
    public class GestureEventArgs : RoutedEventArgs { }

    /// <summary>
    /// Only two input scope names exist here, while the platform's enum defines many more, so other
    /// names used in XAML will not resolve.
    /// </summary>
    public enum InputScopeNameValue { Default, Chat }
    public class InputScopeName { public InputScopeNameValue NameValue { get; set; } }
    public class InputScope { public List<InputScopeName> Names { get; } = new List<InputScopeName>(); }
}
