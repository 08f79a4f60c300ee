/*
 * Tests for the update manager client's three calls, each blocking on its task with Result. One
 * test checks the available list and the status change after a download. The other checks that
 * history holds only installed updates and counts them per calendar month, the way the summary
 * card does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UpdateMgr.Client;
using UpdateMgr.Data;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class UpdateManagerClientTests
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test gets its own
        /// client.
        /// </summary>
        private readonly UpdateManagerClient _client = new UpdateManagerClient();

        [Fact]
        public void CheckListsTheAvailableUpdatesAndDownloadChangesTheirStatus()
        {
            List<Update> available = _client.CheckForUpdates().Result;

            // The components must come back in exactly this order.
            Assert.Equal(new[] { "Ethernet", "BIOS", "Graphics" }, available.Select(u => u.Component));
            Assert.All(available, u => Assert.Null(u.Status));

            List<Update> downloading = _client.DownloadUpdates(available).Result;

            // The download is expected to return the same updates, element for element and in the
            // same order.
            Assert.Equal(available, downloading);
            Assert.All(downloading, u => Assert.Equal("Downloading - 50%", u.Status));
            // A new check lists the updates afresh, so a skipped one comes back.
            Assert.All(_client.CheckForUpdates().Result, u => Assert.Null(u.Status));
        }

        [Fact]
        public void HistoryHoldsTheInstalledUpdatesThatTheCardCountsForThisMonth()
        {
            // Now is read once so that both months derive from the same instant. In January,
            // lastMonth falls in December of the previous year, which is why the rule compares
            // Year as well as Month.
            DateTime now = DateTime.Now;
            DateTime lastMonth = now.AddMonths(-1);
            List<Update> history = _client.GetHistoricalListOfUpdates().Result;
            List<Update> available = _client.CheckForUpdates().Result;

            Assert.All(history, u => Assert.Equal("Installed", u.Status));
            // The summary card's rule: installed in the given year and month.
            Func<List<Update>, DateTime, int> inMonth = (updates, month) =>
                updates.Count(u => u.InstalledDateTime.Year == month.Year && u.InstalledDateTime.Month == month.Month);
            Assert.Equal(3, inMonth(history, now));
            Assert.Equal(0, inMonth(history, lastMonth));
            // Available updates count zero, so none of them may carry an installed time in the
            // current month.
            Assert.Equal(0, inMonth(available, now));
        }
    }
}
