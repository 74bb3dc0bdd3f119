// Stand-in for the Windows Phone 8 SDK's System.Windows core (Silverlight for the phone): the
// element tree, dependency properties, the application, the UI thread and the phone's dialogs,
// with only the members that EvlaBex's code and XAML use.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public class DependencyPropertyChangedEventArgs
    {
        public DependencyProperty Property { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class PropertyMetadata
    {
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback callback) : this(defaultValue) { PropertyChangedCallback = callback; }
    }

    public class DependencyProperty
    {
        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // ownerType is ignored here, and nothing ties the property to its owner type as
            // Silverlight does.
            return new DependencyProperty { Name = name, PropertyType = propertyType, Metadata = typeMetadata };
        }

        internal object Default
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null)
                    return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }
    }

    public abstract class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> Values = new Dictionary<DependencyProperty, object>();
        /// <summary>
        /// Values a storyboard holds; they cover the local values until the storyboard stops.
        /// </summary>
        private readonly Dictionary<DependencyProperty, object> Animated = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Deployment.Current.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return Animated.TryGetValue(dp, out value) || Values.TryGetValue(dp, out value) ? value : dp.Default;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            // Any value is stored here, while Silverlight throws an ArgumentException when the
            // value does not fit the property's type.
            Values[dp] = value;
            Changed(dp, old);
        }

        /// <summary>
        /// Sets the value a storyboard holds, or with null lets the local value show again.
        /// </summary>
        internal void SetAnimatedValue(DependencyProperty dp, object value)
        {
            var old = GetValue(dp);
            if (value == null)
                Animated.Remove(dp);
            else
                Animated[dp] = value;
            Changed(dp, old);
        }

        private void Changed(DependencyProperty dp, object old)
        {
            var value = GetValue(dp);
            if (Equals(old, value))
                return;
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs { Property = dp, OldValue = old, NewValue = value });
            if (ValueChanged != null)
                ValueChanged(this, new PropertyChangedEventArgs(dp.Name));
        }

        /// <summary>
        /// Lets bindings follow dependency properties.
        /// </summary>
        internal event PropertyChangedEventHandler ValueChanged;
    }

    public enum Visibility { Visible, Collapsed }
    public enum TextWrapping { NoWrap, Wrap }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public Point(double x, double y) : this() { X = x; Y = y; }
    }

    public struct Duration
    {
        public TimeSpan TimeSpan { get; private set; }
        public Duration(TimeSpan timeSpan) : this() { TimeSpan = timeSpan; }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public class PropertyPath
    {
        public DependencyProperty Property { get; private set; }
        public PropertyPath(object parameter) { Property = (DependencyProperty)parameter; }
    }

    public class ResourceDictionary : Dictionary<object, object> { }

    /// <summary>
    /// The XAML inside a DataTemplate, made anew for each item it shows.
    /// </summary>
    public class DataTemplate
    {
        internal Func<FrameworkElement> Factory;
        public FrameworkElement LoadContent() { return Factory(); }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));

        /// <summary>
        /// Visibility and RenderTransform are plain properties here, not dependency properties.
        /// GetValue, storyboards and the change tracking of bindings do not see them.
        /// </summary>
        public Visibility Visibility { get; set; }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event EventHandler<Input.GestureEventArgs> DoubleTap;

        internal void RaiseTap() { MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs()); }
        internal bool RaiseDoubleTap() { DoubleTap?.Invoke(this, new Input.GestureEventArgs()); return DoubleTap != null; }
        internal void RaiseManipulation(Action change)
        {
            MouseLeftButtonDown?.Invoke(this, new MouseButtonEventArgs());
            ManipulationStarted?.Invoke(this, new ManipulationStartedEventArgs());
            change();
            ManipulationCompleted?.Invoke(this, new ManipulationCompletedEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        private object _dataContext;
        private bool _hasDataContext;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal Dictionary<string, object> NameScope;

        public string Name { get; set; }
        public FrameworkElement Parent { get; internal set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public Thickness Margin { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public event RoutedEventHandler Loaded;

        /// <summary>
        /// DataContext is a plain field here rather than a dependency property, so it raises no
        /// ValueChanged. Inheritance is done by walking Parent on each read.
        /// </summary>
        public object DataContext
        {
            get { return _hasDataContext ? _dataContext : Parent == null ? null : Parent.DataContext; }
            set
            {
                if (_hasDataContext && Equals(_dataContext, value))
                    return;
                _dataContext = value;
                _hasDataContext = true;
                OnDataContextChanged();
            }
        }

        /// <summary>
        /// No layout runs in this stub. ActualWidth is Width when set, else the parent's, else the
        /// screen's, and Margin is ignored; on the phone both come from the last layout pass. For
        /// example, an element with no Width on a page in portrait reports 480.
        /// </summary>
        public virtual double ActualWidth { get { return !double.IsNaN(Width) ? Width : Parent != null ? Parent.ActualWidth : Screen.Width; } }
        public virtual double ActualHeight { get { return !double.IsNaN(Height) ? Height : Parent != null ? Parent.ActualHeight : Screen.Height; } }

        /// <summary>
        /// The elements this one holds, for inherited values, Loaded and the host's screen.
        /// </summary>
        internal virtual IEnumerable<FrameworkElement> LogicalChildren { get { return Enumerable.Empty<FrameworkElement>(); } }

        public object FindName(string name)
        {
            for (var e = this; e != null; e = e.Parent)
            {
                object found;
                if (e.NameScope != null && e.NameScope.TryGetValue(name, out found))
                    return found;
            }
            return null;
        }

        /// <summary>
        /// This takes a CLR property name and returns nothing, unlike Silverlight's SetBinding,
        /// which takes a DependencyProperty and returns the binding expression.
        /// </summary>
        public void SetBinding(string property, Binding binding)
        {
            binding.Attach(this, property);
            Bindings.Add(binding);
            binding.Update();
        }

        internal void Adopt(FrameworkElement child)
        {
            if (child == null)
                return;
            child.Parent = this;
            child.OnDataContextChanged();
        }

        internal void OnDataContextChanged()
        {
            foreach (var b in Bindings)
                b.Update();
            foreach (var c in LogicalChildren.ToList())
                c.OnDataContextChanged();
        }

        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (var c in LogicalChildren.ToList())
                c.RaiseLoaded();
        }
    }

    /// <summary>
    /// The phone's screen: 480 x 800 in portrait, swapped in landscape.
    /// </summary>
    internal static class Screen
    {
        internal static bool Landscape;
        internal static double Width { get { return Landscape ? 800 : 480; } }
        internal static double Height { get { return Landscape ? 480 : 800; } }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; internal set; }
        public bool Handled { get; set; }
    }

    public class Settings { public bool EnableFrameRateCounter { get; set; } }
    public class SilverlightHost { public Settings Settings { get; } = new Settings(); }

    public class Application
    {
        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public SilverlightHost Host { get; } = new SilverlightHost();
        public List<object> ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Starts with the phone's theme resources: dark background, blue accent.
        /// </summary>
        public Application()
        {
            Current = this;
            Resources["PhoneBackgroundColor"] = Colors.Black;
            Resources["PhoneForegroundColor"] = Colors.White;
            Resources["PhoneAccentColor"] = Color.FromArgb(255, 0x1B, 0xA1, 0xE2);
        }

        internal bool RaiseUnhandled(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = ex };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>
        /// Reads the XAML embedded at "/Assembly;component/Path.xaml" into the component.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            path = path.Substring(path.IndexOf(";component/") + ";component/".Length);
            XamlLoader.Load(component, XamlLoader.Read(component.GetType().Assembly, path));
        }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, null, MessageBoxButton.OK); }

        /// <summary>
        /// This returns OK at once without showing or waiting, even for OKCancel, while the phone
        /// shows a modal dialog and returns the button the user pressed.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Phone.Record("message: " + (caption == null ? "" : caption + ": ") + messageBoxText);
            return MessageBoxResult.OK;
        }
    }

    public static class Clipboard
    {
        /// <summary>
        /// The text is only recorded and reaches no clipboard.
        /// </summary>
        public static void SetText(string text) { Phone.Record("clipboard: " + text); }
    }

    /// <summary>
    /// What the app asked of the phone, a line each, for the host to show.
    /// </summary>
    public static class Phone
    {
        private static readonly List<string> Log = new List<string>();

        public static void Record(string line) { lock (Log) Log.Add(line); }

        public static string[] Take()
        {
            lock (Log)
            {
                var lines = Log.ToArray();
                Log.Clear();
                return lines;
            }
        }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The one UI thread's queue, run by the host; a timer's tick is queued when it falls due.
    /// </summary>
    public class Dispatcher
    {
        private readonly Queue<Action> Work = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal Thread Thread = Thread.CurrentThread;

        public bool CheckAccess() { return Thread.CurrentThread == Thread; }

        /// <summary>
        /// This returns nothing, while Silverlight's BeginInvoke returns a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a) { lock (Work) Work.Enqueue(a); }

        /// <summary>
        /// Binds the queue to the calling thread, which the host then runs.
        /// </summary>
        internal void Attach() { Thread = Thread.CurrentThread; lock (Work) Work.Clear(); Timers.Clear(); }

        /// <summary>
        /// Runs what is queued now and the timers that are due (all started ones when forced).
        /// </summary>
        internal bool RunPending(bool forceTimers)
        {
            foreach (var t in Timers.ToList())
                if (forceTimers || t.Due <= DateTime.Now)
                    t.Fire();
            bool ran = false;
            while (true)
            {
                Action a;
                lock (Work)
                {
                    if (Work.Count == 0)
                        return ran;
                    a = Work.Dequeue();
                }
                ran = true;
                try { a(); }
                catch (Exception ex) { if (!Application.Current.RaiseUnhandled(ex)) throw; }
            }
        }
    }

    public class DispatcherTimer
    {
        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;
        internal DateTime Due;

        public void Start() { Due = DateTime.Now + Interval; if (!Deployment.Current.Dispatcher.Timers.Contains(this)) Deployment.Current.Dispatcher.Timers.Add(this); }
        public void Stop() { Deployment.Current.Dispatcher.Timers.Remove(this); }
        internal void Fire() { Due = DateTime.Now + Interval; Tick?.Invoke(this, EventArgs.Empty); }
    }
}

