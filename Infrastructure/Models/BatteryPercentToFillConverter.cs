/*
 * One-way WPF converter that turns a battery percentage into the brush for one part of a battery
 * icon: transparent for -1, otherwise the normal or warning brush from resources.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Infrastructure.Models
{
    public class BatteryPercentToFillConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an int becomes null, and every comparison below is then false,
            // so it falls through to a branch that is not transparent.
            var percentage = value as int?; 
            var convertParam = parameter as int?;

            if (percentage == -1)
                return new SolidColorBrush(Colors.Transparent);

            // A non-zero parameter treats the element as one fill segment, shown only while the
            // level is above that threshold. No integer parameter counts as zero.
            if ((convertParam ?? 0) != 0)
            {
                // For example, level 50 with parameter 25 shows the segment, while level 20 hides
                // it.
                if (percentage <= convertParam)
                    return new SolidColorBrush(Colors.Transparent);
                else
                    return ResourceDictionaryConverter.GetSolidColorBrush("BatteryIconBrush");
            }

            // Without a parameter, 10 and above use the normal brush and 9 or below the warning
            // brush.
            if (percentage >= 10) return ResourceDictionaryConverter.GetSolidColorBrush("BatteryIconBrush");
            else return ResourceDictionaryConverter.GetSolidColorBrush("BatteryWarningIconBrush");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No conversion back is done, so a binding never writes a value into the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
