namespace SystemMonitorLibrary.Hardware.Storage
{
    /// <summary>
    /// Storage information model.
    /// </summary>
    public class StorageInformationType
    {
        /// <summary>
        /// Gets/Sets for the Name property.
        /// </summary>
        public string Name
        {
            // Drive letter and volume label joined with a space, for example "C: Windows".
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the LogicalDiskName property.
        /// </summary>
        public string LogicalDiskName
        {
            // Drive letter as reported by WMI, for example "C:".
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the LogicalDiskVolumeName property.
        /// </summary>
        public string LogicalDiskVolumeName
        {
            // Volume label, which may be empty.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the FreeSpace property.
        /// </summary>
        public string FreeSpace
        {
            // Free space text in GiB with two decimals.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the TotalSize property.
        /// </summary>
        public string TotalSize
        {
            // Total size text in GiB with two decimals.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the PowerOnCount property.
        /// </summary>
        public string PowerOnCount
        {
            // Nothing in the storage query sets this value, so it stays null.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the PowerOnHours property.
        /// </summary>
        public string PowerOnHours
        {
            // Nothing in the storage query sets this value, so it stays null.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the InterfaceType property.
        /// </summary>
        public string InterfaceType
        {
            // Media and bus type joined with a hyphen; stays null if no non-USB physical disk has
            // named values.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Usage property.
        /// </summary>
        public string Usage
        {
            // Used space as a percentage with two decimals.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the Temperature property.
        /// </summary>
        public string Temperature
        {
            // Nothing in the storage query sets this value, so it stays null.
            get;
            set;
        }
    }
}
