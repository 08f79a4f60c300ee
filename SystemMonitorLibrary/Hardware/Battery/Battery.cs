using System.Windows.Forms;

namespace SystemMonitorLibrary.Hardware.Battery
{
    /// <summary>
    /// Represents the battery device.
    /// </summary>
    class Battery
    {
        /// <summary>
        /// Gets the battery information.
        /// </summary>
        /// <returns>BatteryInformationType object.</returns>
        public BatteryInformationType GetBatteryInformation()
        {
            /// If the system battery status is no system battery.
            if (System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus == BatteryChargeStatus.NoSystemBattery)
            {
                // Callers must handle null for systems without a battery.
                return null;
            }

            // Each property read queries the power status again, so the values can come from
            // different moments.
            BatteryInformationType batteryInformation = new BatteryInformationType();

            /// Gets the estimated charge remaining as percentage.
            batteryInformation.EstimatedChargeRemaining = $"{(100 * System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifePercent)}";

            /// If the system battery status is charging.
            if ((System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus & BatteryChargeStatus.Charging) == BatteryChargeStatus.Charging ||
                System.Windows.Forms.SystemInformation.PowerStatus.PowerLineStatus == PowerLineStatus.Online)
            {   
                // On AC power a full battery is not charging, and it is plugged in all the same.
                batteryInformation.EstimatedRunTime = "Plugged in";
            }
            else if (System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifeRemaining != -1)
            {
                // Seconds are divided by 60 with truncation. An unknown remaining time is -1 and
                // leaves the run time unset.
                batteryInformation.EstimatedRunTime = $"{System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifeRemaining / 60} minutes";
            }

            // The charge is always set on this path, and the run time unless it is unknown.
            return batteryInformation;
        }
    }
}
