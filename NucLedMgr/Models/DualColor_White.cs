/*
 * Two-colour LED model whose second colour is white. Each constructor sets the blue and white
 * slots and the supported list, then links the control item to a change handler.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace NucLedMgr.Models
{
    [JsonObject]
    public class DualColor_White : DualColor
    {
        #region Constructors
        /// <summary>
        /// Sets this LED's colours to blue and white.
        /// </summary>
        public DualColor_White(byte colorIndex, Color color, PropertyChangedEventHandler controlItemChanged)
        {
            ColorBlue = Colors.Blue;
            // This white takes the base class's white-or-amber slot, which is per instance, unlike
            // the static ColorBlue.
            ColorWhiteAmber = Colors.White;

            SupportedColors = new List<Color>
            {
                ColorBlue,
                ColorWhiteAmber
            };
            // Blue maps to 0, white to 1, and any other colour to 255. The item is always marked
            // supported.
            ColorControlItem = new ControlItem(colorIndex, ControlItemFromColor(color), true);
            ColorControlItem.PropertyChanged += controlItemChanged;
            // Set directly so that the CurrentColor setter does not rewrite the item during
            // construction.
            _color = color;
        }

        public DualColor_White(ControlItem color, PropertyChangedEventHandler controlItemChanged)
        {
            ColorBlue = Colors.Blue;
            ColorWhiteAmber = Colors.White;

            SupportedColors = new List<Color>
            {
                ColorBlue,
                ColorWhiteAmber
            };
            // A null item leaves the colour Transparent with no handler attached, and later
            // base-class calls need a non-null item.
            ColorControlItem = color;
            if (ColorControlItem != null)
            {
                ColorControlItem.PropertyChanged += controlItemChanged;
                _color = ColorFromControlItem(ColorControlItem.Value);
            }
            else { _color = Colors.Transparent; } // fail
        }
        #endregion
    }
}
