/*
 * Fades deeper comments by one tenth per level, from full opacity at depth 0 down to a floor of
 * 0.3.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvlaBex.Phone.Controls {
	public class CommentOpacityConverter : IValueConverter {
		public object Convert (object value, Type targetType, object parameter, CultureInfo culture) {
			try {
				double depth = (int)value;
				// Depth 5 gives 0.5; depth 8 gives 0.2, raised to 0.3. A non-int value returns 1.
				depth = (10 - depth) / 10;
				if (depth < 0.3) {
					return 0.3;
				}
				return depth;
			} catch {
				return 1;
			}
		}

		public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture) {
			throw new NotImplementedException();
		}
	}
}
