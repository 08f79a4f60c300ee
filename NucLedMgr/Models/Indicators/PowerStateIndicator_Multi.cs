/*
 * Models a multi-colour power-state indicator made of four PowerState_Multi states: S0, S3,
 * ReadyMode and S5. Each state owns six consecutive indices for brightness, behaviour, frequency,
 * red, green and blue, giving 0–5, 6–11, 12–17 and 18–23. The flat ControlItems list joins the
 * four states' lists. Its setter hands the full list to every supported state, and each state
 * picks out its own indices. All state items and colour settings report through UpdateControlItem,
 * which raises ControlItemChanged.
 */
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows.Media;
using System.ComponentModel;

namespace NucLedMgr.Models.Indicators
{
	using Interfaces;
	using Newtonsoft.Json;

	[JsonObject(MemberSerialization.OptIn)]
	public class PowerStateIndicator_Multi : BindableBase, IIndicator
	{
		/// <summary>
		/// The states are saved as objects next to the flat ControlItems list, so saved JSON holds
		/// both views of the same values.
		/// </summary>
		[JsonProperty]
		public PowerState_Multi S0;
		[JsonProperty]
		public PowerState_Multi S3;
		[JsonProperty]
		public PowerState_Multi ReadyMode;
		[JsonProperty]
		public PowerState_Multi S5;

		/// <summary>
		/// Each flag copies its state's SupportedState and gates whether SetControlItems touches
		/// that state.
		/// </summary>
		[JsonProperty]
		public bool S0Supported;
		[JsonProperty]
		public bool S3Supported;
		[JsonProperty]
		public bool ReadyModeSupported;
		[JsonProperty]
		public bool S5Supported;

		[JsonProperty]
		public IndicatorType IndicatorType => IndicatorType.PowerState;
		[JsonProperty]
		public ColorType ColorType { get; private set; }
		[JsonProperty]
		public List<ControlItem> ControlItems
		{
			get => GetControlItems();
			set => SetControlItems(value);
		}
		public string IndicatorName => _indicatorName;

		[JsonProperty]
		public IColor ColorSetting { get; set; }

