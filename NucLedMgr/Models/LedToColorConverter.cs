/*
 * Turns a bound Led into the brush that paints it. With no converter parameter it returns a solid
 * brush of the first selected colour. With a parameter it chooses by indicator type: power-state
 * gets horizontal bands, one per supported state; power-limit and software get a left-to-right
 * fade to black, or green to red for a multi power-limit whose index-0 item is 0; other types get
 * a solid SelectedColor. Any value that is not a Led gives a Transparent brush.
 */
using Infrastructure.Models;
using NucLedMgr.Interfaces;
using NucLedMgr.Models.Indicators;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace NucLedMgr.Models
{
    internal class LedToColorConverter : IValueConverter
    {
        ObservableCollection<Led> Leds { get; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Led)
            {
                Led led = value as Led;
                var indicator = led.SelectedIndicator;
                if (parameter != null)
                {
                    var selectedColor = led.SelectedColor; // so it is detected that this function depends on the SelectedColor
                    var colorType = led.ColorType; // SelectedIndicator type changes if ColorType is changed
                    switch (indicator.IndicatorType)
                    {
                        case IndicatorType.PowerState:
                            // Only the count of supported states matters here. For example, if S0,
                            // S3 and S5 are supported but Ready mode is not, the count is 3, and
                            // the first three entries of SelectedColors are used in order.
                            int numOfStates = 0;
                            if (led.S0Supported)
                            {
                                numOfStates++;
                            }
                            if (led.S3Supported)
                            {
                                numOfStates++;
                            }
                            if (led.ReadyModeSupported)
                            {
                                numOfStates++;
                            }
                            if (led.S5Supported)
                            {
                                numOfStates++;
                            }
                            return PowerStateGradient(led.SelectedColors, numOfStates); // gradient for Power State indicator is built from its supported power states
                        case IndicatorType.PowerLimit:
                            if (indicator is PowerLimitIndicator_Multi)
                            {
                                // If the index-0 control item holds 0, the multi indicator is
                                // drawn green to red. Otherwise it falls through to the selected
                                // colour fading to black.
                                if (indicator.GetControlItems().FirstOrDefault(i => i.Index == 0).Value == 0)
                                {
                                    return OtherGradient(Colors.Green, Colors.Red);
                                }
                            }
                            return OtherGradient(led.SelectedColors[0].SelectedColor, Colors.Black);
                        case IndicatorType.Software:
                            return OtherGradient(led.SelectedColors[0].SelectedColor, Colors.Black);
                        default:
                            return new SolidColorBrush(led.SelectedColor);
                    }
                }
                else
                {
                    // Without a parameter, only the first entry of SelectedColors is used,
                    // whatever the indicator type.
                    return new SolidColorBrush(led.SelectedColors[0].SelectedColor);
                }
            }
            // Non-Led values, including null, get a Transparent brush.
            return new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns a LinearGradientBrush to use as Fill.
        /// </summary>
        /// <param name="colors"></param>
        /// <param name="numOfStates">Number of supported Power States - depending on this number gradient is created</param>
        /// <returns></returns>
        private LinearGradientBrush PowerStateGradient(ObservableCollection<WmiColorPickerData> colors, int numOfStates)
        {
            // The line from (0,0) to (0,1) runs top to bottom, so the stops split the shape into
            // horizontal bands stacked vertically.
            LinearGradientBrush gradient =
            new LinearGradientBrush
            {
                StartPoint = new Point(0, 0),
                EndPoint = new Point(0, 1)
            };
            // Each band has two stops of the same colour at its start and end, and the next band
            // begins at that same offset, which gives hard edges instead of blends. With 4 states
            // the bands are 0–0.25, 0.25–0.5, 0.5–0.75 and 0.75–1. The colors list must hold at
            // least numOfStates entries.
            if (numOfStates == 4)
            {
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0.0));
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0.25));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 0.25));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 0.50));
                gradient.GradientStops.Add(new GradientStop(colors[2].SelectedColor, 0.50));
                gradient.GradientStops.Add(new GradientStop(colors[2].SelectedColor, 0.75));
                gradient.GradientStops.Add(new GradientStop(colors[3].SelectedColor, 0.75));
                gradient.GradientStops.Add(new GradientStop(colors[3].SelectedColor, 1.0));
            }
            else if (numOfStates == 3)
            {
                // The bands are 0–0.33, 0.33–0.66 and 0.66–1, so the last band is slightly wider.
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0.0));
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0.33));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 0.33));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 0.66));
                gradient.GradientStops.Add(new GradientStop(colors[2].SelectedColor, 0.66));
                gradient.GradientStops.Add(new GradientStop(colors[2].SelectedColor, 1.0));
            }
            else if (numOfStates == 2)
            {
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0));
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0.50));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 0.50));
                gradient.GradientStops.Add(new GradientStop(colors[1].SelectedColor, 1));
            }
            else if (numOfStates == 1)
            {
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 0));
                gradient.GradientStops.Add(new GradientStop(colors[0].SelectedColor, 1));
            }
            // Any other count, including 0, returns a brush with no stops, which WPF renders as
            // transparent.
            return gradient;
        }

        /// <summary>
        /// Returns a LinearGradientBrush to use as Fill.
        /// </summary>
        /// <param name="color1">Start color of the horizontal gradient.</param>
        /// <param name="color2">End color of the horizontal gradient.</param>
        /// <returns></returns>
        private LinearGradientBrush OtherGradient(Color color1, Color color2)
        {
            // The line runs left to right across the vertical middle, so color1 at the left edge
            // blends linearly into color2 at the right.
            LinearGradientBrush gradient =
            new LinearGradientBrush
            {
                StartPoint = new Point(0, 0.5),
                EndPoint = new Point(1, 0.5),
                GradientStops =
                   {
                    new GradientStop(color1, 0.0),
                    new GradientStop(color2, 1.0)
                   }
            };
            return gradient;
        }
    }
}
