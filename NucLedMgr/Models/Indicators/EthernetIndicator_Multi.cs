/*
 * Ethernet indicator model that maps its settings to indexed ControlItems: 0 for Type, 1 for
 * Brightness, and 2 to 4 for colour. One constructor builds it from the hardware's supported-item
 * bitmask and a colour. The other builds it from a saved ControlItem list, folding indices 2 to 4
 * into a Color, and both paths end in InitializeColor. InitializeColor creates a colour object
 * matching ColorType and hands it UpdateControlItem, so colour edits raise ControlItemChanged just
 * as Type and Brightness edits do. The serialized ControlItems property routes through
 * GetControlItems and SetControlItems.
 */
using NucLedMgr.Interfaces;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections;
using System.Windows;
using System;

namespace NucLedMgr.Models.Indicators
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EthernetIndicator_Multi : IIndicator
    {
        /// <summary>
        /// Either field can be null after the JSON constructor when the saved list lacks its index;
        /// the flags below decide whether GetControlItems reads them.
        /// </summary>
        public ControlItem Type, Brightness;
        private bool typeSupported, brightnessSupported;

        /// <summary>
        /// The setter discards its value, so deserialization cannot move the type away from
        /// Ethernet.
        /// </summary>
        [JsonProperty]
        public IndicatorType IndicatorType
        {
            get { return IndicatorType.Ethernet; }
            set { return; }
        }
        /// <summary>
        /// Looked up in the WPF application's resources when the object is created, so
        /// Application.Current must be set by then.
        /// </summary>
        private readonly string _indicatorName = (string)Application.Current.Resources["EthernetIndicatorString"];
        [JsonProperty]
        public ColorType ColorType { get; set; }
        public string IndicatorName { get { return _indicatorName; } }

        [JsonProperty]
        public List<ControlItem> ControlItems { get { return GetControlItems(); } set { SetControlItems(value); } }

        [JsonProperty]
        public IColor ColorSetting { get; set; }
        public event EventHandler<ControlItem> ControlItemChanged;

        /// <summary>
        /// Subscribed to Type and Brightness and passed to the colour setting; the sender is cast
        /// to ControlItem and forwarded through ControlItemChanged.
        /// </summary>
        private void UpdateControlItem(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnControlItemChanged((ControlItem)sender);
        }

        protected virtual void OnControlItemChanged(ControlItem e)
        {
            // Copying the delegate first means an unsubscribe on another thread cannot null it
            // between the check and the call.
            EventHandler<ControlItem> handler = ControlItemChanged;
            handler?.Invoke(this, e);
        }

        // Constructors
        public EthernetIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color)
        {
            ColorType = colorType;
            // Control items come first, then colour; InitializeColor switches on ColorType, which
            // must already be assigned.
            InitializeControlItems(supportedControlItems);
            InitializeColor(color);
            
        }

        [JsonConstructor]
        public EthernetIndicator_Multi(ColorType colorType, List<ControlItem> controlItems)
        {
            ColorType = colorType;
            // Channels missing from the list stay at 0xFF: a list holding only index 2 with 0x40
            // gives Color.FromRgb(0x40, 0xFF, 0xFF).
            byte RValue = 0xFF, BValue = 0xFF, GValue = 0xFF;
            foreach (var item in controlItems)
            {
                switch (item.Index)
                {
                    case 0:
                        // Presence in the list marks the item supported: it is rebuilt with
                        // Supported true, subscribed, and its flag set.
                        Type = new ControlItem(item.Index, item.Value, true);
                        Type.PropertyChanged += UpdateControlItem;
                        typeSupported = true;
                        break;
                    case 1:
                        Brightness = new ControlItem(item.Index, item.Value, true);
                        Brightness.PropertyChanged += UpdateControlItem;
                        brightnessSupported = true;
                        break;
                    case 2:
                        // Colour bytes are not kept as items here; they only feed the Color built
                        // after the loop.
                        RValue = item.Value;
                        break;
                    case 3:
                        GValue = item.Value;
                        break;
                    case 4:
                        BValue = item.Value;
                        break;
                    default:
                        break;
                }
            }

            Color color = Color.FromRgb(RValue, GValue, BValue);
            InitializeColor(color);
        }

        private void InitializeControlItems(BitArray supportedItems)
        {
            // Development note - we haven't seen implementations where all of these
            // control items are supported, but let's support the possibility that
            // more than one indicator can be supported, and make sure that we
            // have a default control item for each one
            if (0 < supportedItems.Count)
            {
                typeSupported = supportedItems[0];
            }

            if (1 < supportedItems.Count)
            {
                brightnessSupported = supportedItems[1];
            }

            // Both objects are created even when unsupported, so on this path Type and Brightness
            // are never null.
            Type = new ControlItem(0x00, typeSupported);
            Type.PropertyChanged += UpdateControlItem;
            Brightness = new ControlItem(0x01, brightnessSupported);
            Brightness.PropertyChanged += UpdateControlItem;

        }

        private void InitializeColor(Color color)
        {
            switch (ColorType)
            {
                // Single colour leaves ColorSetting unassigned; it has no colour items.
                case ColorType.SingleColor:
                    break;

                case ColorType.DualAmber:

                    // Dual-colour settings occupy index 0x02 only; RGB takes 0x02 to 0x04, the
                    // indices the JSON constructor reads as red, green and blue.
                    ColorSetting = new DualColor_Amber(0x02, color, UpdateControlItem);
                    break;

                case ColorType.DualWhite:

                    ColorSetting = new DualColor_White(0x02, color, UpdateControlItem);
                    break;

                case ColorType.RGB:

                    ColorSetting = new RGBColor(0x02, 0x03, 0x04, color, UpdateControlItem);
                    break;

                default:
                    break;
            }
        }

        public void SetControlItems(List<ControlItem> controlItems)
        {
            // Colour items are collected by index so the ColorType switch can hand each colour
            // class the ones it needs; an index absent from the list stays null.
            ControlItem color1 = null, color2 = null, color3 = null;
            foreach (ControlItem controlItem in controlItems)
            {
                switch (controlItem.Index)
                {
                    case 0x01:
                        // Brightness and Type take the caller's objects themselves, not copies.
                        Brightness = controlItem;
                        break;
                    case 0x00:
                        Type = controlItem;
                        break;
                    case 0x02:
                        color1 = controlItem;
                        break;
                    case 0x04:
                        color3 = controlItem;
                        break;
                    case 0x03:
                        color2 = controlItem;
                        break;
                    default:
                        break;
                }
            }

            // ColorSetting is replaced by a new object on each call, except for single colour and
            // unlisted types, which leave it as it was.
            switch (ColorType)
            {
                case ColorType.SingleColor:
                    break;

                case ColorType.DualAmber:

                    ColorSetting = new DualColor_Amber(color1, UpdateControlItem);
                    break;

                case ColorType.DualWhite:

                    ColorSetting = new DualColor_White(color1, UpdateControlItem);
                    break;

                case ColorType.RGB:

                    ColorSetting = new RGBColor(color1, color2, color3, UpdateControlItem);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns fresh copies, so edits to the returned items do not reach the fields; the order
        /// is Brightness, then Type, then the colour setting's items.
        /// </summary>
        public List<ControlItem> GetControlItems()
        {
            List<ControlItem> subItems = new List<ControlItem>();

            if (brightnessSupported)
            {
                subItems.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
            }

            if (typeSupported)
            {
                subItems.Add(new ControlItem(Type.Index, Type.Value, Type.Supported));
            }

            if (ColorSetting != null) subItems.AddRange(ColorSetting.GetControlItems());

            return subItems;
        }
    }
}
