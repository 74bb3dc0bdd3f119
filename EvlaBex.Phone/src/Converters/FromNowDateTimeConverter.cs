/*
 * Turns a DateTime binding value into a short English phrase for how long ago it was. It checks
 * the elapsed time against rising thresholds, and the first threshold the gap falls under picks
 * the wording. Values that are not DateTime pass through unchanged, and converting back is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Globalization;
namespace EvlaBex.Phone.Converters
{
    public class FromNowDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return value;

            DateTime val = (DateTime)value;
            // Measured against local now, so the bound value is expected in local time.
            TimeSpan diff = DateTime.Now.Subtract(val);

            if (diff.TotalMinutes < 45)
                return string.Format("{0} mins ago", diff.Minutes);

            if (diff.TotalHours < 1.5)
                return "an hr ago";

            if (diff.TotalHours < 24)
                return string.Format("{0} hrs ago", diff.Hours);

            if (diff.TotalDays < 2)
                return "1 day ago";

            if (diff.TotalDays < 7)
                return string.Format("{0} days ago", diff.Days);

            if (diff.TotalDays < 10.5)
                return "a week ago";

            if (diff.TotalDays < 17.5)
                return "two weeks ago";

            if (diff.TotalDays < 24.5)
                return "three weeks ago";

            if (diff.TotalDays < 45)
                return "a month ago";

            // Counts whole months as 30-day blocks, rounded: 100 days gives 100/30 = 3.33, shown
            // as "3 months ago", and 60 days gives "2 months ago".
            if (diff.TotalDays < 365)
                return string.Format("{0} months ago", (int)System.Math.Round(diff.TotalDays / 30));

            return "more than a year ago";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
