namespace SystemMonitorLibrary.Hardware.GPU
{
    /// <summary>
    /// Gpu information model.
    /// </summary>
    public class GpuInformationType
    {
        /// <summary>
        /// Gets/Sets for the Name property.
        /// </summary>
        public string Name
        {
            // Controller or hardware name.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Usage property.
        /// </summary>
        public string Usage
        {
            // Load percentage text.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Temperature property.
        /// </summary>
        public string Temperature
        {
            // Celsius text; for the integrated GPU this is the CPU package temperature.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the CoreClockSpeed property.
        /// </summary>
        public string CoreClockSpeed
        {
            // Only the discrete path sets this value.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the MemoryClockSpeed property.
        /// </summary>
        public string MemoryClockSpeed
        {
            // Only the discrete path sets this value.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Memory property.
        /// </summary>
        public string Memory
        {
            // Whole GB for the integrated GPU, fractional GB for the discrete GPU.
            get;
            set;
        }
    }
}
