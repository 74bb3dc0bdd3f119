// Stand-in for the Windows Phone 8 SDK's System.Windows.Controls: the controls EvlaBex's XAML and
// code use. A list draws a screenful of items at a time and more as it is scrolled.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
    }

    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public bool IsEnabled { get; set; } = true;

        protected DependencyObject GetTemplateChild(string childName) { return TemplateChild(childName); }
        /// <summary>
        /// Gives null for every name here, except the ScrollViewer that ListBox overrides it to
        /// return, whereas Silverlight returns the named element of the control's applied template.
        /// </summary>
        internal virtual DependencyObject TemplateChild(string childName) { return null; }
    }

    public class ContentControl : Control
    {
        private object _content;
        private DataTemplate _contentTemplate;
        internal FrameworkElement Shown;

        public object Content { get { return _content; } set { _content = value; Show(); } }
        public DataTemplate ContentTemplate { get { return _contentTemplate; } set { _contentTemplate = value; Show(); } }

        internal override IEnumerable<FrameworkElement> LogicalChildren { get { return Shown == null ? base.LogicalChildren : new[] { Shown }; } }

        private void Show()
        {
            // Content that is not a FrameworkElement and has no ContentTemplate draws nothing in
            // this stub, whereas on the phone a string or other object is shown as its text.
            Shown = ContentTemplate != null ? ContentTemplate.LoadContent() : Content as FrameworkElement;
            if (Shown != null && ContentTemplate != null && !(Content is FrameworkElement))
                Shown.DataContext = Content;
            Adopt(Shown);
        }
    }

    public class UserControl : Control
    {
        private UIElement _content;
        public UIElement Content { get { return _content; } set { _content = value; Adopt(value as FrameworkElement); } }
        internal override IEnumerable<FrameworkElement> LogicalChildren { get { return _content is FrameworkElement ? new[] { (FrameworkElement)_content } : base.LogicalChildren; } }
    }

    public class ElementCollection : Collection<UIElement>
    {
        private readonly FrameworkElement Owner;
        internal ElementCollection(FrameworkElement owner) { Owner = owner; }
        protected override void InsertItem(int index, UIElement item) { base.InsertItem(index, item); Owner.Adopt(item as FrameworkElement); }
    }

    public class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public ElementCollection Children { get; private set; }
        public Panel() { Children = new ElementCollection(this); }
        IEnumerable<FrameworkElement> Elements { get { return Children.OfType<FrameworkElement>(); } }
        internal override IEnumerable<FrameworkElement> LogicalChildren { get { return Elements; } }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { public Orientation Orientation { get; set; } }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public Brush Foreground { get; set; }
    }

    public class TextBox : Control { public string Text { get; set; } = ""; }
    public class PasswordBox : Control { public string Password { get; set; } = ""; }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;
        /// <summary>
        /// Click is raised even when IsEnabled is false, whereas on the phone a disabled button
        /// takes no taps.
        /// </summary>
        internal virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class ToggleButton : Button
    {
        private bool? _isChecked = false;
        public bool? IsChecked { get { return _isChecked; } set { _isChecked = value; OnIsChecked(); } }
        internal virtual void OnIsChecked() { }
        internal override void OnClick() { IsChecked = IsChecked != true; base.OnClick(); }
    }

    public class CheckBox : ToggleButton { }

    /// <summary>
    /// Checking one radio button unchecks the others of its group on the page.
    /// </summary>
    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        internal override void OnIsChecked()
        {
            if (IsChecked != true)
                return;
            var root = (FrameworkElement)this;
            while (root.Parent != null)
                root = root.Parent;
            // A RadioButton with no GroupName is grouped here with every other RadioButton on the
            // page that has none, whereas Silverlight groups such buttons by their shared parent
            // panel.
            foreach (var other in XamlLoader.Descendants(root).OfType<RadioButton>())
                if (other != this && other.GroupName == GroupName)
                    other.IsChecked = false;
        }

        internal override void OnClick() { IsChecked = false; base.OnClick(); }
    }

    public class Image : FrameworkElement
    {
        private ImageSource _source;
        public event EventHandler<RoutedEventArgs> ImageOpened;

        public ImageSource Source
        {
            get { return _source; }
            // ImageOpened follows any non-null source on the dispatcher without anything being
            // loaded, whereas the phone raises it only once the image has been downloaded and
            // decoded.
            set { _source = value; if (value != null) Dispatcher.BeginInvoke(() => ImageOpened?.Invoke(this, new RoutedEventArgs())); }
        }
    }

    public class Slider : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Slider), null);
        /// <summary>
        /// Value is stored as set and not kept between Minimum and Maximum, whereas the phone's
        /// Slider coerces it into that range.
        /// </summary>
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 10;
    }

    public class ScrollViewer : FrameworkElement
    {
        public double VerticalOffset { get; internal set; }
    }

    /// <summary>
    /// Items, or an ItemsSource it follows; each item drawn as its ItemTemplate with the item as
    /// DataContext, or as its text.
    /// </summary>
    public class ItemsControl : Control
    {
        private IEnumerable _itemsSource;
        private readonly Dictionary<object, FrameworkElement> Containers = new Dictionary<object, FrameworkElement>();
        private readonly List<FrameworkElement> Drawn = new List<FrameworkElement>();

        public ObservableCollection<object> Items { get; private set; }
        public DataTemplate ItemTemplate { get; set; }

        public ItemsControl()
        {
            Items = new ObservableCollection<object>();
            // Items can still be changed while ItemsSource is set, and those changes are not
            // drawn, whereas Silverlight throws when Items is changed while ItemsSource is in use.
            Items.CollectionChanged += (s, e) => { if (_itemsSource == null) Redraw(); };
        }

        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                if (_itemsSource is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)_itemsSource).CollectionChanged -= Source_CollectionChanged;
                var following = _itemsSource != null;
                _itemsSource = value;
                if (value is INotifyCollectionChanged)
                    ((INotifyCollectionChanged)value).CollectionChanged += Source_CollectionChanged;
                if (following || value != null)
                    FollowSource();
                Redraw();
            }
        }

        /// <summary>
        /// Items holds what the ItemsSource holds, as on the phone.
        /// </summary>
        private void FollowSource()
        {
            Items.Clear();
            foreach (var item in _itemsSource ?? new object[0])
                Items.Add(item);
        }

        internal List<object> View { get { return Items.ToList(); } }

        /// <summary>
        /// How many items are drawn from the start of the list; all of them but in a list box.
        /// </summary>
        internal virtual int DrawnCount { get { return int.MaxValue; } }

        internal override IEnumerable<FrameworkElement> LogicalChildren { get { return Drawn; } }

        /// <summary>
        /// The list is drawn again in the next layout pass, once for all the changes before it.
        /// </summary>
        private void Source_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FollowSource();
            if (RedrawQueued)
                return;
            RedrawQueued = true;
            Dispatcher.BeginInvoke(() => { RedrawQueued = false; Redraw(); });
        }

        private bool RedrawQueued;

        internal void Redraw()
        {
            var view = View;
            Drawn.Clear();
            foreach (var item in view.Take(DrawnCount))
            {
                FrameworkElement container;
                if (item == null || !Containers.TryGetValue(item, out container))
                {
                    container = MakeContainer(item);
                    if (!(item is FrameworkElement))
                        container.DataContext = item;
                    if (item != null)
                        Containers[item] = container;
                    Adopt(container);
                    PrepareContainerForItemOverride(container, item);
                }
                Drawn.Add(container);
            }
        }

        internal virtual FrameworkElement MakeContainer(object item)
        {
            return item as FrameworkElement ?? (ItemTemplate != null ? ItemTemplate.LoadContent() : new TextBlock { Text = item == null ? "" : item.ToString() });
        }

        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item) { }
    }

    public class Selector : ItemsControl
    {
        private object _selectedItem;
        public event SelectionChangedEventHandler SelectionChanged;

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(_selectedItem, value))
                    return;
                var old = _selectedItem;
                _selectedItem = value;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, value == null ? new object[0] : new[] { value }));
            }
        }

        public int SelectedIndex
        {
            get { return View.IndexOf(_selectedItem); }
            set { var view = View; SelectedItem = value >= 0 && value < view.Count ? view[value] : null; }
        }
    }

    public class ListBox : Selector
    {
        internal const int Screenful = 6;
        private readonly ScrollViewer Scroller = new ScrollViewer();

        internal int FirstVisible { get { return (int)Scroller.VerticalOffset; } }
        internal override int DrawnCount { get { return FirstVisible + Screenful; } }

        public void ScrollIntoView(object item)
        {
            int index = View.IndexOf(item);
            if (index >= 0)
                ScrollTo(index);
        }

        /// <summary>
        /// Shows the screenful from the index, drawing the items that come into view.
        /// </summary>
        internal void ScrollTo(int index)
        {
            Scroller.VerticalOffset = Math.Max(0, Math.Min(index, View.Count - 1));
            Redraw();
        }

        internal override DependencyObject TemplateChild(string childName) { return childName == "ScrollViewer" ? Scroller : null; }
    }
}
