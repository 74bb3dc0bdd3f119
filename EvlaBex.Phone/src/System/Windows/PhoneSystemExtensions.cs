/*
 * Null-tolerant FrameworkElement helpers for checking and setting visibility. They are declared in
 * the System.Windows namespace, so they are in scope wherever that namespace is imported.
 */
using EvlaBex.Base.Platform;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    public static class PhoneSystemExtensions
    {
        public static bool IsVisible(this FrameworkElement fe)
        {
            // A null element counts as not visible, so IsNotVisible returns true for null.
            if (fe == null)
                return false;
            return fe.Visibility == Visibility.Visible;
        }

        public static bool IsNotVisible(this FrameworkElement fe)
        {
            return !fe.IsVisible();
        }

        public static void Hide(this FrameworkElement fe)
        {
            // Collapsed removes the element from layout, not just from view.
            if (fe != null)
                fe.Visibility = Visibility.Collapsed;
        }

        public static void Show(this FrameworkElement fe)
        {
            if (fe != null)
                fe.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shows the element at once, fully opaque.
        /// </summary>
        public static void ShowQuick(this FrameworkElement fe)
        {
            if (fe != null)
            {
                // Opacity is reset as well, because an element can be Visible yet fully
                // transparent, and Show leaves opacity unchanged.
                fe.Opacity = 1;
                fe.Visibility = Visibility.Visible;
            }
        }

    }
}
