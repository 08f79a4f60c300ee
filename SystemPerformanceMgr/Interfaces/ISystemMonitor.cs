using SystemPerformanceMgr.Models;
using System.Collections.ObjectModel;

namespace SystemPerformanceMgr.Interfaces
{
    /// <summary>
    /// Use this interface type to inject and communicate with the System Monitor plugin.
    /// </summary>
    public interface ISystemMonitor
    {
        /// <summary>
        /// Holds one entry per monitored device type.
        /// </summary>
        ObservableCollection<SystemMonitorData> Data { get; set; }
    }
}
