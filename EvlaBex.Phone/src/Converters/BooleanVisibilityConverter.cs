/*
 * Converts a bound value to Visibility in one direction only: just a boxed true shows the element,
 * and false, null or any non-bool collapses it; ConvertBack throws, so bindings must stay one-way.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvlaBex.Phone.Converters
{
    /// <summary>
    /// Shows an element for true and collapses it for false.
    /// </summary>
    public class BooleanVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
