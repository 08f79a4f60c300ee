using System;
using System.Collections.Generic;
using System.Management;

namespace SystemMonitorLibrary.Hardware.Storage
{
    /// <summary>
    /// Represents the storage device.
    /// </summary>
    class Storage
    {
        /// <summary>
        /// Represents the gibibyte unit.
        /// </summary>
        private const string GIBIBYTE_UNIT = "GiB";

        /// <summary>
        /// Represents the local fixed disk description.
        /// </summary>
        private const string LOCAL_FIXED_DISK = "Local Fixed Disk";

        /// <summary>
        /// Represents the logical disk query.
        /// </summary>
        private const string LOGICAL_DISK_QUERY = "SELECT * FROM Win32_LogicalDisk";

        /// <summary>
        /// Represents the logical disk description key.
        /// </summary>
        private const string LOGICAL_DISK_KEY_DESCRIPTION = "Description";

        /// <summary>
        /// Represents the logical disk name key.
        /// </summary>
        private const string LOGICAL_DISK_KEY_NAME = "Name";

        /// <summary>
        /// Represents the logical disk volume name key.
        /// </summary>
        private const string LOGICAL_DISK_KEY_VOLUME_NAME = "VolumeName";

        /// <summary>
        /// Represents the logical disk free space key.
        /// </summary>
        private const string LOGICAL_DISK_KEY_FREE_SPACE = "FreeSpace";

        /// <summary>
        /// Represents the logical disk size key.
        /// </summary>
        private const string LOGICAL_DISK_KEY_SIZE = "Size";

        /// <summary>
        /// Represents the physical disk query.
        /// </summary>
        private const string PHYSICAL_DISK_QUERY = "SELECT * FROM MSFT_PhysicalDisk";

        /// <summary>
        /// Represents the physical disk query scope.
        /// </summary>
        private const string PHYSICAL_DISK_QUERY_SCOPE = "\\\\.\\root\\microsoft\\windows\\storage";

        /// <summary>
        /// Represents the physical disk bus type key.
        /// </summary>
        private const string PHYSICAL_DISK_KEY_BUS_TYPE = "BusType";

        /// <summary>
        /// Represents the physical disk media type key.
        /// </summary>
        private const string PHYSICAL_DISK_KEY_MEDIA_TYPE = "MediaType";

        /// <summary>
        /// Represents the bytes to gibibytes conversion constant.
        /// </summary>
        private static readonly double BYTES_TO_GIBIBYTE = Math.Pow(2, 30);

        /// <summary>
        /// Gets the storage information.
        /// </summary>
        /// <returns>List of Storage objects</returns>
        public List<StorageInformationType> GetStorageInformation()
        {
            // Only logical disks whose Description equals "Local Fixed Disk" are added to this
            // list, so removable and network drives are left out.
            List<StorageInformationType> storage = new List<StorageInformationType>();

            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(LOGICAL_DISK_QUERY))
            {
                /// Loop through each management object in Win32_LogicalDisk class.
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    /// If the management object description key is equal to local fixed disk.
                    if (managementObject[LOGICAL_DISK_KEY_DESCRIPTION].ToString() == LOCAL_FIXED_DISK)
                    {
                        /// Initialize the StorageInformationType object with the properties.
                        StorageInformationType storageInformation = new StorageInformationType
                        {
                            Name = $"{managementObject[LOGICAL_DISK_KEY_NAME].ToString()} {managementObject[LOGICAL_DISK_KEY_VOLUME_NAME].ToString()}",
                            LogicalDiskName = managementObject[LOGICAL_DISK_KEY_NAME].ToString(),
                            LogicalDiskVolumeName = managementObject[LOGICAL_DISK_KEY_VOLUME_NAME].ToString()
                        };

                        /// Retrieve some storage information and convert it to GiB.
                        ulong freeSpace = (ulong)managementObject[LOGICAL_DISK_KEY_FREE_SPACE];
                        // The casts to ulong assume WMI returns the size values boxed as UInt64.
                        ulong totalSize = (ulong)managementObject[LOGICAL_DISK_KEY_SIZE];

                        // Divides by 2^30 and rounds to two places, so 512110190592 bytes becomes
                        // "476.94 GiB".
                        storageInformation.FreeSpace = $"{Math.Round(freeSpace / BYTES_TO_GIBIBYTE, 2)} {GIBIBYTE_UNIT}";
                        storageInformation.TotalSize = $"{Math.Round(totalSize / BYTES_TO_GIBIBYTE, 2)} {GIBIBYTE_UNIT}";

                        /// Calculate the drive information and usage in GiB.
                        double driveSpace = totalSize / BYTES_TO_GIBIBYTE;
                        // The unrounded GiB values are kept here so the percentage is computed
                        // before any rounding.
                        double driveFreeSpace = freeSpace / BYTES_TO_GIBIBYTE;

                        // Used share is 100 minus the free share, for example 100 GiB free of 400
                        // GiB gives "75 %".
                        storageInformation.Usage = $"{Math.Round(100.0 - ((driveFreeSpace / driveSpace) * 100.0), 2)} %";

                        // Entries keep the order in which Win32_LogicalDisk returned them.
                        storage.Add(storageInformation);
                    }
                }
            }

            // Each drive name, such as "C:", with the number of the disk its partition is on.
            Dictionary<string, string> driveDiskNumbers = new Dictionary<string, string>();
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(PHYSICAL_DISK_QUERY_SCOPE, "SELECT DiskNumber, DriveLetter FROM MSFT_Partition"))
            {
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    driveDiskNumbers[$"{managementObject["DriveLetter"]}:"] = managementObject["DiskNumber"].ToString();
                }
            }

            /// Initialize the ManagementObjectSearcher object.
            using (ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(PHYSICAL_DISK_QUERY_SCOPE, PHYSICAL_DISK_QUERY))
            {
                /// Loop through each management object in MSFT_PhysicalDisk class.
                foreach (ManagementObject managementObject in managementObjectSearcher.Get())
                {
                    /// If the management object bus type key is not equal to USB.
                    if (!managementObject[PHYSICAL_DISK_KEY_BUS_TYPE].ToString().Equals(((ushort)StorageInterfaceEnums.BusType.USB).ToString()))
                    {
                        // A non-USB physical disk writes its interface type onto the logical disks
                        // whose partition is on it, matched by its device ID, the disk number.
                        foreach (StorageInformationType storageInformation in storage)
                        {
                            // Enum.GetName returns null for a value with no named member, for
                            // example media type 0 or 2.
                            string mediaType = Enum.GetName(typeof(StorageInterfaceEnums.MediaType), managementObject[PHYSICAL_DISK_KEY_MEDIA_TYPE]);
                            // The bus type comparison above uses the numeric text, so 7 is "USB".
                            string busType = Enum.GetName(typeof(StorageInterfaceEnums.BusType), managementObject[PHYSICAL_DISK_KEY_BUS_TYPE]);

                            /// Set the interface type of this storage device.
                            if (!string.IsNullOrEmpty(mediaType) && !string.IsNullOrEmpty(busType) &&
                                driveDiskNumbers.TryGetValue(storageInformation.LogicalDiskName, out string diskNumber) && diskNumber == managementObject["DeviceId"]?.ToString())
                            {
                                // Produces text such as "SSD-NVMe"; when either name is missing
                                // the previous value is kept.
                                storageInformation.InterfaceType = $"{mediaType}-{busType}";
                            }
                        }
                    }
                }
            }

            return storage;
        }
    }
}
