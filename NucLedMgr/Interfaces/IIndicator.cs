/*
 * Declares an LED indicator: its type, name and color model, a color setting, and control items
 * that can be read, replaced and watched through a change event.
 */
using NucLedMgr.Models;
using System;
using System.Collections.Generic;

namespace NucLedMgr.Interfaces
{
    public interface IIndicator
    {
        IndicatorType IndicatorType { get; }
        string IndicatorName { get; }
        ColorType ColorType { get; }
        IColor ColorSetting { get; set; }
        List<ControlItem> ControlItems {get; set; }
        List<ControlItem> GetControlItems();
        void SetControlItems(List<ControlItem> controlItems);

        event EventHandler<ControlItem> ControlItemChanged;
    }
}
