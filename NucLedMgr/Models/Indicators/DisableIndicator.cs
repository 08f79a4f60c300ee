using NucLedMgr.Interfaces;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System;

namespace NucLedMgr.Models.Indicators
{
    [JsonObject(MemberSerialization.OptIn)]
    class DisableIndicator : IIndicator
    {
        [JsonProperty]
        public IndicatorType IndicatorType
        {
            get { return IndicatorType.Disable; }
            // The setter ignores the value so that deserialization cannot change the fixed type.
            set { return; }
        }
        /// <summary>
        /// Reading the name needs a running WPF Application that holds this resource key; otherwise
        /// construction fails.
        /// </summary>
        private readonly string _indicatorName = (string)Application.Current.Resources["DisabledIndicatorString"];
        public string IndicatorName { get { return _indicatorName; } }

        // IIndicator functions

        public ColorType ColorType { get; set; }

        /// <summary>
        /// Serialized as an empty list, because a disabled indicator owns no control items.
        /// </summary>
        [JsonProperty]
        public List<ControlItem> ControlItems { get { return GetControlItems(); } set { SetControlItems(value); } }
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
        public DisableIndicator(ColorType colorType, BitArray supportedControlItems = null)
        {
            ColorType = colorType;
            // We're not using any control Items
            // The color settings needs to be black
            ColorSetting = new RGBColor(0x00, 0x00, 0x00, System.Windows.Media.Color.FromRgb(0x00, 0x00, 0x00), new System.ComponentModel.PropertyChangedEventHandler(UpdateControlItem));
        }
        public List<ControlItem> GetControlItems()
        {
            // Class has no control items, return a blank list
            return new List<ControlItem>();
        }

        /// <summary>
        /// Clear acts on the new list returned by the getter, so the value passed in is ignored and
        /// no state changes.
        /// </summary>
        public void SetControlItems(List<ControlItem> controlItems)
        {
            // Since there are no supported control items, we don't want to give
            // this a color, just clear out the list of control items
            ControlItems.Clear();
        }
    }
}
