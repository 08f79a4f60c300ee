using System.Management;

namespace SystemMonitorLibrary.Hardware.SystemInformation
{
    /// <summary>
    /// Represents the system information.
    /// </summary>
    class SystemInformation
    {   
        /// <summary>
        /// Gets the system information.
        /// </summary>
        /// <returns>SystemInformationType object.</returns>
        public SystemInformationType GetSystemInformation()
        {
            // Every field stays null when the MS_SystemInformation query returns no rows, since
            // nothing is set outside the loop.
            SystemInformationType systemInformation = new SystemInformationType();

            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\WMI", "SELECT * FROM MS_SystemInformation"))
            {
                /// Set the Manufacturer, ProductName, BiosVersion, ECFirmwareVersion, SystemSKU, SystemVersion
                /// properites of the systemInformation object.
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    // Each row overwrites the previous one, so with several rows the last row's
                    // values win. A field the firmware leaves unset comes back null and stays null.
                    systemInformation.Manufacturer = managementObject["SystemManufacturer"]?.ToString();
                    systemInformation.ProductName = managementObject["SystemProductName"]?.ToString();
                    systemInformation.BiosVersion = managementObject["BIOSVersion"]?.ToString();
                    // Joins major and minor release with a dot, for example 1 and 14 give "1.14".
                    systemInformation.ECFirmwareVersion = $"{managementObject["ECFirmwareMajorRelease"]?.ToString()}.{managementObject["ECFirmwareMinorRelease"]?.ToString()}";
                    systemInformation.SystemSKU = managementObject["SystemSKU"]?.ToString();
                    systemInformation.SystemVersion = managementObject["SystemVersion"]?.ToString();
                }
            }

            // The caller receives an object whose properties may still be null.
            return systemInformation;
        }
    }
}
