/*
 * Tests for the system monitor client, each building a client around a logger that keeps only the
 * category of each entry and disposing the client when done. The network test logs nothing and
 * checks every returned network against this machine's own adapters. The processor and memory test
 * expects null from both queries and exactly two Exception entries, one per query, in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Prism.Logging;
using SystemMonitorLibrary.Client;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    public class SystemMonitorLibraryTests
    {
        /// <summary>
        /// Keeps only each entry's category and drops the message and priority, so a test can
        /// assert how many entries of which kind were logged.
        /// </summary>
        private class RecordingLogger : ILoggerFacade
        {
            public readonly List<Category> Categories = new List<Category>();

            public void Log(string message, Category category, Priority priority)
            {
                // Entries are appended in call order, which is what lets the sequence comparison
                // in the second test check order as well as count.
                Categories.Add(category);
            }
        }

        [Fact]
        public async Task NetworkInformationNamesThisMachinesConnectedInterfacesWithoutLoopback()
        {
            var logger = new RecordingLogger();
            using (var client = new SystemMonitorLibraryClient(logger))
            {
                var networks = await client.GetNetworkInformationAsync();

                var interfaces = NetworkInterface.GetAllNetworkInterfaces();
                Assert.NotNull(networks);
                // An empty list means the network query logged nothing, not even an exception.
                Assert.Empty(logger.Categories);
                Assert.All(networks, network =>
                {
                    // Single throws if zero adapters or more than one adapter carry this name, so
                    // each returned network must match exactly one local adapter by name.
                    var adapter = interfaces.Single(i => i.Name == network.Name);
                    Assert.NotEqual(NetworkInterfaceType.Loopback, adapter.NetworkInterfaceType);
                    Assert.EndsWith(" KB/s", network.DownloadSpeed);
                    Assert.EndsWith(" KB/s", network.UploadSpeed);
                });
            }
        }

        [Fact]
        public async Task ProcessorAndMemoryWithNoHardwareAreLoggedAndLeftEmpty()
        {
            var logger = new RecordingLogger();
            using (var client = new SystemMonitorLibraryClient(logger))
            {
                Assert.Null(await client.GetProcessorInformationAsync());
                Assert.Null(await client.GetMemoryInformationAsync());
                Assert.Equal(new List<Category> { Category.Exception, Category.Exception }, logger.Categories);
            }
        }
    }
}
