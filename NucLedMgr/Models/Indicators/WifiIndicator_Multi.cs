/*
 * Models a Wi-Fi LED indicator whose settings are a brightness control item at index 0, followed
 * by colour items from a colour model that starts at index 1. It is built either from a hardware
 * support bit array plus an initial colour, or rebuilt from a saved item list through the JSON
 * constructor. Reading ControlItems returns copies of brightness and the colour model's items,
 * while writing routes index 0 to brightness and hands the whole list to the colour model. Changes
 * to the brightness item and to the colour model's items are re-raised as ControlItemChanged
 * carrying the changed item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using NucLedMgr.Interfaces;
using Prism.Mvvm;

namespace NucLedMgr.Models.Indicators {
    /// <summary>
    /// Opt-in serialization writes only the [JsonProperty] members, so Brightness reaches JSON only
    /// through ControlItems.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class WifiIndicator_Multi : BindableBase, IIndicator {
        private readonly string _indicatorName = (string)Application.Current.Resources["WiFiIndicatorString"];

        public ControlItem Brightness;

        /// <summary>
        /// This constructor leaves brightness unsupported and sets no colour model, so ControlItems
        /// reads as an empty list until an index 0 item is written.
        /// </summary>
        public WifiIndicator_Multi(ColorType colorType) {
            ColorType = colorType;
            Brightness = new ControlItem(0, false);
            Brightness.PropertyChanged += UpdateControlItem;
        }

        public WifiIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color) {
            // ColorType has to be set before InitializeColor, which switches on it to choose the
            // colour model.
            ColorType = colorType;
            InitializeControlItems(supportedControlItems);
            InitializeColor(color);
        }

        [JsonConstructor]
        public WifiIndicator_Multi(ColorType colorType, List<ControlItem> controlItems) {
            ColorType = colorType;

            // Each channel starts at 255, so a colour index missing from the saved list leaves
            // that channel at full value.
            byte r = 255;
            byte b = 255;
            byte g = 255;
            // Brightness is index 0 and the colour channels follow at 1 to 3.
            foreach (ControlItem item in controlItems) {
                // For example, the saved items {0:50}, {1:255}, {2:128} and {3:0} give a supported
                // brightness of 50 and a colour of FromRgb(255, 128, 0). Without an index 0 entry,
                // Brightness is never created.
                switch (item.Index) {
                    case 0:
                        Brightness = new ControlItem(item.Index, item.Value, true);
                        Brightness.PropertyChanged += UpdateControlItem;
                        break;
                    case 1:
                        r = item.Value;
                        break;
                    case 2:
                        g = item.Value;
                        break;
                    case 3:
                        b = item.Value;
                        break;
                }
            }
            // ColorSetting is still null at this point, so only brightness is applied here; the
            // colour comes from InitializeColor on the next lines.
            SetControlItems(controlItems);
            Color color = Color.FromRgb(r, g, b);
            InitializeColor(color);
        }

        [JsonProperty]
        public IndicatorType IndicatorType => IndicatorType.Wifi;

        [JsonProperty]
        public ColorType ColorType { get; private set; }

        [JsonProperty]
        public List<ControlItem> ControlItems {
            get => GetControlItems();
            set => SetControlItems(value);
        }

        [JsonProperty]
        public IColor ColorSetting { get; set; }
        public string IndicatorName => _indicatorName;
        public event EventHandler<ControlItem> ControlItemChanged;

        /// <summary>
        /// brightnessSupported decides whether GetControlItems emits the brightness item.
        /// </summary>
        private bool brightnessSupported;
        private bool blueSupported;
        private bool greenSupported;
        private bool redSupported;

        /// <summary>
        /// The colour model constructors also receive this handler, so colour items and brightness
        /// report through the same event.
        /// </summary>
        private void UpdateControlItem(object sender, PropertyChangedEventArgs e) {
            OnControlItemChanged((ControlItem)sender);
        }

        protected virtual void OnControlItemChanged(ControlItem e) {
            ControlItemChanged?.Invoke(this, e);
        }

        /// <summary>
        /// コントロールアイテムを設定する
        /// </summary>
        /// <param name="controlItems">コントロールアイテム</param>
        public void SetControlItems(List<ControlItem> controlItems) {            
            foreach (ControlItem item in controlItems) {
                // Any index 0 entry marks brightness as supported, whatever the hardware bits
                // said. Brightness is always non-null here, because both building paths create it
                // before they reach this point.
                if (item.Index == 0) {
                    Brightness.Value = item.Value;
                    brightnessSupported = true;
                }
            }
            // The null check covers the call from the restoring constructor, which runs before any
            // colour model exists.
            ColorSetting?.SetColor(controlItems);
        }

        /// <summary>
        ///     コントロールアイテムを取得する
        /// </summary>

        public List<ControlItem> GetControlItems() {
            // The items are new copies, always in the order brightness first and then the colour
            // model's items. Changing them does not affect this indicator.
            var items = new List<ControlItem>();
            if (brightnessSupported) {
                items.Add(new ControlItem(Brightness.Index, Brightness.Value, brightnessSupported));
            }
            if (ColorSetting != null) items.AddRange(ColorSetting.GetControlItems());
            return items;
        }

        /// <summary>
        ///     コントロールアイテムを初期化する
        /// </summary>
        /// <param name="supportedItems">ハードウェアでサポートされているアイテムからなるBitArray</param>
        private void InitializeControlItems(BitArray supportedItems) {
           
            // Bits past index 3 are ignored; the red, green and blue flags are recorded only here.
            for (var i = 0; i < supportedItems.Count; i++) {
                // The loop reads only as many bits as the array holds. An empty array therefore
                // leaves brightness and every colour flag false.
                switch (i) {
                    case 0:
                        brightnessSupported = supportedItems[i];
                        break;
                    case 1:
                        redSupported = supportedItems[i];
                        break;
                    case 2:
                        greenSupported = supportedItems[i];
                        break;
                    case 3:
                        blueSupported = supportedItems[i];
                        break;
                    default:
                        break;
                }
            }
            
            // Brightness is created even when unsupported, so SetControlItems can assign its value
            // without a null check.
            Brightness = new ControlItem(0, brightnessSupported);
            Brightness.PropertyChanged += UpdateControlItem;
        }

        /// <summary>
        /// LEDの色を初期化する
        /// </summary>
        /// <param name="color">LEDの色</param>
        private void InitializeColor(Color color) {
            // A ColorType outside these three cases leaves ColorSetting null. GetControlItems and
            // SetControlItems then handle brightness only.
            switch (ColorType) {
                case ColorType.DualAmber:
                    ColorSetting = new DualColor_Amber(1, color, UpdateControlItem);
                    break;
                case ColorType.DualWhite:
                    ColorSetting = new DualColor_White(1, color, UpdateControlItem);
                    break;
                case ColorType.RGB:
                    // Red, green and blue take indices 1, 2 and 3, directly after brightness at 0,
                    // matching the restoring constructor.
                    ColorSetting = new RGBColor(1, 2, 3, color, UpdateControlItem);
                    break;
            }
        }
    }
}
