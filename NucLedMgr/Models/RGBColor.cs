using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;
using NucLedMgr.Interfaces;
using Prism.Mvvm;
using Newtonsoft.Json;
using System.Linq;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Full-colour LED with a separate control item holding one byte for each channel.
    /// </summary>
    [JsonObject]
    public class RGBColor : BindableBase, IColor
    {
        #region Color fields
        /// <summary>
        /// Private field for holding value of the Color property.
        /// </summary>
        private Color _color;
        #endregion
        #region Fields
        /// <summary>
        /// Red Control Item
        /// </summary>
        [JsonProperty]
        public ControlItem Red;

        /// <summary>
        /// Green Control Item
        /// </summary>
        [JsonProperty]
        public ControlItem Green;

        /// <summary>
        /// Blue Control Item
        /// </summary>
        [JsonProperty]
        public ControlItem Blue;
        #endregion
        #region Properties
        /// <summary>
        /// <para>Public get Color Property.</para>
        /// <para>Public set Color Property.</para>
        /// <para>Updates the ControlItem when set.</para>
        /// </summary>
        /// <value>System.Windows.Media.Color</value>
        [JsonProperty]
        public Color CurrentColor
        {
            get { return _color; }

            set
            {
                // Only the channels that differ are written, so each changed channel raises one
                // item event, and they fire before this property's own change notification.
                UpdateControlItems(value);
                SetProperty(ref _color, value);
            }
        }
        /// <summary>
        /// <para>Public get SupportedColor Property.</para>
        /// </summary>
        /// <value>List of System.Windows.Media.Color</value>
        [JsonProperty]
        public List<Color> SupportedColors { get; }
        #endregion

        #region Constructors

        /// <summary>
        /// <para>RGB Color Constructor.</para>
        /// </summary>
        /// <param name="redIndex">Index of the Red ControlItem</param>
        /// <param name="greenIndex">Index of the Green ControlItem</param>
        /// <param name="blueIndex">Index of the Blue ControlItem</param>
        /// <param name="color">System.Windows.Media.Color</param>
        /// <param name="controlItemChanged">PropertyChangedEventHandler</param>
        public RGBColor(byte redIndex, byte greenIndex, byte blueIndex, Color color, PropertyChangedEventHandler controlItemChanged)
        {
            Red = new ControlItem(redIndex, color.R, true);
            Red.PropertyChanged += controlItemChanged;
            Green = new ControlItem(greenIndex, color.G, true);
            Green.PropertyChanged += controlItemChanged;
            Blue = new ControlItem(blueIndex, color.B, true);
            Blue.PropertyChanged += controlItemChanged;

            _color = color;
            SupportedColors = new List<Color>
            {
                //none
            };
        }

        /// <summary>
        /// <para>RGB Color Constructor.</para>
        /// </summary>
        /// <param name="red">Red ControlItem</param>
        /// <param name="green">Green ControlItem</param>
        /// <param name="blue">Blue ControlItem</param>
        /// <param name="controlItemChanged">PropertyChangedEventHandler</param>
        public RGBColor(ControlItem red, ControlItem green, ControlItem blue, PropertyChangedEventHandler controlItemChanged)
        {
            Red = red;
            if (Red != null)
            {
                Red.PropertyChanged += controlItemChanged;
            }
            Green = green;
            if (Green != null)
            {
                Green.PropertyChanged += controlItemChanged;
            }
            Blue = blue;
            if (Blue != null)
            {
                Blue.PropertyChanged += controlItemChanged;
            }
            if (Red != null && Green != null && Blue != null)
            {
                _color = Color.FromRgb(Red.Value, Green.Value, Blue.Value);
            }
        }

        /// <summary>
        /// <para>RGB Color Constructor.</para>
        /// </summary>
        /// <param name="red">Red ControlItem</param>
        /// <param name="green">Green ControlItem</param>
        /// <param name="blue">Blue ControlItem</param>
        public RGBColor(ControlItem red, ControlItem green, ControlItem blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
            if (Red != null && Green != null && Blue != null)
            {
                _color = Color.FromRgb(Red.Value, Green.Value, Blue.Value);
            }
        }
        #endregion
        /// <summary>
        /// <para>RGB Color Constructor.</para>
        /// <para>(Param-less required for JsonObject attribute.)</para>
        /// </summary>
        [JsonConstructor]
        public RGBColor()
        {
        }
        #region Methods
        /// <summary>
        /// <para>Private method UpdateControlItem.</para>
        /// <para>Updates Red, Green & Blue ControlItems using the newColor's values</para>
        /// </summary>
        /// <param name="newColor">System.Windows.Media.Color</param>
        private void UpdateControlItems(Color newColor)
        {
            if (Red != null && newColor.R != Red.Value) { Red.Value = newColor.R; }
            if (Green != null && newColor.G != Green.Value) { Green.Value = newColor.G; }
            if (Blue != null && newColor.B != Blue.Value) { Blue.Value = newColor.B; }
        }

        /// <summary>
        /// <para>Public method SetColor.</para>
        /// <para>Sets Color from the ControlItem values.</para>
        /// </summary>
        /// <param name="controlItems">List of ControlItem</param>
        public void SetColor(List<ControlItem> controlItems)
        {
            // A channel with no matching index in the list falls back to 0.
            ControlItem redItem = controlItems.FirstOrDefault(i => i.Index == Red?.Index);
            ControlItem greenItem = controlItems.FirstOrDefault(i => i.Index == Green?.Index);
            ControlItem blueItem = controlItems.FirstOrDefault(i => i.Index == Blue?.Index);
            byte r = 0x00;
            byte g = 0x00;
            byte b = 0x00;
            if (redItem != null)
            {
                r = redItem.Value;
            }
            if (greenItem != null)
            {
                g = greenItem.Value;
            }
            if (blueItem != null)
            {
                b = blueItem.Value;
            }
            // Going through the setter pushes the new bytes back into this LED's own items.
            CurrentColor = Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// <para>Public method GetControlItems.</para>
        /// <para>Returns the individual color ControlItems in a List.</para>
        /// </summary>
        /// <returns name="ControlItems">List<ControlItem>.</returns>
        public List<ControlItem> GetControlItems()
        {
            List<ControlItem> controlItems = new List<ControlItem>();
            if (Red != null && Red.Supported)
            {
                controlItems.Add(new ControlItem(Red.Index, Red.Value, Red.Supported));
            }
            if (Green != null && Green.Supported)
            {
                controlItems.Add(new ControlItem(Green.Index, Green.Value, Green.Supported));
            }
            if (Blue != null && Blue.Supported)
            {
                controlItems.Add(new ControlItem(Blue.Index, Blue.Value, Blue.Supported));
            }
            return controlItems;
        }
        #endregion
    }
}
