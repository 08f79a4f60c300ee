/*
 * Declares a color setting that converts to and from control items and exposes current and
 * supported colors.
 */
using NucLedMgr.Models;
using System.Collections.Generic;
using System.Windows.Media;

namespace NucLedMgr.Interfaces
{
    public interface IColor
    {
        void SetColor(List<ControlItem> controlItems);
        List<ControlItem> GetControlItems();
        Color CurrentColor { get; set; }
        List<Color> SupportedColors { get; }
    }
}
