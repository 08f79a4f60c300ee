/*
 * WPF value converter that shows "Auto" only for a boolean false, and "0" for true, null or any
 * non-boolean value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeripheralSettingsMgr.Models
{
    public class AutoIfFalseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value.GetType() != typeof(System.Boolean))
                return "0";
            if (!((bool)value))
                return "Auto";
            return "0";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
