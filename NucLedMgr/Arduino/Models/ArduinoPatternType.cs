/*
 * Lists the LED animation patterns an Arduino zone can run. Each value carries a Description
 * attribute whose text matches its member name, for display.
 */
using NucLedMgr.Arduino.Interfaces;
using NucLedMgr.Arduino.Models;
using SerialDeviceAccessLibrary;
using System.ComponentModel;

namespace NucLedMgr.Arduino.Models
{
    public enum ArduinoPatternType
    {
        /// <summary>
        /// Off is value 0, so a default-initialized pattern type is Off.
        /// </summary>
        [Description("Off")] Off,
        [Description("Solid")] Solid,
        [Description("Pulse")] Pulse,
        [Description("Breathing")] Breathing,
        [Description("Strobing")] Strobing,
        [Description("PulseTrainLH")] PulseTrainLH,
        [Description("PulseTrainHL")] PulseTrainHL,
        [Description("PulseTrainBounce")] PulseTrainBounce,
        [Description("ProjectSpecific1")] ProjectSpecific1,
        [Description("ProjectSpecific2")] ProjectSpecific2,
    }
}
