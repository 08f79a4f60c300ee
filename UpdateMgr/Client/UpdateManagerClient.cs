/*
 * Runs each client operation on a thread-pool task that calls the matching static method of
 * SampleUpdateData and returns its list, so callers get a Task<List<Update>> they can await or
 * block on with Result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UpdateMgr.Data;
using UpdateMgr.Interfaces;

namespace UpdateMgr.Client
{
    public class UpdateManagerClient : IUpdateManagerClient
    {
        /// <summary>
        /// Only stored here; no method of this class reads it.
        /// </summary>
        public bool IsAutoUpdating { get; set; }

        public UpdateManagerClient() { }

        public Task<List<Update>> CheckForUpdates()
        {
            return Task.Run(() =>
            {
                return SampleUpdateData.GetAvailableUpdates();
            });
        }

        /// <summary>
        /// The list the task returns holds the same Update objects that were passed in, with their
        /// Status changed.
        /// </summary>
        public Task<List<Update>> DownloadUpdates(List<Update> updates)
        {
            return Task.Run(() =>
            {
                return SampleUpdateData.DownloadUpdates(updates);
            });
        }

        public Task<List<Update>> InstallUpdates(List<Update> updates)
        {
            return Task.Run(() =>
            {
                return SampleUpdateData.InstallUpdates(updates);
            });
        }

        public Task<List<Update>> GetHistoricalListOfUpdates()
        {
            return Task.Run(() =>
            {
                return SampleUpdateData.PreviouslyInstalledUpdates();
            });
        }
    }
}
