// Stand-in for the Windows Phone 8 SDK's System.Windows.Media (colours, brushes, images,
// transforms) and its storyboards, which set their animations' To values at once.
using System.Collections.Generic;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public static bool operator ==(Color x, Color y) { return x.Equals(y); }
        public static bool operator !=(Color x, Color y) { return !x.Equals(y); }
        public override bool Equals(object obj) { return obj is Color && ((Color)obj).A == A && ((Color)obj).R == R && ((Color)obj).G == G && ((Color)obj).B == B; }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public class Brush : DependencyObject { }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
        public SolidColorBrush() { }
        public SolidColorBrush(Color color) { Color = color; }
    }

    public class ImageSource : DependencyObject { }

    public class Transform : DependencyObject { }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));

        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public Uri UriSource { get; set; }
        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }
        public override string ToString() { return UriSource == null ? "" : UriSource.ToString(); }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        /// <summary>
        /// Begin never reads Duration, whereas the phone runs each animation over its Duration.
        /// </summary>
        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        private static readonly Dictionary<Timeline, DependencyObject> Targets = new Dictionary<Timeline, DependencyObject>();
        private static readonly Dictionary<Timeline, PropertyPath> Paths = new Dictionary<Timeline, PropertyPath>();

        public List<Timeline> Children { get; } = new List<Timeline>();
        public event EventHandler Completed;

        public static void SetTarget(Timeline timeline, DependencyObject target) { Targets[timeline] = target; }
        public static void SetTargetProperty(Timeline timeline, PropertyPath path) { Paths[timeline] = path; }

        /// <summary>
        /// Runs to the end at once: each animation's target takes its To value and holds it until
        /// Stop, then Completed is raised on the UI thread.
        /// </summary>
        public void Begin()
        {
            foreach (var child in Children)
            {
                var animation = child as DoubleAnimation;
                // Children that are not DoubleAnimations, and DoubleAnimations with no To, change
                // nothing here, whereas on the phone they animate: a DoubleAnimation without To
                // runs toward the property's base value.
                if (animation != null && animation.To.HasValue)
                    Targets[child].SetAnimatedValue(Paths[child].Property, animation.To.Value);
            }
            Dispatcher.BeginInvoke(() => Completed?.Invoke(this, EventArgs.Empty));
        }

        public void Stop()
        {
            foreach (var child in Children)
                Targets[child].SetAnimatedValue(Paths[child].Property, null);
        }
    }
}
