/*
 * Turns an ArduinoLedData bound in WPF into a brush that previews its zone. Pulse-train patterns,
 * project-specific patterns and rainbow mode become horizontal linear gradients. Other patterns
 * become a solid brush in the selected colour. Off, null and any other value give a transparent
 * brush. CreateGradient builds the gradient from the zone's picked colours or from a fixed
 * six-colour rainbow. Conversion runs one way only.
 */
using System.Windows.Data;
using System.Windows.Media;
using Infrastructure.Models;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace NucLedMgr.Arduino.Models
{
    class ZoneToColorConverter : IValueConverter
    {
        private ObservableCollection<ArduinoLedData> ArduinoZones { get; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return new SolidColorBrush(Colors.Transparent);
            // This is an exact type test, so a subclass of ArduinoLedData falls through to the
            // transparent brush.
            if (value.GetType() == typeof(ArduinoLedData))
            {
                var dataObject = (ArduinoLedData) value;
                var returnValue = Colors.Transparent;
                switch (dataObject.SelectedPattern)
                {
                    case ArduinoPatternType.PulseTrainLH:
                    case ArduinoPatternType.PulseTrainBounce:
                        // PulseTrainBounce is drawn the same as PulseTrainLH, left to right.
                        return CreateGradient(Direction.LeftToRight, dataObject.SelectedColors);
                    case ArduinoPatternType.PulseTrainHL:
                        return CreateGradient(Direction.RightToLeft, dataObject.SelectedColors);
                    case ArduinoPatternType.ProjectSpecific1:
                    case ArduinoPatternType.ProjectSpecific2:
                        // No colour list is passed, so these patterns get the fixed rainbow
                        // gradient.
                        return CreateGradient(Direction.LeftToRight);
                    case ArduinoPatternType.Off:
                        break;
                    default:
                        // Rainbow is shown only when the zone both supports it and has it on;
                        // otherwise the single selected colour is used.
                        if (dataObject.RainbowSupported && dataObject.Rainbow)
                            return CreateGradient(Direction.LeftToRight);
                        else
                            returnValue = dataObject.SelectedColor;
                        break;
                }
                return new SolidColorBrush(returnValue);
            }
            else return new SolidColorBrush(Colors.Transparent);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings are served; a write back from the target throws.
            throw new NotSupportedException();
        }

        enum Direction
        {
            TopToBottom = 0,
            BottomToTop = 1,
            LeftToRight = 2,
            RightToLeft = 3,
        }

        /// <summary>
        /// Builds a brush along the chosen axis, with stops spaced 0.2 apart from offset 0. Convert
        /// requests only LeftToRight and RightToLeft.
        /// </summary>
        private LinearGradientBrush CreateGradient(Direction direction, ObservableCollection<ArduinoColorPickerData> gradientColors = null)
        {
            var returnValue = new LinearGradientBrush();
            switch (direction)
            {
                case Direction.BottomToTop:
                    returnValue.StartPoint = new Point(1, 1);
                    returnValue.EndPoint = new Point(1, 0); break;
                case Direction.TopToBottom:
                    returnValue.StartPoint = new Point(1, 0);
                    returnValue.EndPoint = new Point(1, 1); break;
                case Direction.LeftToRight:
                    returnValue.StartPoint = new Point(0, 0.5);
                    returnValue.EndPoint = new Point(1, 0.5); break;
                case Direction.RightToLeft:
                    returnValue.StartPoint = new Point(1, 0.5);
                    returnValue.EndPoint = new Point(0, 0.5); break;
            }

            var colors = new List<Color>();

            if (gradientColors == null)
            {
                colors.Add(Colors.Red);
                colors.Add(Colors.Yellow);
                colors.Add(Colors.Green);
                colors.Add(Colors.Cyan);
                colors.Add(Colors.Blue);
                colors.Add(Colors.Purple);
            }
            else
            {
                // Right to left reverses both the axis and the colour order. The colours still
                // read in picked order from left to right, but they sit at the right end with
                // black at the left. Example: c1, c2, c3 land at x = 0.6, 0.8, 1.0, with black at
                // 0.4.
                if (direction == Direction.RightToLeft)
                {
                    foreach (var color in gradientColors.Reverse())
                        colors.Add(color.SelectedColor);
                }
                else
                {
                    foreach (var color in gradientColors) colors.Add(color.SelectedColor);
                }
                // A black stop always follows the picked colours.
                colors.Add(Colors.Black);
            }

            var offset = 0.0;

            foreach (var color in colors)
            {
                var stop = new GradientStop { Color = color, Offset = offset };
                returnValue.GradientStops.Add(stop);
                // Spacing is fixed at 0.2 whatever the count. The six rainbow colours span 0 to
                // about 1.0, while three picked colours plus black end at 0.6.
                offset += 0.2;
            }
            return returnValue;
        }
    }
}
