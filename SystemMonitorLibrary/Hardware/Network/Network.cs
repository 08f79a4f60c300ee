using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;

namespace SystemMonitorLibrary.Hardware.Network
{
    /// <summary>
    /// Represents the network device.
    /// </summary>
    class Network
    {
        /// <summary>
        /// Gets the network information.
        /// </summary>
        /// <returns>List of NetworkInfo objects.</returns>
        public List<NetworkInformationType> GetNetworkInformation()
        {
            // One stopwatch is reused, and Restart clears it for each interface.
            Stopwatch uptimeStopWatch = new Stopwatch();            
            List<NetworkInformationType> networkInformationList = new List<NetworkInformationType>();

            /// Loop through each network interface.
            foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                /// Skip if not a valid network adapter, if this is a vEthernet adapter of hyper-v, or if this is not connected to a network.
                if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel && networkInterface.OperationalStatus == OperationalStatus.Up &&
                    !networkInterface.Name.StartsWith("vEthernet") && !networkInterface.Description.Contains("Hyper-v") && networkInterface.GetIPv4Statistics().BytesReceived != 0)
                {
                    // Adapters that have received no bytes yet are skipped by the filter above.
                    NetworkInformationType networkInformation = new NetworkInformationType();

                    /// Retrieve the network statistics for upload and download speed.
                    uptimeStopWatch.Restart();
                    long firstDownloadStat = networkInterface.GetIPv4Statistics().BytesReceived;
                    long firstUploadStat = networkInterface.GetIPv4Statistics().BytesSent;
                    // The second readings are taken a second later; the stopwatch measures the
                    // interval between them.
                    Thread.Sleep(1000);
                    double elapsedTime = uptimeStopWatch.Elapsed.TotalMilliseconds;
                    long secondDownloadStat = networkInterface.GetIPv4Statistics().BytesReceived;
                    long secondUploadStat = networkInterface.GetIPv4Statistics().BytesSent;

                    /// Calculate for download and upload speed.
                    long downloadSpeed = (secondDownloadStat - firstDownloadStat) * 1000 / 1024 / Math.Max(1, (long)elapsedTime);
                    long uploadSpeed = (secondUploadStat - firstUploadStat) * 1000 / 1024 / Math.Max(1, (long)elapsedTime);

                    /// Set the properties.
                    networkInformation.Name = networkInterface.Name;                   
                    // Integer division truncates, so speeds below 1 KB/s show "0 KB/s".
                    networkInformation.UploadSpeed = $"{uploadSpeed.ToString()} KB/s";
                    networkInformation.DownloadSpeed = $"{downloadSpeed.ToString()} KB/s";

                    // One entry is added per adapter that passes the filter, in the order the
                    // system lists them.
                    networkInformationList.Add(networkInformation);
                }
            }

            // The list is empty when no adapter qualifies.
            return networkInformationList;
        }
    }
}
