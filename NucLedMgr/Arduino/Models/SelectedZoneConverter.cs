/*
 * Multi-binding converter that gives true only for exactly two values that are the same object
 * reference, compared with object's != operator; null or any other count of values gives false.
 * ConvertBack leaves the sources unchanged.
 */
using System;
using System.Linq;

using System.Windows.Data;

namespace NucLedMgr.Arduino.Models
{
  public class SelectedZoneConverter : IMultiValueConverter
  {
    public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
    {
      if (values == null || values.Count() != 2)
      {
        return false;
      }

      if (values[0] != values[1])
      {
        return false;
      }

      return true;
    }

    public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
    {
      return new object[] { Binding.DoNothing };
    }
  }
}
