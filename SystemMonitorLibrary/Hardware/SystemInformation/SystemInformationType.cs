namespace SystemMonitorLibrary.Hardware.SystemInformation
{
    /// <summary>
    /// System information model.
    /// </summary>
    public class SystemInformationType
    {
        /// <summary>
        /// Gets/Sets for the Manufacturer property.
        /// </summary>
        public string Manufacturer
        {
            // Holds the SystemManufacturer value as text.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the ProductName property.
        /// </summary>
        public string ProductName
        {
            // Holds the SystemProductName value as text.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the BiosVersion property.
        /// </summary>
        public string BiosVersion
        {
            // Holds the BIOSVersion value as text.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the ECFirmwareVersion property.
        /// </summary>
        public string ECFirmwareVersion
        {
            // Holds the major and minor release joined with a dot, for example "1.14".
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the SystemSKU property.
        /// </summary>
        public string SystemSKU
        {
            // Holds the SystemSKU value as text.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the SystemVersion property.
        /// </summary>
        public string SystemVersion
        {
            // Holds the SystemVersion value as text.
            get;
            set;
        }
    }
}
