namespace SystemMonitorLibrary.Hardware.Network
{
    /// <summary>
    /// Network information model.
    /// </summary>
    public class NetworkInformationType
    {
        /// <summary>
        /// Gets/Sets for the Name property.
        /// </summary>
        public string Name
        {
            // The adapter's connection name.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the UploadSpeed property.
        /// </summary>
        public string UploadSpeed
        {
            // Integer KB/s text, where 1 KB is 1024 bytes.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets for the DownloadSpeed property.
        /// </summary>
        public string DownloadSpeed
        {
            // Integer KB/s text, where 1 KB is 1024 bytes.
            get;
            set;
        }
    }
}
