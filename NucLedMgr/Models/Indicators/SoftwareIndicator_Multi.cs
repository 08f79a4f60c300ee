/*
 * Models a software-driven LED indicator as indexed control items: brightness at index 0,
 * behaviour at 1, frequency at 2, and colour from index 3 onwards. One constructor builds the
 * items from a hardware support bitmask and a starting colour, and the JSON constructor rebuilds
 * them from saved items. Each item's PropertyChanged, and the callback handed to the colour
 * setting, lead to UpdateControlItem, which re-raises the change as ControlItemChanged. Reading
 * ControlItems goes through GetControlItems and writing it goes through SetControlItems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using NucLedMgr.Interfaces;
using Prism.Events;
using Prism.Mvvm;

namespace NucLedMgr.Models.Indicators {
    /// <summary>
    /// Opt-in serialisation writes only the members marked JsonProperty, so the Brightness,
    /// Behavior and Frequency fields reach JSON only through ControlItems.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SoftwareIndicator_Multi : IIndicator {
        /// <summary>
        /// The display name is read from application resources at construction, so a running WPF
        /// Application with this resource is needed.
        /// </summary>
        private readonly string _indicatorName = (string)Application.Current.Resources["SoftwareIndicatorString"];
        private readonly IEventAggregator _events;
        /// <summary>
        /// These flags decide which of the three items GetControlItems reports.
        /// </summary>
        private bool behaviorSupported;
        private bool brightnessSupported;
        private bool frequencySupported;

        public ControlItem Brightness;
        public ControlItem Frequency;
        public ControlItem Behavior;

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="colorType">カラータイプ</param>
        /// <param name="supportedControlItems">サポートされているコントロールアイテム</param>
        /// <param name="color">LEDの色</param>
        public SoftwareIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color) {
            // ColorType must be assigned before InitializeColor, because that method switches on
            // it.
            ColorType = colorType;
            InitializeControlItems(supportedControlItems);
            InitializeColor(color);
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="colorType">カラータイプ</param>
        /// <param name="controlItems">コントロールアイテム</param>
        [JsonConstructor]
        public SoftwareIndicator_Multi(ColorType colorType, List<ControlItem> controlItems) {
            ColorType = colorType;

            // Channels default to 255, so missing colour entries fall back to full intensity; for
            // example, saved items holding only index 3 = 0 give the colour (0, 255, 255).
            byte r = 255;
            byte b = 255;
            byte g = 255;

            foreach (ControlItem item in controlItems) {
                // Indices outside 0–5 are ignored. With duplicate indices the last entry wins,
                // whether it is a replaced item or a channel value.
                switch (item.Index) {
                    case 0:
                        // Any index 0 entry marks brightness as supported.
                        Brightness = new ControlItem(item.Index, item.Value, true);
                        Brightness.PropertyChanged += UpdateControlItem;
                        brightnessSupported = true;
                        break;
                    case 1:
                        Behavior = new ControlItem(item.Index, item.Value, true);
                        Behavior.PropertyChanged += UpdateControlItem;
                        behaviorSupported = true;
                        break;
                    case 2:
                        Frequency = new ControlItem(item.Index, item.Value, true);
                        Frequency.PropertyChanged += UpdateControlItem;
                        frequencySupported = true;
                        break;
                    case 3:
                        r = item.Value;
                        break;
                    case 4:
                        g = item.Value;
                        break;
                    case 5:
                        b = item.Value;
                        break;
                }
            }
            // The value saved under index 3 is the red channel of the colour, index 4 the green
            // and index 5 the blue.
            Color color = Color.FromRgb(r, g, b);
            // A ColorType outside the three handled cases leaves ColorSetting null.
            InitializeColor(color);
        }

        /// <summary>
        ///     インジケータ タイプ
        /// </summary>
        [JsonProperty]
        public IndicatorType IndicatorType => IndicatorType.Software;

        /// <summary>
        ///     カラー タイプ
        /// </summary>
        [JsonProperty]
        public ColorType ColorType { get; private set; }

        /// <summary>
        ///     コントロール アイテム
        /// </summary>
        [JsonProperty]
        public List<ControlItem> ControlItems {
            // Each read builds a fresh list of new ControlItem objects. Editing them does not
            // reach this indicator's items, so changes must go back through the setter.
            get => GetControlItems();
            set => SetControlItems(value);
        }

        public string IndicatorName => _indicatorName;

        /// <summary>
        ///     LEDカラー設定
        /// </summary>
        [JsonProperty]
        public IColor ColorSetting { get; set; }

        /// <summary>
        /// Raised with this indicator as sender and the changed ControlItem as the argument.
        /// </summary>
        public event EventHandler<ControlItem> ControlItemChanged;

        private void UpdateControlItem(object sender, PropertyChangedEventArgs e) {
            // The cast requires that every sender routed here, including the colour setting's
            // callbacks, is a ControlItem.
            OnControlItemChanged((ControlItem)sender);
        }

        protected virtual void OnControlItemChanged(ControlItem e) {
            ControlItemChanged?.Invoke(this, e);
        }

        /// <summary>
        ///     コントロールアイテムを初期化する
        /// </summary>
        /// <param name="supportedItems">ハードウェアでサポートされているアイテムからなるBitArray</param>
        private void InitializeControlItems(BitArray supportedItems) {
            // Bit i marks support for index i, and a shorter array leaves the remaining flags
            // false. For example, a one-bit array set to true enables brightness only.
            if (supportedItems.Count > 1) {
                behaviorSupported = supportedItems[1];
            }
            if (supportedItems.Count > 0) {
                brightnessSupported = supportedItems[0];
            }
            if (supportedItems.Count > 2) {
                frequencySupported = supportedItems[2];
            }

            // All three items are created whether supported or not, so these fields are never null
            // after the bitmask constructor, and each item carries its own support flag.
            Behavior = new ControlItem(1, behaviorSupported);
            Behavior.PropertyChanged += UpdateControlItem;
            Brightness = new ControlItem(0, brightnessSupported);
            Brightness.PropertyChanged += UpdateControlItem;
            Frequency = new ControlItem(2, frequencySupported);
            Frequency.PropertyChanged += UpdateControlItem;
        }

        /// <summary>
        ///     LEDの色を初期化する
        /// </summary>
        /// <param name="color">LEDの色</param>
        private void InitializeColor(Color color) {
            switch (ColorType) {
                case ColorType.DualAmber:
                    // The dual-colour settings are given only index 3, whereas RGB uses three
                    // indices.
                    ColorSetting = new DualColor_Amber(3, color, UpdateControlItem);
                    break;
                case ColorType.DualWhite:
                    ColorSetting = new DualColor_White(3, color, UpdateControlItem);
                    break;
                case ColorType.RGB:
                    // Red, green and blue take indices 3, 4 and 5, matching the restoring
                    // constructor's switch.
                    ColorSetting = new RGBColor(3, 4, 5, color, UpdateControlItem);
                    break;
            }
        }

        /// <summary>
        /// コントロールアイテムを設定する
        /// </summary>
        /// <param name="controlItems">コントロールアイテム</param>
        public void SetControlItems(List<ControlItem> controlItems) {
            // Only indices 0–2 are applied here. The whole list, colour indices included, is then
            // passed on to the colour setting.
            foreach (ControlItem item in controlItems) {
                switch (item.Index) {
                    case 0:
                        // Only brightness and behaviour are marked supported here, frequency
                        // keeps its earlier flag.
                        Brightness.Value = item.Value;
                        brightnessSupported = true;
                        break;
                    case 1:
                        Behavior.Value = item.Value;
                        behaviorSupported = true;
                        break;
                    case 2:
                        Frequency.Value = item.Value;
                        break;
                }
            }
            // The null check covers a ColorType that InitializeColor did not handle.
            ColorSetting?.SetColor(controlItems);
        }

        /// <summary>
        ///     コントロールアイテムを取得する
        /// </summary>
        /// <returns>コントロールアイテム</returns>
        public List<ControlItem> GetControlItems() {
            // Output order is brightness, behaviour, frequency, then the colour setting's items,
            // which follows ascending index order.
            var items = new List<ControlItem>();
            if (brightnessSupported) {
                // The Supported value is copied from the item itself, not from the flag that
                // admitted it to the list.
                items.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
            }
            if (behaviorSupported) {
                items.Add(new ControlItem(Behavior.Index, Behavior.Value, Behavior.Supported));
            }
            if (frequencySupported) {
                items.Add(new ControlItem(Frequency.Index, Frequency.Value, Frequency.Supported));
            }
            if (ColorSetting != null) items.AddRange(ColorSetting.GetControlItems());
            return items;
        }
    }
}
