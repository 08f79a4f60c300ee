/*
 * Holds one power state's brightness and behaviour control items plus a fixed single colour, built
 * either from a hardware support mask or from saved items. GetControlItems reports copies of the
 * supported items, and SetControlItems writes values back by matching each incoming item's index
 * against the two stored indices.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace NucLedMgr.Models.Indicators
{
	using Interfaces;
	using Newtonsoft.Json;

	/// <summary>
	/// Unlike the multi variant, a state here counts as supported only when both brightness and
	/// behaviour are supported.
	/// </summary>
	[JsonObject]
	public class PowerState_Single
	{
		[JsonProperty]
		public ControlItem Brightness;
		[JsonProperty]
		public ControlItem Behavior;
		[JsonProperty]
		public bool SupportedState;
		[JsonProperty]
		public IColor Color { get; set; }
		public PowerState_Single(byte brightnessIndex, byte behaviorIndex, BitArray supportedItems, Color color)
		{
			InitializeControlItems(brightnessIndex, behaviorIndex, supportedItems, color);
		}
		private void InitializeControlItems(byte brightnessIndex, byte behaviorIndex, BitArray supportedItems, Color color)
		{
			bool behaviorSupported = false;
			bool brightnessSupported = false;

			// An index past the end of the mask leaves that item unsupported. For example, a 4-bit
			// mask with behaviour index 7 gives behaviourSupported false.
			if (behaviorIndex < supportedItems.Count)
			{
				behaviorSupported = supportedItems[behaviorIndex];
			}
			if (brightnessIndex < supportedItems.Count)
			{
				brightnessSupported = supportedItems[brightnessIndex];
			}
			Behavior = new ControlItem(behaviorIndex, behaviorSupported);
			Brightness = new ControlItem(brightnessIndex, brightnessSupported);
			SupportedState = Brightness.Supported && Behavior.Supported;
			// The colour is wrapped in a SingleColor and never becomes a control item, so
			// GetControlItems does not report it.
			Color = new SingleColor(color);
		}

		[JsonConstructor]
		public PowerState_Single(ControlItem behavior, ControlItem brightness, Color stateColor)
		{
			// New item objects are stored, so later changes here do not reach the caller's items.
			Behavior = new ControlItem(behavior.Index, behavior.Value, behavior.Supported);
			Brightness = new ControlItem(brightness.Index, brightness.Value, brightness.Supported);
			SupportedState = Brightness.Supported && Behavior.Supported;
			Color = new SingleColor(stateColor);
		}

		public List<ControlItem> GetControlItems()
		{
			List<ControlItem> controlItems = new List<ControlItem>();
			if (Brightness.Supported)
			{
				// The list holds new objects, so editing it leaves this state unchanged. Values
				// must come back through SetControlItems.
				controlItems.Add(new ControlItem(Brightness.Index, Brightness.Value, Brightness.Supported));
			}
			if (Behavior.Supported)
			{
				controlItems.Add(new ControlItem(Behavior.Index, Behavior.Value, Behavior.Supported));
			}
			return controlItems;
		}

		/// <summary>
		/// Stops after two matches. A duplicate of one index counts twice, so a later matching item
		/// for the other index would be skipped.
		/// </summary>
		public void SetControlItems(List<ControlItem> controlItems)
		{
			int count = 0;
			foreach (var item in controlItems)
			{
				// Brightness is checked first, so if both items share an index, only brightness is
				// set.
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
				if (count == 2)
				{
					break;
				}
			}
		}
	}
}
