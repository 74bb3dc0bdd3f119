/*
 * Shows an image that can be pinch-zoomed and dragged while IsTransformable is true. Changing
 * Source resets the zoom and pan and turns IsTransformable off. It also puts the previous image on
 * an overlay, which stays until the new image raises ImageOpened and the overlay hides. Pinch
 * scaling is kept between 0.25 and 3, while dragging is not limited.
 */
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace EvlaBex.Phone.Controls
{
    public partial class SuperImageControl : UserControl
    {
        /// <summary>
        /// DistanceRatio is measured from the start of the pinch, so the scale at that moment is
        /// kept and multiplied on every delta.
        /// </summary>
        private double initialScale;

        public static readonly DependencyProperty IsTransformableProperty =
            DependencyProperty.Register("IsTransformable",
                                        typeof(bool),
                                        typeof(SuperImageControl),
                                        new PropertyMetadata(false));

        public bool IsTransformable
        {
            get { return (bool)GetValue(IsTransformableProperty); }
            set { SetValue(IsTransformableProperty, value); }
        }

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                                        typeof(ImageSource),
                                        typeof(SuperImageControl),
                                        new PropertyMetadata(null, SourceChanged));
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private static void SourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as SuperImageControl;
            // Every source change also turns IsTransformable off, so zooming stays disabled until
            // it is set again.
            control.ResetControl();
            // Shows the previous image while the new one loads; Image_ImageOpened hides this
            // overlay.
            control.overlayImage.Source = e.OldValue as ImageSource;
            control.overlay.ShowQuick();
        }

        public SuperImageControl()
        {
            InitializeComponent();
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            if (IsTransformable)
            {
                initialScale = transform.ScaleX;
            }
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            if (IsTransformable)
            {
                // For example, a start scale of 1.5 with ratio 1.5 gives 2.25, which is applied.
                // Ratio 2 gives 3.0, which is rejected and leaves the current scale as it is
                // rather than clamping.
                var newScale = initialScale * e.DistanceRatio;
                if (CanScale(newScale))
                {
                    transform.ScaleX = newScale;
                    transform.ScaleY = newScale;
                }
            }
        }

        private void GestureListener_DragDelta(object sender, Microsoft.Phone.Controls.DragDeltaGestureEventArgs e)
        {
            if (IsTransformable)
            {
                // Each drag delta is added to the current offset, so movement accumulates across
                // events.
                var newPositionX = transform.TranslateX + e.HorizontalChange;
                var newPositionY = transform.TranslateY + e.VerticalChange;
                if (CanTransform(newPositionX, newPositionY))
                {
                    transform.TranslateX = newPositionX;
                    transform.TranslateY = newPositionY;
                }
            }
        }

        private bool CanScale(double ratio)
        {
            // Both bounds are exclusive, so exactly 0.25 and exactly 3 are refused.
            return ratio < 3 && ratio > 0.25;
        }

        private bool CanTransform(double newX, double newY)
        {
            // Every position is accepted, so dragging can move the image any distance.
            return true;
        }

        private void Image_DoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
        }

        private void ResetControl()
        {
            transform.ScaleX = transform.ScaleY = 1;
            transform.TranslateX = transform.TranslateY = 0;
            IsTransformable = false;
        }

        private void Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            overlay.Hide();
        }
    }
}
