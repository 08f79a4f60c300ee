namespace SystemMonitorLibrary.Hardware.Battery
{
    /// <summary>
    /// Battery information model.
    /// </summary>
    public class BatteryInformationType
    {
        /// <summary>
        /// Gets/Sets for the EstimatedChargeRemaining property.
        /// </summary>
        public string EstimatedChargeRemaining
        {
            // Percent text without a sign, for example "85".
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the EstimatedRunTime property.
        /// </summary>
        public string EstimatedRunTime
        {
            // Either "Plugged in" or whole minutes; null when the remaining time is unknown.
            get;
            set;
        }
    }
}
