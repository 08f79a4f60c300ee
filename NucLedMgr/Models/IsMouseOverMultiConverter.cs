/*
 * Multi-binding converter that yields true when the last bound value is a LedType equal to the
 * converter parameter, or when any bound value is boolean true.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace NucLedMgr.Models
{
    public class IsMouseOverMultiConverter : IMultiValueConverter
    {
        #region Methods
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null ||
                parameter == null)
            {
                throw new InvalidOperationException("Null value");
            }
            // The parameter is unboxed as LedType, so a parameter of another type throws. An empty
            // values array makes Last() throw.
            if ((values.Last() is LedType) && ((LedType)values.Last() == (LedType)parameter))
            {
                return true;
            }
            return values.Any(value => (value is bool && (bool)value));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
