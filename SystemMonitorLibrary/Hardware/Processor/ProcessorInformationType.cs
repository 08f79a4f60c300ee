namespace SystemMonitorLibrary.Hardware.Processor
{
    /// <summary>
    /// Processor information model.
    /// </summary>
    public class ProcessorInformationType
    {
        /// <summary>
        /// Gets/Sets for the Name property.
        /// </summary>
        public string Name
        {
            // One or more Win32_Processor names concatenated together.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the CurrentUsage property.
        /// </summary>
        public string CurrentUsage
        {
            // The "CPU Total" load with two decimals and a percent sign.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the CurrentTemperature property.
        /// </summary>
        public string CurrentTemperature
        {
            // The average core temperature in Celsius.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the CurrentClockSpeed property.
        /// </summary>
        public string CurrentClockSpeed
        {
            // The average of current core clock values in MHz.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the MaxClockSpeed property.
        /// </summary>
        public string MaxClockSpeed
        {
            // The average of recorded maximum core clock values in MHz.
            get;
            set;
        }
    }
}
