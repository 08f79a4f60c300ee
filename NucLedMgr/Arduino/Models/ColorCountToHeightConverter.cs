/*
 * Turns a collection of color pickers into a height for each picker by splitting 60 evenly among
 * them, and gives 0 otherwise.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Data;

using Infrastructure.Models;

namespace NucLedMgr.Arduino.Models
{
  public class ColorCountToHeightConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Types are matched exactly, so any other value, including a derived collection type, gives
      // 0.
      if (value.GetType() == typeof(ObservableCollection<ColorPickerData>))
      {
        ObservableCollection<ColorPickerData> collection = value as ObservableCollection<ColorPickerData>;
        if (collection == null)
        {
          return 0;
        }
        else if (collection.Count == 0)
        {
          return 0;
        }

        // Uses integer division: one picker gives 60, and three give 20.
        return (60 / collection.Count);
      }
      else if (value.GetType() == typeof(ObservableCollection<ArduinoColorPickerData>))
      {
        ObservableCollection<ArduinoColorPickerData> collection = value as ObservableCollection<ArduinoColorPickerData>;
        if (collection == null)
        {
          return 0;
        }
        else if (collection.Count == 0)
        {
          return 0;
        }

        return (60 / collection.Count);
      }

      return 0;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only one-way binding is supported.
      throw new NotImplementedException();
    }
  }
}
