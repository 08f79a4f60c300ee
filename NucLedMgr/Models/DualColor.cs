using Newtonsoft.Json;
using NucLedMgr.Interfaces;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Xml.Serialization;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Base class for a two-colour LED. One control item holds a byte: 0 selects ColorBlue and 1
    /// selects ColorWhiteAmber.
    /// </summary>
    [JsonObject]
    public abstract class DualColor : BindableBase, IColor
    {
        #region Static fields
        /// <summary>
        /// Color for first color index (Blue)
        /// </summary>
        public const byte BLUE = 0;

        /// <summary>
        /// Color for second index (White or Amber)
        /// </summary>
        public const byte WHITE_AMBER = 1;
        #endregion
        #region Color fields
        /// <summary>
        /// Private field for holding value of the Color property.
        /// </summary>
        protected Color _color;

        /// <summary>
        /// Blue color (medium blue)
        /// </summary>
        public static Color ColorBlue;

        /// <summary>
        /// White color (white or amber)
        /// </summary>
        [JsonIgnore]
        public Color ColorWhiteAmber;
        #endregion
        #region Fields
        /// <summary>
        /// Holds the information about the ColorIndex, its Value and if the color is supported
        /// </summary>
        public ControlItem ColorControlItem;
        #endregion
        #region Properties
        /// <summary>
        /// <para>Public get Color Property.</para>
        /// <para>Public set Color Property.</para>
        /// <para>Updates the ControlItem when set.</para>
        /// </summary>
        /// <value>System.Windows.Media.Color</value>
        public Color CurrentColor
        {
            get { return _color; }

            set
            {
                // The control item is written before the property changes. Handlers on the item
                // therefore see the new byte first. A colour outside the pair writes 255.
                UpdateControlItem(value);
                SetProperty(ref _color, value);
            }
        }

        /// <summary>
        /// <para>Public get SupportedColor Property.</para>
        /// <para>Protected set SupportedColor Property.</para>
        /// </summary>
        /// <value>List of System.Windows.Media.Color</value>
        public List<Color> SupportedColors { get; protected set; }
        #endregion
        #region Methods
        /// <summary>
        /// <para>Public method SetColor.</para>
        /// </summary>
        /// <param name="controlItems">List of ControlItem.</param>
        public void SetColor(List<ControlItem> controlItems)
        {
            // First throws when no item has this LED's index, so the null check after it never
            // catches a missing item.
            var ledItem = controlItems.First(i => i.Index == ColorControlItem.Index);
            if (ledItem != null)
            {
                CurrentColor = ColorFromControlItem(ledItem.Value);
            }
        }

        /// <summary>
        /// <para>Protected method UpdateControlItem.</para>
        /// <para>Sets Color ControlItem using the color.</para>
        /// </summary>
        /// <param name="color">System.Windows.Media.Color that is associated with Led</param>
        protected void UpdateControlItem(Color color)
        {
            ColorControlItem.Value = ControlItemFromColor(color);
        }

        /// <summary>
        /// <para>Public method GetControlItems.</para>
        /// </summary>
        /// <returns name="ControlItems">List<ControlItem>.</returns>
        public List<ControlItem> GetControlItems()
        {
            List<ControlItem> controlItems = new List<ControlItem>();
            // An unsupported colour item gives an empty list. A supported one is returned as a
            // copy, so changes to the copy do not reach this LED.
            if (ColorControlItem.Supported)
            {
                controlItems.Add(new ControlItem(ColorControlItem.Index, ColorControlItem.Value, ColorControlItem.Supported));
            }
            return controlItems;
        }

        /// <summary>
        /// <para>Protected method ColorFromControlItem.</para>
        /// <para>Returns the Color by using the ControlItemValue.</para>
        /// </summary>
        /// <param name="Value">Value of the ControlItem Value property.</param>
        /// <returns name="Color">System.Windows.Media.Color that is associated with Led</returns>
        protected Color ColorFromControlItem(byte Value)
        {
            if (Value == BLUE) { return ColorBlue; }
            if (Value == WHITE_AMBER) { return ColorWhiteAmber; }
            // Any byte other than 0 or 1 maps to transparent.
            return Colors.Transparent; //fail not found!
        }

        /// <summary>
        /// <para>Protected method ControlItemFromColor.</para>
        /// <para>Returns the ControlItem value by using the Color</para>
        /// </summary>
        /// <param name="color">System.Windows.Media.Color that is associated with Led.</param>
        /// <returns name="ControlItemValue">Value of the ControlItem Value property.</returns>
        protected byte ControlItemFromColor(Color color)
        {
            if (color == ColorBlue) { return BLUE; }
            if (color == ColorWhiteAmber) { return WHITE_AMBER; }
            // A colour outside the pair maps to 255, which ColorFromControlItem reads back as
            // transparent.
            return 255; //fail invalid!
        }
        #endregion
    }
}
