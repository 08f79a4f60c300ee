/*
 * Models one power state: brightness, behaviour and frequency control items plus a colour setting
 * on its own indices. SupportedState is true when at least one of the three items is supported.
 * One constructor builds the items from indices and a bit array of supported items. Another takes
 * existing items as they are. The parameterless one lets Json.NET fill the fields. The caller's
 * handler is subscribed to each item and passed to the colour setting, so every change reaches the
 * owning indicator.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Media;

namespace NucLedMgr.Models.Indicators
{
	using Interfaces;
	using Newtonsoft.Json;

	/// <summary>
	/// Only the JsonProperty members are saved, so the three private flags below are not. After
	/// loading, support is read from each item's Supported flag.
	/// </summary>
	[JsonObject]
	public class PowerState_Multi
	{
		[JsonProperty]
		public ControlItem Brightness;
		[JsonProperty]
		public ControlItem Frequency;
		[JsonProperty]
		public ControlItem Behavior;
		[JsonProperty]
		public bool SupportedState;
		/// <summary>
		/// These flags are used only while building from a bit array. GetControlItems reads each
		/// item's Supported flag.
		/// </summary>
		private bool behaviorSupported;
		private bool brightnessSupported;
		private bool frequencySupported;
		[JsonProperty]
		public IColor ColorSetting { get; set; }
		public PowerState_Multi(byte brightnessIndex, byte behaviorIndex, byte frequencyIndex, byte colorRedIndex, byte greenIndex, byte blueIndex, BitArray supportedItems, ColorType colorType, Color color, PropertyChangedEventHandler controlItemChanged)
		{
			InitializeControlItems(brightnessIndex, behaviorIndex, frequencyIndex, supportedItems);
			InitializeColor(colorRedIndex, greenIndex, blueIndex, colorType, color, controlItemChanged);
			// The handlers are attached after InitializeControlItems, which must run first so the
			// items exist.
			Brightness.PropertyChanged += controlItemChanged;
			Behavior.PropertyChanged += controlItemChanged;
			Frequency.PropertyChanged += controlItemChanged;
		}

		/// <summary>
		/// Takes the items as given and keeps their Supported flags.
		/// </summary>
		public PowerState_Multi(ControlItem brightness, ControlItem behavior, ControlItem frequency, byte colorRedIndex, byte greenIndex, byte blueIndex, ColorType colorType, Color color, PropertyChangedEventHandler controlItemChanged)
		{
			Brightness = brightness;
			Behavior = behavior;
			Frequency = frequency;
			Brightness.PropertyChanged += controlItemChanged;
			Behavior.PropertyChanged += controlItemChanged;
			Frequency.PropertyChanged += controlItemChanged;
			// Example: brightness supported, behaviour and frequency not, gives SupportedState
			// true.
			SupportedState = Brightness.Supported || Behavior.Supported || Frequency.Supported;
			InitializeColor(colorRedIndex, greenIndex, blueIndex, colorType, color, controlItemChanged);
		}
		[JsonConstructor]
		public PowerState_Multi() { }

		private void InitializeControlItems(byte brightnessIndex, byte behaviorIndex, byte frequencyIndex, BitArray supportedItems)
		{
			// An index past the end of the array leaves that flag false. Example: an array of
			// length 6 given indices 6, 7 and 8 gives three unsupported items and SupportedState
			// false.
			if (behaviorIndex < supportedItems.Count)
			{
				behaviorSupported = supportedItems[behaviorIndex];
			}
			if (brightnessIndex < supportedItems.Count)
			{
				brightnessSupported = supportedItems[brightnessIndex];
			}
			if (frequencyIndex < supportedItems.Count)
			{
				frequencySupported = supportedItems[frequencyIndex];
			}
			Behavior = new ControlItem(behaviorIndex, behaviorSupported);
			Brightness = new ControlItem(brightnessIndex, brightnessSupported);
			Frequency = new ControlItem(frequencyIndex, frequencySupported);
			SupportedState = behaviorSupported || brightnessSupported || frequencySupported;
		}

		private void InitializeColor(byte colorRedIndex, byte greenIndex, byte blueIndex, ColorType colorType, Color color, PropertyChangedEventHandler controlItemChanged)
		{
			// Dual colours use only colorRedIndex. greenIndex and blueIndex matter only for RGB.
			if (colorType == ColorType.DualAmber)
			{
				ColorSetting = new DualColor_Amber(colorRedIndex, color, controlItemChanged);
			}
			else if (colorType == ColorType.DualWhite)
			{
				ColorSetting = new DualColor_White(colorRedIndex, color, controlItemChanged);
			}
			else if (colorType == ColorType.RGB)
			{
				ColorSetting = new RGBColor(colorRedIndex, greenIndex, blueIndex, color, controlItemChanged);
			}
		}

		public List<ControlItem> GetControlItems()
		{
			// Items are returned as copies, in the order brightness, behaviour, frequency, and
			// only if supported. All colour items follow.
			List<ControlItem> controlItems = new List<ControlItem>();
			if (Brightness.Supported)
			{
				controlItems.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
			}
			if (Behavior.Supported)
			{
				controlItems.Add(new ControlItem(Behavior.Index, Behavior.Value, Behavior.Supported));
			}
			if (Frequency.Supported)
			{
				controlItems.Add(new ControlItem(Frequency.Index, Frequency.Value, Frequency.Supported));
			}
			controlItems.AddRange(ColorSetting.GetControlItems());
			return controlItems;
		}

		/// <summary>
		/// Control values are applied in a background task that is waited for, then the colour is
		/// applied on the caller's thread. The loop stops after three matches, so a duplicate index
		/// can use up that count.
		/// </summary>
		public void SetControlItems(List<ControlItem> controlItems)
		{
			Task.Run(() =>
			{
				int count = 0;
				foreach (var item in controlItems)
				{
					// Items are matched by index against this state's three items. Indices that
					// belong to other states or to colours fall through.
					if (item.Index == Brightness.Index)
					{
						Brightness.Value = item.Value;
						count++;
					}
					else if (item.Index == Behavior.Index)
					{
						Behavior.Value = item.Value;
						count++;
					}
					else if (item.Index == Frequency.Index)
					{
						Frequency.Value = item.Value;
						count++;
					}
					// Example: a list [0:5, 0:7, 1:2, 2:1] with brightness at 0 reaches a count of
					// 3 at 1:2, so frequency never gets its value of 1.
					if (count >= 3)
					{
						break;
					}
				}
			}).Wait();
			// The colour setting receives the whole list, not just the matched items.
			ColorSetting.SetColor(controlItems);
		}
	}
}
