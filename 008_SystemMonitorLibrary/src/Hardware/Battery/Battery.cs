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
            if ((System.Windows.Forms.SystemInformation.PowerStatus.BatteryChargeStatus & BatteryChargeStatus.Charging) == BatteryChargeStatus.Charging)
            {   
                // Only the Charging flag is checked; plugged in but not charging falls to the else
                // branch.
                batteryInformation.EstimatedRunTime = "Plugged in";
            }
            else
            {
                // Seconds are divided by 60 with truncation; an unknown remaining time is -1,
                // which gives "0 minutes".
                batteryInformation.EstimatedRunTime = $"{System.Windows.Forms.SystemInformation.PowerStatus.BatteryLifeRemaining / 60} minutes";
            }

            // Both fields are always set on this path.
            return batteryInformation;
        }
    }
}
