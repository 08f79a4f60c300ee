/*
 * WPF value converter that turns a boolean into the localized on or off label, looked up by
 * resource key. Any other value, including null, becomes an empty string, so the bound text shows
 * nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PeripheralSettingsMgr.Models
{
    internal class BoolToOnOffStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                if ((bool)value == true)
                    return Infrastructure.Models.ResourceDictionaryConverter.GetString("ToggleOnString");
                else
                    return Infrastructure.Models.ResourceDictionaryConverter.GetString("ToggleOffString");
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
