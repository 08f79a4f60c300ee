/*
 * Builds a fixed set of three Update records and simulates downloading and installing them by
 * setting fields on the objects it is given. GetAvailableUpdates creates new instances on every
 * call, so results from separate calls never share objects. DownloadUpdates and InstallUpdates
 * change each given Update in place and return a new list holding those same objects in input
 * order, so both the caller's list and the result show the new Status. PreviouslyInstalledUpdates
 * chains GetAvailableUpdates into InstallUpdates.
 */
using System;
using System.Collections.Generic;
using UpdateMgr.Enums;

namespace UpdateMgr.Data
{
    public static class SampleUpdateData
    {
        /// <summary>
        /// The order is always Ethernet, BIOS, Graphics; InstalledDateTime and Status keep their
        /// defaults, so InstalledDateTime is DateTime.MinValue.
        /// </summary>
        public static List<Update> GetAvailableUpdates()
        {
            return new List<Update>()
            {
                BuildAvailableUpdateIntelEthernet(),
                BuildAvailableUpdateIntelBIOS(),
                BuildAvailableUpdateNvidiaGfx()
            };
        }
        public static List<Update> DownloadUpdates(List<Update> updates)
        {
            List<Update> _updates = new List<Update>();
            // A null list throws here; an empty list gives an empty result.
            foreach (var update in updates)
            {
                update.Status = "Downloading - 50%";
                _updates.Add(update);
            }
            return _updates;
        }

        public static List<Update> InstallUpdates(List<Update> updates)
        {
            List<Update> _updates = new List<Update>();
            foreach (var update in updates)
            {
                update.Status = "Installed";
                update.InstalledDateTime = DateTime.Now;
                _updates.Add(update);
            }
            return _updates;
        }

        public static List<Update> PreviouslyInstalledUpdates()
        {
            // Each call gives three updates stamped with the current local time, so the summary's
            // month count of this history comes out as 3.
            return InstallUpdates(GetAvailableUpdates());
        }

        private static Update BuildAvailableUpdateIntelEthernet()
        {
            return new Update()
            {
                Author = "Intel Corporation",
                Component = "Ethernet",
                Version = "24.3",
                UpdateUrgency = Urgency.Low,
                FileDateTime = DateTime.Parse("2019-11-13"),
                Sha1 = "qwerty",
                Name = "Intel® Gigabit Ethernet Network Connection Driver for Windows® 10 for Intel® NUC",
                FileName = "LAN-Win10-64-24.3.exe",
                FileSize = "73.22 MB"
            };
        }

        private static Update BuildAvailableUpdateIntelBIOS()
        {
            return new Update()
            {
                Author = "Intel Corporation",
                Component = "BIOS",
                Version = "0039",
                UpdateUrgency = Urgency.Critical,
                FileDateTime = DateTime.Parse("2020-3-12"),
                Sha1 = "qwerty",
                Name = "BIOS Update [FNCML357]",
                FileName = "FNCML357.0039.EBU.exe",
                FileSize = "10.47 MB"
            };
        }

        private static Update BuildAvailableUpdateNvidiaGfx()
        {
            return new Update()
            {
                Author = "NVIDIA Corporation",
                Component = "Graphics",
                Version = "451.48",
                UpdateUrgency = Urgency.High,
                FileDateTime = DateTime.Parse("2020-6-24"),
                Sha1 = "qwerty",
                Name = "GEFORCE GAME READY DRIVER",
                FileName = "451.48-notebook-win10-64bit-international-dch-whql.exe",
                FileSize = "561.82 MB"
            };
        }
    }
}
