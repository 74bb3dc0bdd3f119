/*
 * Maps a binding value to one of two configurable Visibility values, depending only on whether the
 * value is null, so an element can be shown or hidden by the presence of data.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Globalization;
namespace EvlaBex.Phone.Converters
{
    public class NullVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Both properties default to Visibility.Visible, so unless one is set, usually in XAML,
        /// every value converts to Visible.
        /// </summary>
        public Visibility NullVisibility { get; set; }

        public Visibility NotNullVisibility { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return this.NullVisibility;
            return this.NotNullVisibility;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