namespace System.Windows.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }

    /// <summary>
    /// {Binding Path, ElementName, Converter, ConverterParameter}: one way, from the data context
    /// or the named element to the target's property, kept up to date through PropertyChanged.
    /// </summary>
    public class Binding
    {
        public string Path { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }

        private FrameworkElement Target;
        private PropertyInfo Property;
        private readonly List<object> Watched = new List<object>();

        internal void Attach(FrameworkElement target, string property)
        {
            Target = target;
            Property = target.GetType().GetProperty(property);
        }

        internal void Update()
        {
            foreach (var w in Watched)
                if (w is DependencyObject)
                    ((DependencyObject)w).ValueChanged -= Source_PropertyChanged;
                else if (w is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)w).PropertyChanged -= Source_PropertyChanged;
            Watched.Clear();
            object value = ElementName != null ? Target.FindName(ElementName) : Property.Name == "DataContext" ? (Target.Parent == null ? null : Target.Parent.DataContext) : Target.DataContext;
            foreach (var part in (Path ?? "").Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                if (value == null)
                    break;
                if (value is DependencyObject)
                    ((DependencyObject)value).ValueChanged += Source_PropertyChanged;
                else if (value is INotifyPropertyChanged)
                    ((INotifyPropertyChanged)value).PropertyChanged += Source_PropertyChanged;
                else
                    Watched.Remove(value);
                Watched.Add(value);
                var p = value.GetType().GetProperty(part);
                value = p == null ? null : p.GetValue(value);
            }
            if (Converter != null)
                value = Converter.Convert(value, Property.PropertyType, ConverterParameter, Globalization.CultureInfo.CurrentCulture);
            Property.SetValue(Target, XamlLoader.Convert(value, Property.PropertyType));
        }

        /// <summary>
        /// Any change on a watched object rebuilds the whole binding, whatever property name it
        /// reports. A change raised on another thread is queued to the UI thread, where Silverlight
        /// on the phone throws an invalid cross-thread access error.
        /// </summary>
        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Deployment.Current.Dispatcher.CheckAccess())
                Update();
            else
                Deployment.Current.Dispatcher.BeginInvoke(Update);
        }
    }
}
