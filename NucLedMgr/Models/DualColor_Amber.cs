/*
 * Two-colour LED model whose second colour is amber. Each constructor fills the base class's blue
 * and white-or-amber slots and its supported list, then attaches a change handler to the control
 * item that stores the LED's colour index.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace NucLedMgr.Models
{
    [JsonObject]
    public class DualColor_Amber : DualColor
    {

        #region Constructors
        /// <summary>
        /// Sets this LED's colours to blue and amber, then builds a supported item from the given
        /// colour.
        /// </summary>
        public DualColor_Amber(byte colorIndex, Color color, PropertyChangedEventHandler controlItemChanged)
        {
            // ColorBlue is static in DualColor, so this assignment sets the blue seen by every
            // DualColor instance.
            ColorBlue = Colors.Blue;
            ColorWhiteAmber = Color.FromRgb(0xFF, 0xBB, 0x00); //Amber

            SupportedColors = new List<Color>
            {
                ColorBlue,
                ColorWhiteAmber
            };
            // ControlItemFromColor maps blue to 0, amber to 1 and any other colour to 255.
            ColorControlItem = new ControlItem(colorIndex, ControlItemFromColor(color), true);
            // The handler is attached after the item is built, so the item's initial Value
            // assignment does not invoke it.
            ColorControlItem.PropertyChanged += controlItemChanged;
            // Writing _color directly skips the CurrentColor setter, so the item is not rewritten
            // and no change is raised.
            _color = color;
        }

        public DualColor_Amber(ControlItem color, PropertyChangedEventHandler controlItemChanged)
        {
            ColorBlue = Colors.Blue;
            ColorWhiteAmber = Color.FromRgb(0xFF, 0xBB, 0x00); //Amber

            SupportedColors = new List<Color>
            {
                ColorBlue,
                ColorWhiteAmber
            };
            ColorControlItem = color;
            if (ColorControlItem != null)
            {
                ColorControlItem.PropertyChanged += controlItemChanged;
                // A value of 0 gives blue, 1 gives amber and any other value gives Transparent.
                _color = ColorFromControlItem(ColorControlItem.Value);
            }
            else { _color = Colors.Transparent; } //fail
        }
        #endregion
    }
}
