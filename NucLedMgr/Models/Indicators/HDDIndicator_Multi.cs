/*
 * HDD-activity indicator model using index 0 for Brightness, 1 to 3 for colour and 4 for Behavior.
 * It is built either from the hardware's supported-item bitmask and a colour, or from a saved
 * ControlItem list whose colour bytes are folded into a Color. Both paths end in InitializeColor,
 * which picks a colour class by ColorType and hands it UpdateControlItem. Unlike the Ethernet
 * model, SetControlItems writes values into the existing items and colour setting rather than
 * replacing them.
 */
using NucLedMgr.Interfaces;
using Newtonsoft.Json;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System;

namespace NucLedMgr.Models.Indicators
{
    [JsonObject(MemberSerialization.OptIn)]
    public class HDDIndicator_Multi : IIndicator
    {
        /// <summary>
        /// Brightness sits at index 0 and Behavior at index 4; the flags decide whether
        /// GetControlItems emits them.
        /// </summary>
        public ControlItem Brightness, Behavior;
        private bool behaviorSupported, brightnessSupported;

        /// <summary>
        /// Getter only, so Json.NET writes the value but never sets it back.
        /// </summary>
        [JsonProperty]
        public IndicatorType IndicatorType
        {
            get { return IndicatorType.HddActivity; }
        }

        /// <summary>
        /// The private setter means only the constructors fix the colour type.
        /// </summary>
        [JsonProperty]
        public ColorType ColorType { get; private set; }
        [JsonProperty]
        public List<ControlItem> ControlItems { get { return GetControlItems(); } set { SetControlItems(value); } }

        private readonly string _indicatorName = (string)Application.Current.Resources["HDDIndicatorString"];
        public string IndicatorName { get { return _indicatorName; } }

        [JsonProperty]
        public IColor ColorSetting { get; set; }

        public event EventHandler<ControlItem> ControlItemChanged;

        private void UpdateControlItem(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnControlItemChanged((ControlItem)sender);
        }

        protected virtual void OnControlItemChanged(ControlItem e)
        {
            EventHandler<ControlItem> handler = ControlItemChanged;
            handler?.Invoke(this, e);
        }


        // Class Methods
        public HDDIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color)
        {
            ColorType = colorType;
            InitializeControlItems(supportedControlItems);
            InitializeColor(color);

        }


        [JsonConstructor]
        public HDDIndicator_Multi(ColorType colorType, List<ControlItem> controlItems)
        {
            // Channels absent from the list default to 0xFF; for example, items 1=0x10 and 3=0x20
            // give Color.FromRgb(0x10, 0xFF, 0x20).
            byte RValue = 0xff, BValue = 0xff, GValue = 0xff;
            ColorType = colorType;
            foreach (ControlItem controlItem in controlItems)
            {
                switch (controlItem.Index)
                {
                    case 0x04:
                        // Presence in the list marks the item supported, so it is rebuilt with
                        // Supported true and subscribed.
                        Behavior = new ControlItem(controlItem.Index, controlItem.Value, true);
                        Behavior.PropertyChanged += UpdateControlItem;
                        behaviorSupported = true;
                        break;
                    case 0x00:
                        Brightness = new ControlItem(controlItem.Index, controlItem.Value, true);
                        Brightness.PropertyChanged += UpdateControlItem;
                        brightnessSupported = true;
                        break;
                    case 0x01:
                        RValue = controlItem.Value;
                        break;
                    case 0x02:
                        GValue = controlItem.Value;
                        break;
                    case 0x03:
                        BValue = controlItem.Value;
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
            if (4 < supportedItems.Count)
            {
                behaviorSupported = supportedItems[4];
            }
            if (0 < supportedItems.Count)
            {
                brightnessSupported = supportedItems[0];
            }
            // Both items exist even when unsupported, so later value writes in SetControlItems
            // have a target.
            Behavior = new ControlItem(0x04, behaviorSupported);
            Behavior.PropertyChanged += UpdateControlItem;
            
            Brightness = new ControlItem(0x00, brightnessSupported);
            Brightness.PropertyChanged += UpdateControlItem;


        }

        private void InitializeColor(Color color)
        {
            switch (ColorType)
            {
                case ColorType.SingleColor:

                    break;
                case ColorType.DualAmber:

                    // Dual colour uses index 0x01 alone; RGB spreads over 0x01 to 0x03, the
                    // indices the JSON constructor reads as red, green and blue.
                    ColorSetting = new DualColor_Amber(0x01, color, UpdateControlItem);

                    break;
                case ColorType.DualWhite:

                    ColorSetting = new DualColor_White(0x01, color, UpdateControlItem);

                    break;
                case ColorType.RGB:

                    ColorSetting = new RGBColor(0x01, 0x02, 0x03, color, UpdateControlItem);
                    break;
                default:
                    break;
            }
        }

        public void SetControlItems(List<ControlItem> controlItems)
        {
            foreach (var item in controlItems)
            {
                switch (item.Index)
                {
                    case 0:
                        // Writes into the existing item, so its PropertyChanged subscription is
                        // kept.
                        Brightness.Value = item.Value;
                        break;
                    case 4:
                        Behavior.Value = item.Value;
                        break;
                    default:
                        break;
                }
            }
            // ColorSetting is null for single colour, which has no colour items.
            ColorSetting?.SetColor(controlItems);
        }

        public List<ControlItem> GetControlItems()
        {
            // Builds copies in the order Brightness, Behavior, then colour items, so callers
            // cannot edit the fields through the returned list.
            List<ControlItem> subItems = new List<ControlItem>();

            if (brightnessSupported)
            {
                subItems.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
            }
            if (behaviorSupported)
            {
                subItems.Add(new ControlItem(Behavior.Index, Behavior.Value, Behavior.Supported));
            }
            if (ColorSetting != null) subItems.AddRange(ColorSetting.GetControlItems());

            return subItems;
        }
    }
}
