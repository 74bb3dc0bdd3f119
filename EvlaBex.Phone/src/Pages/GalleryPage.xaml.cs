/*
 * A full-screen photo viewer for the active gallery, built from three image slots (left, centre,
 * right) whose horizontal translations sit one page width apart. A horizontal drag moves all three
 * together, and on release an animation either slides one width to the neighbouring photo or snaps
 * back. After that, the image sources shift one slot and the layout is reset. Pinch and double tap
 * scale and pan only the centre slot, and the volatile flag blocks every gesture while an
 * animation runs. The app bar save item downloads the photo in the centre slot.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using EvlaBex.Base;
using EvlaBex.Phone.Controls;

namespace EvlaBex.Phone.Pages
{
    public partial class GalleryPage : BasePage
    {
        /// <summary>
        /// Raised by a drag release and by each animation, and cleared only when the storyboard
        /// completes, so gestures during a slide are ignored.
        /// </summary>
        volatile bool _CanNotManipulate;
        List<string> _Images;
        int _Index;
        double _ImageScale = 1.0;
        Point _ImageTranslation = new Point(0, 0);
        TimeSpan TransitionDuration = TimeSpan.FromMilliseconds(225);
        /// <summary>
        /// Resting X of the left and right slots, set to minus and plus the page width by
        /// InitializeDimensions and restored by ResetTranslations.
        /// </summary>
        double LEFT_START;
        double RIGHT_START;

        bool _IsZooming;
        Point _FingerOne;
        Point _FingerTwo;
        double _PreviousScale;

        public GalleryPage ()
        {
            InitializeComponent();

            // Registers this page's SaveImage as the handler the shared save menu item calls.
            AppBarHelper.SaveImageAction = SaveImage;

            ApplicationBar.Opacity = 0.5;

            var gallery = App.MainVM.ActiveGallery;
            // With no active gallery, _Images stays null, and MoveNext and SaveImage check for
            // that.
            if (gallery != null)
                SetImages(gallery.Photos.Select(p => p.Full));
        }

        protected override void OnBackKeyPress (CancelEventArgs e)
        {
            base.OnBackKeyPress(e);

            // While zoomed, back restores the normal view instead of leaving the page.
            if (_IsZooming)
            {
                ResetZoom();
                e.Cancel = true;
            }
        }

        void This_DoubleTab (object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            if (_IsZooming)
            {
                ResetZoom();
                return;
            }

            _IsZooming = true;

            // The tapped point is negated and used as the translation at scale 2, then clamped; a
            // tap at (100, 200) on a 480 by 800 image gives (-100, -200), inside the range -480 to
            // 0 and -800 to 0.
            var p = e.GetPosition(center);
            p.X = -p.X;
            p.Y = -p.Y;

            UpdatePicture(2, p);
        }

        void This_DragCompleted (object sender, DragCompletedGestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            if (_IsZooming)
                return;

            _CanNotManipulate = true;

            // A drag must pass 17.6 percent of the page width to change photo; at 480 wide that is
            // 84.48, so a 100 pixel drag to the right goes to the previous photo.
            var threshold = ActualWidth * 0.176;
            var distance = Math.Abs(centerTransform.TranslateX);

            if (distance > threshold)
            {
                if (centerTransform.TranslateX > 0)
                    MovePrevious();
                else
                    MoveNext();
            }
            else
                AnimateHome();
        }

        void This_DragDelta (object sender, DragDeltaGestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            if (this._IsZooming)
            {
                // While zoomed, a drag pans the centre image by the finger movement times the
                // scale, damped by 0.76, and UpdatePicture clamps the result.
                var x = centerTransform.TranslateX + (e.HorizontalChange * _ImageScale) * 0.76;
                var y = centerTransform.TranslateY + (e.VerticalChange * _ImageScale) * 0.76;
                var p = new Point(x, y);
                UpdatePicture(_ImageScale, p);
            }
            else
            {
                if (e.Direction == System.Windows.Controls.Orientation.Horizontal)
                {
                    // All three slots move by the same amount, so the neighbouring photos slide in
                    // at the edges.
                    leftTransform.TranslateX += e.HorizontalChange;
                    centerTransform.TranslateX += e.HorizontalChange;
                    rightTransform.TranslateX += e.HorizontalChange;
                }
            }
        }

        void This_Loaded (object sender, RoutedEventArgs e)
        {
            // Runs at load and again on rotation, because the slot offsets and widths depend on
            // the current page width.
            InitializeDimensions();
        }

        void This_OrientationChanged (object sender, OrientationChangedEventArgs e)
        {
            InitializeDimensions();
        }

        void This_PinchStarted (object sender, PinchStartedGestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            _FingerOne = e.GetPosition(center, 0);
            _FingerTwo = e.GetPosition(center, 1);
            // The distance ratio is measured from the pinch start, so the previous ratio restarts
            // at 1 here.
            _PreviousScale = 1;
            _IsZooming = true;
        }

        void This_PinchDelta (object sender, PinchGestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            // Turns the cumulative ratio into the step since the last event; ratios of 1.2 and
            // then 1.5 give a step of 1.25.
            var delta = e.DistanceRatio / _PreviousScale;

            // A step above 4 is dropped without updating the stored fingers or ratio.
            if (delta > 4)
                return;

            var fingerOne = e.GetPosition(center, 0);
            var fingerTwo = e.GetPosition(center, 1);

            var p = GetTranslationOffset(fingerOne, fingerTwo, _FingerOne, _FingerTwo, _ImageTranslation, delta);

            _FingerOne = fingerOne;
            _FingerTwo = fingerTwo;
            _PreviousScale = e.DistanceRatio;

            var scale = _ImageScale * delta;

            // Above scale 1, the image is panned by the pinch offset; at 1 or below, it is
            // centred, as in UpdatePicture.
            var x = _ImageScale > 1 ? _ImageTranslation.X + p.X : (center.ActualWidth - (center.ActualWidth * scale)) / 2;
            var y = _ImageScale > 1 ? _ImageTranslation.Y + p.Y : (center.ActualHeight - (center.ActualHeight * scale)) / 2;

            UpdatePicture(scale, new Point(x, y));
        }

        void This_PinchCompleted (object sender, PinchGestureEventArgs e)
        {
            if (_CanNotManipulate)
                return;

            // A pinch that ends zoomed in keeps zoom mode, and one that ends at scale 1 or less
            // resets fully.
            if (centerTransform.ScaleX > 1)
                _IsZooming = true;
            else
                ResetZoom();
        }

        /// <summary>
        /// Slides the three transforms to the given X values at once and runs the callback when the
        /// slide ends; gestures stay blocked until then.
        /// </summary>
        void Animate (CompositeTransform left, double leftX, CompositeTransform center, double centerX, CompositeTransform right, double rightX, Action storyboardCompleted)
        {
            _CanNotManipulate = true;

            var sb = new Storyboard();

            CreateAnimation(sb, left, leftX);
            CreateAnimation(sb, center, centerX);
            CreateAnimation(sb, right, rightX);

            sb.Completed += (s, e) =>
            {
                // Stopped, so the held values give way to the ones the callback sets.
                sb.Stop();
                storyboardCompleted();
                _CanNotManipulate = false;
            };

            sb.Begin();
        }

        void AnimateHome ()
        {
            // Returns the slots to their resting offsets, used when a drag was too short or there
            // is no photo in that direction.
            Animate(leftTransform, LEFT_START, centerTransform, 0, rightTransform, RIGHT_START, () =>
            {
                ResetTranslations();
            });
        }

        /// <summary>
        /// Limits a translation to between minus the scaled overhang and 0; at width 480 and scale
        /// 2, the range is -480 to 0.
        /// </summary>
        double Coerce (double value, double actual, double scale)
        {
            var min = -(actual * scale - actual);
            var max = 0;

            if (value > max)
                return max;

            if (value < min)
                return min;

            return value;
        }

        double CoerceVertical (double y, double scale)
        {
            return Coerce(y, center.ActualHeight, scale);
        }

        double CoerceHorizontal (double x, double scale)
        {
            return Coerce(x, center.ActualWidth, scale);
        }

        double CoerceScale (double scale)
        {
            // Scale is limited to the range 0.25 to 4.
            if (scale > 4)
                return 4;

            if (scale < 0.25)
                return 0.25;

            return scale;
        }

        void Clear ()
        {
            left.Source = right.Source = center.Source = null;
        }

        void CreateAnimation (Storyboard sb, DependencyObject obj, double x)
        {
            var dax = new DoubleAnimation();

            // Only To is set, so each animation starts from the transform's current TranslateX,
            // including any drag offset.
            dax.To = x;
            dax.Duration = TransitionDuration;
            sb.Children.Add(dax);

            Storyboard.SetTarget(dax, obj);
            Storyboard.SetTargetProperty(dax, new PropertyPath(CompositeTransform.TranslateXProperty));
        }

        Point GetTranslationOffset (Point currentFingerOne, Point currentFingerTwo, Point oldFingerOne, Point oldFingerTwo, Point currentPosition, double scale)
        {
            // Each finger is moved by its distance from the current position multiplied by the
            // step; the midpoint of the moved fingers minus that position is the offset returned.
            var newFingerOne = new Point((currentFingerOne.X + ((currentPosition.X - oldFingerOne.X) * scale)), (currentFingerOne.Y + ((currentPosition.Y - oldFingerOne.Y) * scale)));
            var newFingerTwo = new Point((currentFingerTwo.X + ((currentPosition.X - oldFingerTwo.X) * scale)), (currentFingerTwo.Y + ((currentPosition.Y - oldFingerTwo.Y) * scale)));
            var newPinchMidPoint = new Point((newFingerOne.X + newFingerTwo.X) / 2.0, (newFingerOne.Y + newFingerTwo.Y) / 2.0);
            return new Point(newPinchMidPoint.X - currentPosition.X, newPinchMidPoint.Y - currentPosition.Y);
        }

        void InitializeDimensions ()
        {
            centerTransform.TranslateX = 0;
            leftTransform.TranslateX = LEFT_START = -ActualWidth;
            rightTransform.TranslateX = RIGHT_START = ActualWidth;
            left.Width = center.Width = right.Width = ActualWidth;
        }

        void MoveNext ()
        {
            // At the last photo, or with no list at all, a forward swipe snaps back.
            if (_Images == null || _Index >= _Images.Count - 1)
            {
                AnimateHome();
                return;
            }

            // Everything slides one width left, which brings the right slot to the centre.
            Animate(leftTransform, ActualWidth * -2, centerTransform, ActualWidth * -1, rightTransform, 0, () =>
            {
                _Index++;

                // Sources shift one slot left after the slide, so the centre keeps showing the
                // same photo once InitializeDimensions puts the slots back at their resting
                // offsets.
                left.Source = center.Source;
                center.Source = right.Source;

                var next = _Index + 1;

                // The right slot is loaded with the photo after the new index, or emptied at the
                // end of the list.
                if (next < _Images.Count)
                    right.Source = new BitmapImage(new Uri(_Images[next]));
                else
                    right.Source = null;

                InitializeDimensions();
            });
        }

        void MovePrevious ()
        {
            if (_Index == 0)
            {
                AnimateHome();
                return;
            }

            // Everything slides one width right, which brings the left slot to the centre.
            Animate(leftTransform, 0, centerTransform, ActualWidth, rightTransform, ActualWidth * 2, () =>
            {
                _Index--;

                right.Source = center.Source;
                center.Source = left.Source;

                var prev = _Index - 1;

                // The left slot gets the photo before the new index, or is emptied when the first
                // photo is now centred.
                if (prev > -1)
                    left.Source = new BitmapImage(new Uri(_Images[prev]));
                else
                    left.Source = null;

                InitializeDimensions();
            });
        }

        void ResetTranslations ()
        {
            centerTransform.TranslateX = 0;
            leftTransform.TranslateX = LEFT_START;
            rightTransform.TranslateX = RIGHT_START;
        }

        void ResetZoom ()
        {
            // Only the centre transform is reset; the side slots are never scaled.
            _ImageScale = 1;
            centerTransform.ScaleX = centerTransform.ScaleY = 1;
            centerTransform.TranslateX = centerTransform.TranslateY = 0;
            _ImageTranslation = new Point(0, 0);

            _IsZooming = false;
        }

        void SetImages (IEnumerable<string> images)
        {
            // The sequence is copied into a list, so indexing by _Index works.
            _Images = new List<string>();
            foreach (string image in images)
            {
                _Images.Add(image);
            }

            // All slots are cleared first so no photo from an earlier list stays visible.
            center.Source = left.Source = right.Source = null;

            InitializeDimensions();

            if (_Images.Count > 0)
                center.Source = new BitmapImage(new Uri(_Images[0]));

            if (_Images.Count > 1)
                right.Source = new BitmapImage(new Uri(_Images[1]));
        }

        void UpdatePicture (double scaleFactor, Point p)
        {
            // The clamped scale goes to both axes and into _ImageScale, which the later steps and
            // the pinch handlers read.
            centerTransform.ScaleX = centerTransform.ScaleY = _ImageScale = CoerceScale(scaleFactor);

            if (_ImageScale > 1)
            {
                centerTransform.TranslateX = _ImageTranslation.X = CoerceHorizontal(p.X, _ImageScale);
                centerTransform.TranslateY = _ImageTranslation.Y = CoerceVertical(p.Y, _ImageScale);
            }
            else
            {
                // At scale 1 or below, the image is centred; at width 480 and scale 0.5, the X
                // offset is (480 - 240) / 2 = 120.
                centerTransform.TranslateX = _ImageTranslation.X = (center.ActualWidth - (center.ActualWidth * _ImageScale)) / 2;
                centerTransform.TranslateY = _ImageTranslation.Y = (center.ActualHeight - (center.ActualHeight * _ImageScale)) / 2;
            }
        }

        protected override IEnumerable<IApplicationBarMenuItem> MenuItems
        {
            get
            {
                yield return AppBarHelper.SaveImageItem;
            }
        }

        void SaveImage ()
        {
            // Downloads the original image address of the picture currently in the centre slot.
            // With no gallery open, or one with no photos, there is nothing to save.
            if (_Images == null || _Images.Count == 0)
                return;
            // The photo at _Index is the one in the centre slot.
            var path = _Images[_Index];
            var webClient = new WebClient();

            webClient.OpenReadCompleted += (s, e) =>
                {
                    if (e.Error == null)
                    {
                        var mediaLibrary = new MediaLibrary();
                        using (var stream = e.Result)
                            mediaLibrary.SavePicture("EvlaBex_Image_" + DateTime.Now, stream);

                        MessageBox.Show("Image was saved to your photo hub (Saved Pictures).", "Save Success", MessageBoxButton.OK);
                    }
                    else
                    {
                        MessageBox.Show("There was a problem saving the image.");
                    }
                };

            webClient.OpenReadAsync(new Uri(path, UriKind.Absolute));
        }

        protected override bool IsMini
        {
            get { return true; }
        }

        protected override IEnumerable<IApplicationBarIconButton> Buttons
        {
            // The page has no icon buttons, only the save menu item.
            get { yield break; }
        }
    }
}
