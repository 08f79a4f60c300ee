/*
 * HDD-activity indicator model for a single-colour LED whose only adjustable item is Behavior at
 * index 4. Brightness at index 0 is kept as a placeholder pinned to 100: the JSON constructor,
 * SetControlItems and GetControlItems all write or report 100 in place of any incoming value.
 * ColorType always reports SingleColor, and the colour setting is a SingleColor object that
 * GetControlItems never reads.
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
    public class HDDIndicator_Single : IIndicator
    {
        public ControlItem Brightness, Behavior;

        /// <summary>
        /// Getter only, so the value is serialized but never read back.
        /// </summary>
        [JsonProperty]
        public IndicatorType IndicatorType
        {
             get {  return IndicatorType.HddActivity; }
        }

        /// <summary>
        /// Fixed at SingleColor; there is no setter.
        /// </summary>
        [JsonProperty]
        public ColorType ColorType
        {
            get
            {   //This is a Single-color indicator
                return ColorType.SingleColor;
            }
        }

        [JsonProperty]
        public List<ControlItem> ControlItems { get { return GetControlItems(); } set { SetControlItems(value); } }

        /// <summary>
        /// Requires Application.Current to be set when the object is created.
        /// </summary>
        private readonly string _indicatorName = (string) Application.Current.Resources["HDDIndicatorString"];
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
        public HDDIndicator_Single(ColorType colorType, BitArray supportedControlItems, Color color)
        {
            // Control items come from the bitmask; the colour comes only from the color argument.
            InitializeControlItems(supportedControlItems);
            InitializeColor(color);
        }

        // HDD Activity with a single color has no Brightness
        [JsonConstructor]
        public HDDIndicator_Single(ColorType colorType, List<ControlItem> controlItems)
        {
            // An index missing from the list keeps an unsupported place holder.
            Brightness = new ControlItem(0x00, false);
            Behavior = new ControlItem(0x04, false);
            foreach (var item in controlItems)
            {
                switch (item.Index)
                {   //Index=0 corresponds to Brightness
                    case 0:
                        // The saved brightness value is ignored and replaced by 100; only the
                        // item's presence matters.
                        Brightness = new ControlItem(item.Index, 100, true);
                        break;
                    case 4:
                        Behavior = new ControlItem(item.Index, item.Value, true);
                        break;
                    
                    default:
                        break;
                }
            }
            // Subscribing after the loop attaches the handler only to the final objects, not to
            // the placeholders they replaced.
            Brightness.PropertyChanged += UpdateControlItem;
            Behavior.PropertyChanged += UpdateControlItem;
            // Colour is never written into the control-item list, so a deserialized instance
            // always starts blue.
            Color color = Colors.Blue;
            InitializeColor(color);
        }

        /// <summary>
        /// Unlike the multi-colour models, this leaves ColorSetting untouched.
        /// </summary>
        public void SetControlItems(List<ControlItem> controlItems)
        {
            foreach (var item in controlItems)
            {
                switch (item.Index)
                {
                    case 0:  //0=Brightness
                        //Brightness is not supported for this indicator
                        Brightness.Value = 100;
                        break;
                    case 4:  // 4=Behavior
                        // Updates the existing Behavior item in place, so its subscription is
                        // kept.
                        Behavior.Value = item.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        public List<ControlItem> GetControlItems()
        {
            List<ControlItem> subItems = new List<ControlItem>();

            // For HDD Indictor_Single there is no brightness control item
            if (Brightness.Supported)
            {
                // Reports a fixed 100 rather than Brightness.Value.
                subItems.Add(new ControlItem(Brightness.Index, 100, Brightness.Supported));
            }
            if (Behavior.Supported)
            {
                subItems.Add(new ControlItem(Behavior.Index, Behavior.Value, Behavior.Supported));
            }
            // There are no secondary color ControlItems on Single color indicators
            return subItems;
        }

        private void InitializeControlItems(BitArray supportedItems)
        {
            // Development note - HDD Indicator_Single does not have a brightness
            // control item

            bool behaviorSupported = false;
            bool brightnessSupported = false;
            // Scans every bit, but only bits 0 and 4 are used; a shorter or empty BitArray leaves
            // the missing flags false.
            for (int i = 0; i < supportedItems.Count; i++)
            {
                switch (i)
                {
                    case 0:
                        brightnessSupported = supportedItems[i];
                        break;
                    case 4:
                        behaviorSupported = supportedItems[i];
                        break;
                    default:
                        break;
                }
            }
            
            // Support is recorded only in each item's Supported property, which GetControlItems
            // checks.
            Behavior = new ControlItem(0x04, behaviorSupported);
            Behavior.PropertyChanged += UpdateControlItem;
            // Although the HDD Indicator_Single does not have brightness control
            // item, we still need a place holder for when the Brightness is reset
            Brightness = new ControlItem(0x00, brightnessSupported);
            Brightness.PropertyChanged += UpdateControlItem;
        }

        private void InitializeColor(Color color)
        {
                // No change handler is passed here, unlike the multi-colour models.
                ColorSetting = new SingleColor(color);
        }

    }
}
