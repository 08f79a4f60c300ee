namespace SystemMonitorLibrary.Hardware.Memory
{
    /// <summary>
    /// Memory information model.
    /// </summary>
    public class MemoryInformationType
    {
        /// <summary>
        /// Gets/Sets for the UsedMemory property.
        /// </summary>
        public string UsedMemory
        {
            // Used RAM in GB with two decimals.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the AvailableMemory property.
        /// </summary>
        public string AvailableMemory
        {
            // Available RAM in GB with two decimals.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Usage property.
        /// </summary>
        public string Usage
        {
            // Memory load percent.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the TotalMemory property.
        /// </summary>
        public string TotalMemory
        {
            // Available plus used memory, for example 7.5 + 8.25 gives "15.75 GB".
            get;
            set;
        }
    }
}
