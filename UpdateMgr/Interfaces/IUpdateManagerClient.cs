/*
 * Contract for the update client: an auto-update flag that callers can read and set, and four
 * operations that each return a task of Update lists.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UpdateMgr.Data;

namespace UpdateMgr.Interfaces
{
    public interface IUpdateManagerClient
    {
        bool IsAutoUpdating { get; set; }

        Task<List<Update>> CheckForUpdates();

        Task<List<Update>> DownloadUpdates(List<Update> updates);

        Task<List<Update>> InstallUpdates(List<Update> updates);

        Task<List<Update>> GetHistoricalListOfUpdates();
    }
}
