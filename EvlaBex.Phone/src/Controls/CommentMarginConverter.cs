/*
 * Maps a comment's nesting depth to a Margin whose left indent grows ten units per level.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvlaBex.Phone.Controls {
    public class CommentMarginConverter : IValueConverter {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
            try {
                // Depth 3 with parameter "4" gives Thickness(30,4,1,4); depth 0 or less keeps a
                // left margin of 1. A non-int value falls to the catch and returns Thickness(1).
                int depth = (int)value;
                double p = GetParam(parameter);
                if (depth < 1) {
                    return new Thickness(1, p, 1, p);
                }
                return new Thickness(depth*10, p, 1, p);
            } catch {
                return new Thickness(1);
            }
        }

        /// <summary>
        /// The parameter sets the top and bottom margin; a null or unparsable parameter gives 1.
        /// </summary>
        private static double GetParam (object param) {
            try {
                return double.Parse(param.ToString());
            } catch { }
            return 1;
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }
    }
}
