/*
 * Models a single-colour power-state indicator with two PowerState_Single states: S0 on indices 0
 * and 1, and S3 on indices 6 and 7. These are the same base indices the two states have in the
 * multi-colour indicator. The indicator's colour is read from S0. ControlItems joins S0's list and
 * then S3's list, and its setter passes the full list to both states. Changes to each state's
 * brightness and behaviour items go through UpdateControlItem to ControlItemChanged.
 */
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace NucLedMgr.Models.Indicators
{
	using Interfaces;
	using Newtonsoft.Json;

	[JsonObject(MemberSerialization.OptIn)]
	public class PowerStateIndicator_Single : IIndicator
	{
		[JsonProperty]
		public PowerState_Single S0;
		[JsonProperty]
		public PowerState_Single S3;

		[JsonProperty]
		public bool S0Supported;
		[JsonProperty]
		public bool S3Supported;

		[JsonProperty]
		public IndicatorType IndicatorType => IndicatorType.PowerState;
		/// <summary>
		/// Always SingleColor. Neither constructor reads its colorType argument.
		/// </summary>
		[JsonProperty]
		public ColorType ColorType => ColorType.SingleColor;
		public string IndicatorName => _indicatorName;
		[JsonProperty]
		public IColor ColorSetting { get; set; }

		[JsonProperty]
		public List<ControlItem> ControlItems
		{
			get => GetControlItems();
			set => SetControlItems(value);
		}

		public event EventHandler<ControlItem> ControlItemChanged;
		private void UpdateControlItem(object sender, PropertyChangedEventArgs e)
		{
			OnControlItemChanged((ControlItem)sender);
		}
		protected virtual void OnControlItemChanged(ControlItem e)
		{
			ControlItemChanged?.Invoke(this, e);
		}

		private readonly string _indicatorName = (string)System.Windows.Application.Current.Resources["PowerStateIndicatorString"];
		public PowerStateIndicator_Single(ColorType colorType, BitArray supportedControlItems, Color color)
		{
			// Both states get the same colour from the caller.
			S0 = new PowerState_Single(0, 1, supportedControlItems, color);
			S3 = new PowerState_Single(6, 7, supportedControlItems, color);
			S0Supported = S0.SupportedState;
			S3Supported = S3.SupportedState;
			// Only S0's colour is exposed. S3's colour is not reachable through ColorSetting.
			ColorSetting = S0.Color;
			S0.Brightness.PropertyChanged += UpdateControlItem;
			S0.Behavior.PropertyChanged += UpdateControlItem;
			S3.Brightness.PropertyChanged += UpdateControlItem;
			S3.Behavior.PropertyChanged += UpdateControlItem;
		}

		[JsonConstructor]
		public PowerStateIndicator_Single(ColorType colorType, List<ControlItem> controlItems)
		{
			// The saved list is not searched for colour, so both states start blue whatever was
			// saved.
			Color s0Color = Colors.Blue;
			// FirstOrDefault takes the first item with a matching index, so any later duplicates
			// are ignored.
			var s0B = controlItems.FirstOrDefault(s => s.Index == 0) ?? new ControlItem(0, false);
			var s0BHB = controlItems.FirstOrDefault(s => s.Index == 1) ?? new ControlItem(1, false);
			// The argument order is behaviour first, then brightness, matching the constructor
			// signature. An index missing from the list gives an unsupported item.
			S0 = new PowerState_Single(s0BHB, s0B, s0Color);

			Color s3Color = Colors.Blue;
			var s3B = controlItems.FirstOrDefault(s => s.Index == 6) ?? new ControlItem(6, false);
			var s3BHB = controlItems.FirstOrDefault(s => s.Index == 7) ?? new ControlItem(7, false);
			// S3 is built the same way from indices 6 and 7.
			S3 = new PowerState_Single(s3BHB, s3B, s3Color);
			S0Supported = S0.SupportedState;
			S3Supported = S3.SupportedState;
			ColorSetting = S0.Color;
			S0.Brightness.PropertyChanged += UpdateControlItem;
			S0.Behavior.PropertyChanged += UpdateControlItem;
			S3.Brightness.PropertyChanged += UpdateControlItem;
			S3.Behavior.PropertyChanged += UpdateControlItem;
		}

		/// <summary>
		/// Json.NET sets the saved S0 and S3 after the constructor, so their items get the
		/// handlers here. Each is removed first, so an item kept from the constructor has one.
		/// </summary>
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			foreach (var item in new[] { S0.Brightness, S0.Behavior, S3.Brightness, S3.Behavior })
			{
				item.PropertyChanged -= UpdateControlItem;
				item.PropertyChanged += UpdateControlItem;
			}
		}

		/// <summary>
		/// Unlike the multi-colour indicator, both states get the list with no supported check, and
		/// the call runs on the caller's thread.
		/// </summary>
		public void SetControlItems(List<ControlItem> controlItems)
		{
			S0.SetControlItems(controlItems);
			S3.SetControlItems(controlItems);
		}
		public List<ControlItem> GetControlItems()
		{
			// The order is S0's items and then S3's.
			var controlItems = S0.GetControlItems();
			controlItems.AddRange(S3.GetControlItems());
			return controlItems;
		}
	}
}
