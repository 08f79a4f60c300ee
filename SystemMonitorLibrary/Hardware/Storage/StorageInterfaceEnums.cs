namespace SystemMonitorLibrary.Hardware.Storage
{
    /// <summary>
    /// Numeric values follow the BusType and MediaType codes reported by MSFT_PhysicalDisk, and
    /// Storage looks them up by number.
    /// </summary>
    public class StorageInterfaceEnums
    {
        /// <summary>
        /// Represents the different storage interface types.
        /// </summary>
        public enum BusType : ushort
        {
            /// <summary>
            /// Members are matched by value through Enum.GetName, so renaming one changes the
            /// displayed text.
            /// </summary>
            Unknown = 0,        // Unknown
            SCSI = 1,           // Small Computer System Interface
            ATAPI = 2,          // ATAPI
            ATA = 3,            // AT Attachment
            IEEE1394 = 4,       // IEEE 1394 Interface
            SSA = 5,            // Serial Storage Architecture
            FibreChannel = 6,   // Fibre Channel
            USB = 7,            // Universal Serial Bus
            RAID = 8,           // Redundant Array of Inexpensive Disks
            iSCSI = 9,          // Internet SCSI
            SAS = 10,            // Serial Attached SCSI
            SATA = 11,           // Serial ATA
            SD = 12,             // Secure Digital
            MMC = 13,            // Multimedia Card
            /// <summary>
            /// Value 14 carries this name, and a disk reporting 14 would display it.
            /// </summary>
            MAX = 14,
            FileBackedVirtual = 15,
            StorageSpaces = 16,
            NVMe = 17,
        }

        /// <summary>
        /// Repesents the different storage media types.
        /// </summary>
        public enum MediaType : ushort
        {
            /// <summary>
            /// The values 0 and 2 are not members, so those media types yield no name.
            /// </summary>
            Unspecified = 1,    // Unspecified,  
            HDD = 3,            // Hard Disk Drive  
            SSD = 4,            // Solid State Drive  
            SCM = 5,            // Storage Class Memory
        }
    }
}
