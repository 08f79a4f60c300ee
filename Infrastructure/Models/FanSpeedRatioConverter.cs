/*
 * One-way WPF binding converter that reduces an int to its remainder modulo 100; non-int input
 * gives 0, and ConvertBack yields no value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Infrastructure.Models {

	public class FanSpeedRatioConverter : IValueConverter {

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			if (value is int intVal) {
				var remainder = intVal % 100;
				// The remainder keeps the input's sign, so 200 gives 0 and -5 gives -5, and both
				// are replaced by 0.1.
				if (remainder <= 0) {
					return 0.1;
				}
				return remainder;
			}
			return 0;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
			return DependencyProperty.UnsetValue;
		}
	}
}
