/*
 * WPF one-way value converters for LED settings views; each ConvertBack throws
 * NotSupportedException. One converter turns an indicator's type into a string from the
 * application resources. Another turns a collection of colour-picker entries into a gradient
 * brush. A multi-value converter shows an element only when an LED's selection matches both a
 * bound item and an IndicatorType passed as the parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NucLedMgr.Models
{
    using Infrastructure.Models;
    using Interfaces;

    /// <summary>
    /// Resolves an IIndicator's type to a string resource key and looks that key up in
    /// Application.Current.Resources.
    /// </summary>
    class ClassToIndicatorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is IIndicator)
            {
                IndicatorType type = ((IIndicator)value).IndicatorType;
                string key = "";
                switch (type)
                {
                    case IndicatorType.Ethernet:
                        key = "EthernetIndicatorString";
                        break;
                    case IndicatorType.HddActivity:
                        key = "HDDIndicatorString";
                        break;
                    case IndicatorType.PowerLimit:
                        key = "PowerLimitIndicatorString";
                        break;
                    case IndicatorType.Wifi:
                        key = "WiFiIndicatorString";
                        break;
                    case IndicatorType.Software:
                        key = "SoftwareIndicatorString";
                        break;
                    case IndicatorType.PowerState:
                        key = "PowerStateIndicatorString";
                        break;
                    case IndicatorType.Disable:
                        key = "DisabledIndicatorString";
                        break;
                    default:
                        break;
                }
                return (string)Application.Current.Resources[key];
            }
            // Any value that is not an IIndicator leaves the bound target unchanged.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Collects every SelectedColor, drops Transparent ones, and builds a horizontal gradient when
    /// the first entry has Rainbow set, or vertical bands otherwise.
    /// </summary>
    class ColorPickerColorsToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ObservableCollection<WmiColorPickerData>)
            {
                ObservableCollection<WmiColorPickerData> wmiCpData = (ObservableCollection<WmiColorPickerData>)value;
                ObservableCollection<Color> colors = new ObservableCollection<Color>();

                foreach (var wmiData in wmiCpData)
                {
                    colors.Add(wmiData.SelectedColor);
                }

                // Walks backward so that removing an item does not skip the next one.
                for (int i = colors.Count - 1; i >= 0; i--)
                {
                    if (colors[i] == Colors.Transparent)
                        colors.Remove(colors[i]);
                }

                // Checks the Rainbow flag on the first item only; an empty collection gets the
                // vertical brush.
                if (wmiCpData.Count > 0 && wmiCpData[0].Rainbow)
                    return HorzGradient(colors);
                else
                    return VertGradient(colors);
            }

            // Values that are not a colour-picker collection give a plain black brush.
            return new SolidColorBrush(Colors.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Draws hard-edged bands from top to bottom: each colour gets two stops at its band's
        /// start and end. For example, four colours fill 0 to 0.25, 0.25 to 0.5, and so on. With no
        /// colours the loop never runs and the brush has no stops.
        /// </summary>
        private LinearGradientBrush VertGradient(ObservableCollection<Color> colors)
        {
            LinearGradientBrush gradientPalette = new LinearGradientBrush()
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1),
            };

            double zoneHeight = 1.0 / colors.Count;
            double gradEndpoint = 0;

            for (int i = 0; i < colors.Count; i++)
            {
                gradientPalette.GradientStops.Add(new GradientStop(colors[i], gradEndpoint));
                gradEndpoint += zoneHeight;
                gradientPalette.GradientStops.Add(new GradientStop(colors[i], gradEndpoint));
            }

            return gradientPalette;
        }

        /// <summary>
        /// Runs from right to left: colours[1] sits at the right edge and colours[0] at 0.7, so the
        /// remaining 0.7 to 1 stays colours[0]. Colours after index 1 are ignored; with one colour
        /// the brush is solid, and with none it has no stops.
        /// </summary>
        private LinearGradientBrush HorzGradient(ObservableCollection<Color> colors)
        {
            LinearGradientBrush gradientPalette = new LinearGradientBrush()
            {
                StartPoint = new Point(1, 0),
                EndPoint = new Point(0, 0),
            };

            if (colors.Count >= 2)
            {
                gradientPalette.GradientStops.Add(new GradientStop(colors[1], 0));
                gradientPalette.GradientStops.Add(new GradientStop(colors[0], 0.7));
            }
            else if (colors.Count == 1)
            {
                gradientPalette.GradientStops.Add(new GradientStop(colors[0], 0));
                gradientPalette.GradientStops.Add(new GradientStop(colors[0], 0.7));
            }

            return gradientPalette;
        }
    }

    /// <summary>
    /// The parameter must be a boxed IndicatorType, and the cast throws otherwise. Both matching
    /// forms also need the first LED's SelectedIndicator to be non-null.
    /// </summary>
    class IndicatorIsCheckedMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Fewer than two bound values always means Hidden.
            if (values.Count() < 2)
                return Visibility.Hidden;

            // Given two LEDs, it is Visible only when they compare equal with == and the first
            // LED's selected indicator type equals the parameter.
            if (values[0] is Led && values[1] is Led)
            {
                Led primaryLed = (Led)values.First();
                Led comparativeLed = (Led)values[1];

                IndicatorType primaryType = primaryLed.SelectedIndicator.IndicatorType;
                IndicatorType comparativePassedType = (IndicatorType)parameter;

                if (primaryLed == comparativeLed && comparativePassedType == primaryType)
                    return Visibility.Visible;
            }

            // Given an LED and an indicator, it is Visible only when that indicator is the LED's
            // selected one and its type equals the parameter.
            if (values[0] is Led && values[1] is IIndicator)
            {
                Led primaryLed = (Led)values.First();
                IIndicator comparativeIndicator = (IIndicator)values[1];

                IndicatorType primaryType = primaryLed.SelectedIndicator.IndicatorType;
                IndicatorType comparativePassedType = (IndicatorType)parameter;

                if (primaryLed.SelectedIndicator == comparativeIndicator && primaryType == comparativePassedType)
                    return Visibility.Visible;
            }

            return Visibility.Hidden;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
