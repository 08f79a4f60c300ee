/*
 * Models a power-limit indicator with two control items, indication at index 0 and brightness at
 * index 1, plus a colour setting whose items start at index 2. Three constructors cover the three
 * sources: a bit array of supported items with a colour, saved items with a colour object, and raw
 * items whose indices 2 to 4 hold red, green and blue. Every item's PropertyChanged goes to
 * UpdateControlItem, which raises ControlItemChanged with that item. The ControlItems getter
 * builds fresh copies through GetControlItems, and the setter writes values back through
 * SetControlItems.
 */
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;

namespace NucLedMgr.Models.Indicators
{
	using Interfaces;
	using Newtonsoft.Json;
	using System.Windows;

	/// <summary>
	/// Only members marked JsonProperty are saved, so Brightness and Indication travel inside
	/// ControlItems rather than as fields.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class PowerLimitIndicator_Multi : IIndicator
	{
		public ControlItem Brightness;
		public ControlItem Indication;
		/// <summary>
		/// Read once per instance from the running WPF application's resources, so
		/// Application.Current must exist when the object is built.
		/// </summary>
		private readonly string _indicatorName = (string)Application.Current.Resources["PowerLimitIndicatorString"];
		/// <summary>
		/// These two flags decide whether GetControlItems emits the matching item.
		/// </summary>
		private bool indicationSupported;
		private bool brightnessSupported;

		[JsonProperty]
		public IndicatorType IndicatorType => IndicatorType.PowerLimit;

		[JsonProperty]
		public ColorType ColorType { get; private set; }
		[JsonProperty]
		public List<ControlItem> ControlItems
		{
			// Each read builds a new list of copies, so editing the returned items does not change
			// the indicator.
			get => GetControlItems();
			set => SetControlItems(value);
		}
		public string IndicatorName => _indicatorName;

		[JsonProperty]
		public IColor ColorSetting { get; set; }

		public event EventHandler<ControlItem> ControlItemChanged;
		private void UpdateControlItem(object sender, PropertyChangedEventArgs e)
		{
			// The sender is cast to ControlItem, so anything wired to this handler must be a
			// ControlItem or the cast throws.
			OnControlItemChanged((ControlItem)sender);
		}
		protected virtual void OnControlItemChanged(ControlItem e)
		{
			ControlItemChanged?.Invoke(this, e);
		}

		public PowerLimitIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color)
		{
			ColorType = colorType;
			InitializeControlItems(supportedControlItems);
			// The colour is built after the items. ColorSetting stays null for colour types other
			// than the three handled in InitializeColor.
			InitializeColor(color);
		}
		[JsonConstructor]
		public PowerLimitIndicator_Multi(ColorType colorType, List<ControlItem> controlItems, IColor colorSetting)
		{
			foreach (var item in controlItems)
			{
				switch (item.Index)
				{
					case 0:
						// A fresh item is built and marked supported, whatever flag the saved item
						// had.
						Indication = new ControlItem(item.Index, item.Value, true);
						Indication.PropertyChanged += UpdateControlItem;
						indicationSupported = true;
						break;
					case 1:
						Brightness = new ControlItem(item.Index, item.Value, true);
						Brightness.PropertyChanged += UpdateControlItem;
						brightnessSupported = true;
						break;
				}
			}
			ColorType = colorType;
			ColorSetting = colorSetting;
			// This runs SetControlItems, which needs Indication and Brightness to
			// exist. A saved list without index 0 or 1 leaves that field null.
			ControlItems = controlItems;
		}
		/// <summary>
		/// Rebuilds from raw control items with white as the default colour.
		/// </summary>
		public PowerLimitIndicator_Multi(ColorType colorType, List<ControlItem> controlItems)
		{
			// If indices 2 to 4 are missing, each channel stays 255, which gives white.
			byte red = 255, green = 255, blue = 255;
			ColorType = colorType;
			foreach (var item in controlItems)
			{
				switch (item.Index)
				{
					case 0:
						Indication = new ControlItem(item.Index, item.Value, true);
						Indication.PropertyChanged += UpdateControlItem;
						indicationSupported = true;
						break;
					case 1:
						Brightness = new ControlItem(item.Index, item.Value, true);
						Brightness.PropertyChanged += UpdateControlItem;
						brightnessSupported = true;
						break;
					case 2:
						red = item.Value;
						break;
					case 3:
						green = item.Value;
						break;
					case 4:
						blue = item.Value;
						break;
				}
			}
			// Item 2 is the red channel, item 3 the green and item 4 the blue.
			var color = Color.FromRgb(red, green, blue);
			// Example: items {0:1, 2:255, 3:0, 4:0} give indication 1 and a red colour of (255, 0,
			// 0), which InitializeColor wraps according to ColorType.
			InitializeColor(color);
		}
		/// <summary>
		/// Only indices 0 and 1 are written here. The whole list also goes to ColorSetting, and a
		/// null ColorSetting skips the colour.
		/// </summary>
		public void SetControlItems(List<ControlItem> controlItems)
		{
			foreach (var item in controlItems)
			{
				switch (item.Index)
				{
					case 0:
						Indication.Value = item.Value;
						break;
					case 1:
						Brightness.Value = item.Value;
						break;
				}
			}
			ColorSetting?.SetColor(controlItems);
		}
		public List<ControlItem> GetControlItems()
		{
			List<ControlItem> controlItems = new List<ControlItem>();
			if (brightnessSupported)
			{
				// Brightness comes before indication in the output, the reverse of the index
				// order.
				controlItems.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
			}
			if (indicationSupported)
			{
				controlItems.Add(new ControlItem(Indication.Index, Indication.Value, Indication.Supported));
			}
			if (ColorSetting != null) controlItems.AddRange(ColorSetting.GetControlItems());
			return controlItems;
		}

		private void InitializeControlItems(BitArray supportedItems)
		{
			// The bounds checks leave a flag false when the array is short. Example: an array of
			// length 1 holding true gives indication supported and brightness unsupported.
			if (0 < supportedItems.Count)
			{
				indicationSupported = supportedItems[0];
			}
			if (1 < supportedItems.Count)
			{
				brightnessSupported = supportedItems[1];
			}
			// Both items are always created, even when unsupported, so SetControlItems has an item
			// to write on this path.
			Indication = new ControlItem(0, indicationSupported);
			Indication.PropertyChanged += UpdateControlItem;

			Brightness = new ControlItem(1, brightnessSupported);
			Brightness.PropertyChanged += UpdateControlItem;
		}
		private void InitializeColor(Color color)
		{
			// Dual colours take the single index 2. RGB takes 2, 3 and 4, the same channels the
			// raw-items constructor reads.
			if (ColorType == ColorType.DualAmber)
			{
				ColorSetting = new DualColor_Amber(2, color, UpdateControlItem);
			}
			else if (ColorType == ColorType.DualWhite)
			{
				ColorSetting = new DualColor_White(2, color, UpdateControlItem);
			}
			else if (ColorType == ColorType.RGB)
			{
				ColorSetting = new RGBColor(2, 3, 4, color, UpdateControlItem);
			}
		}
	}
}