		public event EventHandler<ControlItem> ControlItemChanged;
		private void UpdateControlItem(object sender, PropertyChangedEventArgs e)
		{
			OnControlItemChanged((ControlItem)sender);
		}
		protected virtual void OnControlItemChanged(ControlItem e)
		{
			ControlItemChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Same resource key as the single-colour power-state indicator.
		/// </summary>
		private readonly string _indicatorName = (string)System.Windows.Application.Current.Resources["PowerStateIndicatorString"];
		public PowerStateIndicator_Multi(ColorType colorType, BitArray supportedControlItems, Color color)
		{
			ColorType = colorType;
			// Each call passes six indices. S3, for example, uses 6 for brightness, 7 for
			// behaviour, 8 for frequency and 9–11 for the colour.
			S0 = new PowerState_Multi(0, 1, 2, 3, 4, 5, supportedControlItems, colorType, color, UpdateControlItem);
			S0Supported = S0.SupportedState;
			S3 = new PowerState_Multi(6, 7, 8, 9, 10, 11, supportedControlItems, colorType, color, UpdateControlItem);
			S3Supported = S3.SupportedState;
			ReadyMode = new PowerState_Multi(12, 13, 14, 15, 16, 17, supportedControlItems, colorType, color, UpdateControlItem);
			ReadyModeSupported = ReadyMode.SupportedState;
			S5 = new PowerState_Multi(18, 19, 20, 21, 22, 23, supportedControlItems, colorType, color, UpdateControlItem);
			S5Supported = S5.SupportedState;
			// Writes the current values back through SetControlItems, which waits for each
			// state's task.
			ControlItems = GetControlItems();
			// The indicator-level colour uses indices 3, 4 and 5, the same ones as S0's colour.
			InitializeColor(color);
		}

		[JsonConstructor]
		public PowerStateIndicator_Multi(ColorType colorType, List<ControlItem> controlItems)
		{
			ColorType = colorType;
			// Defaults are unsupported items with the right indices, so an index missing from the
			// saved list yields an unsupported item in place of a null.
			ControlItem s0Brightness = new ControlItem(0, false),
				s0Behavior = new ControlItem(1, false),
				s0Frequency = new ControlItem(2, false),
				s0LedR = new ControlItem(3, false),
				s0LedG = new ControlItem(4, false),
				s0LedB = new ControlItem(5, false),
				s3Brightness = new ControlItem(6, false),
				s3Behavior = new ControlItem(7, false),
				s3Frequency = new ControlItem(8, false),
				s3LedR = new ControlItem(9, false),
				s3LedG = new ControlItem(10, false),
				s3LedB = new ControlItem(11, false),
				readyBrightness = new ControlItem(12, false),
				readyBehavior = new ControlItem(13, false),
				readyFrequency = new ControlItem(14, false),
				readyLedR = new ControlItem(15, false),
				readyLedG = new ControlItem(16, false),
				readyLedB = new ControlItem(17, false),
				s5Brightness = new ControlItem(18, false),
				s5Behavior = new ControlItem(19, false),
				s5Frequency = new ControlItem(20, false),
				s5LedR = new ControlItem(21, false),
				s5LedG = new ControlItem(22, false),
				s5LedB = new ControlItem(23, false);

			foreach (var item in controlItems)
			{
				switch (item.Index)
				{
					case 0:
						// The saved item object itself is reused. The same holds for the other
						// three states.
						s0Brightness = item;
						break;
					case 1:
						s0Behavior = item;
						break;
					case 2:
						s0Frequency = item;
						break;
					case 3:
						s0LedR = item;
						break;
					case 4:
						s0LedG = item;
						break;
					case 5:
						s0LedB = item;
						break;
					case 6:
						s3Brightness = item;
						break;
					case 7:
						s3Behavior = item;
						break;
					case 8:
						s3Frequency = item;
						break;
					case 9:
						s3LedR = item;
						break;
					case 10:
						s3LedG = item;
						break;
					case 11:
						s3LedB = item;
						break;
					case 12:
						readyBrightness = item;
						break;
					case 13:
						readyBehavior = item;
						break;
					case 14:
						readyFrequency = item;
						break;
					case 15:
						readyLedR = item;
						break;
					case 16:
						readyLedG = item;
						break;
					case 17:
						readyLedB = item;
						break;
					case 18:
						s5Brightness = item;
						break;
					case 19:
						s5Behavior = item;
						break;
					case 20:
						s5Frequency = item;
						break;
					case 21:
						s5LedR = item;
						break;
					case 22:
						s5LedG = item;
						break;
					case 23:
						s5LedB = item;
						break;
				}
			}
			// The colour setting is rebuilt from the saved red, green and blue values, with only
			// the indices passed. Example: saved items 3:255, 4:0 and 5:0 give S0 a colour of
			// (255, 0, 0).
			S0 = new PowerState_Multi(s0Brightness, s0Behavior, s0Frequency, 3, 4, 5, colorType, Color.FromRgb(s0LedR.Value, s0LedG.Value, s0LedB.Value), UpdateControlItem);
			S0Supported = S0.SupportedState;
			S3 = new PowerState_Multi(s3Brightness, s3Behavior, s3Frequency, 9, 10, 11, colorType, Color.FromRgb(s3LedR.Value, s3LedG.Value, s3LedB.Value), UpdateControlItem);
			S3Supported = S3.SupportedState;
			ReadyMode = new PowerState_Multi(readyBrightness, readyBehavior, readyFrequency, 15, 16, 17, colorType, Color.FromRgb(readyLedR.Value, readyLedG.Value, readyLedB.Value), UpdateControlItem);
			ReadyModeSupported = ReadyMode.SupportedState;
			S5 = new PowerState_Multi(s5Brightness, s5Behavior, s5Frequency, 21, 22, 23, colorType, Color.FromRgb(s5LedR.Value, s5LedG.Value, s5LedB.Value), UpdateControlItem);
			S5Supported = S5.SupportedState;
			// This reapplies the saved values to the newly built states, one state at a time.
			ControlItems = controlItems;
			// The indicator-level colour is seeded from S0's channels only.
			InitializeColor(Color.FromRgb(s0LedR.Value, s0LedG.Value, s0LedB.Value));
		}

		/// <summary>
		/// Json.NET sets the four saved states after the constructor, so their items get the
		/// handlers here. Each is removed first, so an item kept from the constructor has one.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			foreach (var state in new[] { S0, S3, ReadyMode, S5 })
			{
				foreach (var item in new[] { state.Brightness, state.Behavior, state.Frequency })
				{
					item.PropertyChanged -= UpdateControlItem;
					item.PropertyChanged += UpdateControlItem;
				}
			}
		}

		private void InitializeColor(Color color)
		{
			if (ColorType == ColorType.DualAmber)
			{
				ColorSetting = new DualColor_Amber(3, color, UpdateControlItem);
			}
			else if (ColorType == ColorType.DualWhite)
			{
				ColorSetting = new DualColor_White(3, color, UpdateControlItem);
			}
			else if (ColorType == ColorType.RGB)
			{
				// RGB uses three indices, while the dual colours use only index 3.
				ColorSetting = new RGBColor(3, 4, 5, color, UpdateControlItem);
			}
		}

		public List<ControlItem> GetControlItems()
		{
			// The order is S0, S3, ReadyMode, S5. Each state adds its supported control items and
			// then all of its colour items. Example: an S0 with only brightness supported and an
			// RGB colour contributes indices 0, 3, 4 and 5.
			var controlItems = S0.GetControlItems();
			controlItems.AddRange(S3.GetControlItems());
			controlItems.AddRange(ReadyMode.GetControlItems());
			controlItems.AddRange(S5.GetControlItems());
			return controlItems;
		}

		public void SetControlItems(List<ControlItem> controlItems)
		{
			// Each state is updated in its own task, and each task is waited for before the next
			// starts. Property change events therefore fire off the calling thread.
			Task.Run(() =>
			{
				// Unsupported states are skipped, so their items keep their values even if the
				// list carries their indices.
				if (S0Supported)
				{
					S0.SetControlItems(controlItems);
				}
			}).Wait();
			Task.Run(() =>
			{
				if (S3Supported)
				{
					S3.SetControlItems(controlItems);
				}
			}).Wait();
			Task.Run(() =>
			{
				if (ReadyModeSupported)
				{
					ReadyMode.SetControlItems(controlItems);
				}
			}).Wait();
			Task.Run(() =>
			{
				if (S5Supported)
				{
					S5.SetControlItems(controlItems);
				}
			}).Wait();
		}
	}
}
