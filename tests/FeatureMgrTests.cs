/*
 * Tests feature discovery and profile storage by wiring real managers and view models through
 * Prism's EventAggregator. One collection fixture points the local application data folder at a
 * temporary folder. Every class in the "Profile folder" collection shares that folder, so those
 * classes run one after another and see each other's files until the fixture deletes it. Discovery
 * tests feed a firmware client to FeatureManager, wrap it in ProfilesViewModel, and check the
 * region lists and the modules requested. Profile tests start managers in the program's order and
 * check what is applied, written and read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using FeatureMgr.Interfaces;
using FeatureMgr.Models;
using FeatureMgr.ViewModels;
using Infrastructure.Events;
using Infrastructure.Models;
using Prism.Events;
using Prism.Modularity;
using Xunit;

namespace NucSoftwareStudio.Tests
{
    /// <summary>
    /// Points LocalApplicationData at a new temporary folder for this test process (Mono reads it from
    /// XDG_DATA_HOME), so the profile, settings and log files land there and not in the user's folder.
    /// </summary>
    public class ProfileFolderFixture : IDisposable
    {
        /// <summary>
        /// A new GUID name per fixture keeps the folder apart from other runs; the folder is not
        /// created here, only deleted if something was written under it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ProfileFolderFixture()
        {
            // xUnit builds a collection fixture before the collection's first test, so the
            // variable is set before any of those tests. It stays set for the rest of the process.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder))
            {
                Directory.Delete(_folder, true);
            }
        }
    }

    /// <summary>
    /// Tests that use files under the profile folder, or the JSON serializer's one shared binder, run one at a time.
    /// </summary>
    [CollectionDefinition("Profile folder")]
    public class ProfileFolderCollection : ICollectionFixture<ProfileFolderFixture>
    {
    }

    /// <summary>
    /// Records the modules asked for instead of loading them.
    /// </summary>
    public class RecordingModuleManager : IModuleManager
    {
        public List<string> Requested { get; } = new List<string>();

        public void LoadModule(string moduleName)
        {
            Requested.Add(moduleName);
        }
    }

    [Collection("Profile folder")]
    public class FeatureDiscoveryTests
    {
        private class FixedWmiClient : IWmiClient
        {
            public List<Feature> Features = new List<Feature>();

            public List<Feature> GetSupportedFeatures() => Features;
        }

        /// <summary>
        /// xUnit builds a new class instance for each test, so each test starts with its own
        /// aggregator and an empty Requested list.
        /// </summary>
        private readonly EventAggregator _events = new EventAggregator();
        private readonly RecordingModuleManager _modules = new RecordingModuleManager();

        [Fact]
        public void TheHomeViewGetsTheMockFeaturesRegionsAndTheirModulesAreLoaded()
        {
            List<Feature> published = null;
            // The subscription must come before the FeatureManager is built, because a Prism event
            // reaches only the subscribers present when it is published.
            _events.GetEvent<FeaturesEvent>().Subscribe(f => published = f);

            // Building the view model is enough to publish the features and request the modules;
            // no further call is made before the asserts.
            var home = new ProfilesViewModel(_events, new FeatureManager(_events, _modules, new WmiClientMock()));

            Assert.True(home.Supported);
            // The system monitor's button (0,1) moves to the secondary row; two pairs share a region name.
            Assert.Equal(new[] { "ContentRegion00" }, home.ButtonContentRegions);
            Assert.Equal(new[] { "ContentRegion10" }, home.PrimaryContentRegions);
            Assert.Equal(new[] { "ContentRegion20", "ContentRegion21", "ContentRegion22" }, home.SecondaryContentRegions);
            // Repeats are expected here: seven loads match seven published features, and the same
            // module name appears up to three times.
            Assert.Equal(new[]
            {
                "PeripheralSettingsMgrModule", "PeripheralSettingsMgrModule", "SystemPerformanceMgrModule",
                "SystemPerformanceMgrModule", "SystemPerformanceMgrModule", "NucLedMgrModule", "UpdateMgrModule"
            }, _modules.Requested);
            Assert.Equal(7, published.Count);
            Assert.Equal(2, published.Find(f => f.Type == FeatureType.SystemMonitor).PriorityLevel);
        }

        [Fact]
        public void KeyboardFeaturesAloneLeaveThePlatformUnsupported()
        {
            var firmware = new FixedWmiClient();
            // Six keyboard-only features, each with the WMI interface and its own enum value as
            // the last argument; none of them fills a home-view region.
            foreach (FeatureType type in new[] { FeatureType.KeyboardLedSingleColor, FeatureType.KeyboardLedIndividualKeyControl,
                FeatureType.KeyWinLock, FeatureType.KeyFnLock, FeatureType.KeyNumPad, FeatureType.KeyOSD })
            {
                firmware.Features.Add(new Feature(type, new List<FeatureInterfaceType> { FeatureInterfaceType.Wmi }, 0, (int)type));
            }

            var home = new ProfilesViewModel(_events, new FeatureManager(_events, _modules, firmware));

            Assert.False(home.Supported);
            Assert.Empty(home.ButtonContentRegions);
            // An unsupported platform loads no module at all, not even for the features it did
            // report.
            Assert.Empty(_modules.Requested);
        }

        [Fact]
        public void WithoutTheFirmwareClassTheWmiClientGivesNoFeaturesAndThePlatformIsUnsupported()
        {
            // The real client queries WMI with the debug logger; on a machine without the
            // firmware's class it must report no features rather than throw.
            var firmware = new WmiClient(new SeltezaDebugLogger());

            var home = new ProfilesViewModel(_events, new FeatureManager(_events, _modules, firmware));

            Assert.False(home.Supported);
            Assert.Empty(_modules.Requested);
        }
    }

    [Collection("Profile folder")]
    public class ProfileTests
    {
        [DataContract]
        private class FanSettings : FeatureSettings
        {
            public FanSettings() : base(FeatureType.FanPowerMode)
            {
            }

            [DataMember]
            public int Speed { get; set; }
        }

        private readonly SeltezaDebugLogger _logger = new SeltezaDebugLogger();

        /// <summary>
        /// A profile manager as the program starts it: the settings types are published after it exists.
        /// </summary>
        private ProfileManager StartProfileManager(EventAggregator events, List<FeatureSettings> applied)
        {
            // The manager is built first and the types are published afterwards, the order the
            // program uses; a Prism event published before it subscribed would not reach it.
            var profiles = new ProfileManager(events, _logger, new UserSettingsManager(_logger));
            events.GetEvent<FeatureProfileTypeEvent>().Publish(typeof(FeatureSettings));
            events.GetEvent<FeatureProfileTypeEvent>().Publish(typeof(FanSettings));
            events.GetEvent<ApplyFeatureSettingsEvent>().Subscribe(applied.Add);
            return profiles;
        }

        [Fact]
        public void ASavedSettingIsWrittenToTheProfileAndComesBackAsItsOwnType()
        {
            var applied = new List<FeatureSettings>();
            var events = new EventAggregator();
            ProfileManager first = StartProfileManager(events, applied);
            // Adding and selecting the profile makes it the target of the next save, and through
            // UserSettingsManager the one a later manager selects.
            first.AddNewProfile("Quiet");
            first.SelectProfileByName("Quiet");

            events.GetEvent<SaveFeatureSettingsEvent>().Publish(new FanSettings { Speed = 40 });

            Assert.Equal(40, Assert.IsType<FanSettings>(Assert.Single(applied)).Speed);
            string file = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "Profiles\\", "Quiet.json");
            Assert.Contains("\"Speed\":40", File.ReadAllText(file));

            applied.Clear();
            // A new aggregator and manager over the same folder act as a restart, so only the
            // files carry the profile across.
            ProfileManager second = StartProfileManager(new EventAggregator(), applied);
            // Reading the profiles is expected to select the stored name and apply its one saved
            // setting, which is why applied was cleared first.
            second.LoadSavedProfiles();

            Assert.Equal("Quiet", second.SelectedProfile.ProfileName);
            Assert.Equal(40, Assert.IsType<FanSettings>(Assert.Single(applied)).Speed);
        }

        [Fact]
        public void ASaveBeforeTheProfilesAreReadGoesIntoTheStoredProfileAndTheLaterReadChangesNothing()
        {
            var applied = new List<FeatureSettings>();
            ProfileManager earlier = StartProfileManager(new EventAggregator(), applied);
            earlier.AddNewProfile("Office");
            earlier.SelectProfileByName("Office");

            // As the LED settings manager does while the home view is built: its type, then its save.
            var events = new EventAggregator();
            ProfileManager profiles = StartProfileManager(events, applied);
            events.GetEvent<SaveFeatureSettingsEvent>().Publish(new FanSettings { Speed = 70 });
            // The later read must keep the earlier save: the profile ends with one FanSettings of
            // 70, and applied holds a single entry across both managers.
            profiles.LoadSavedProfiles();

            Assert.Equal("Office", profiles.SelectedProfile.ProfileName);
            Assert.Equal(70, Assert.IsType<FanSettings>(Assert.Single(profiles.SelectedProfile.FeatureSettings)).Speed);
            Assert.Equal(70, Assert.IsType<FanSettings>(Assert.Single(applied)).Speed);
        }

        [Fact]
        public void TheSelectedProfileNameIsKeptAcrossInstancesAndReplacesAnUnreadableFile()
        {
            // Text that is not XML is written over the settings file. Reading it must give null,
            // and the following set must overwrite it so that a fresh instance reads the new name.
            File.WriteAllText(Path.Combine(ApplicationConstants.GetProfileFolderPath(), "NucSoftwareStudio.settings.xml"), "not xml");
            var settings = new UserSettingsManager(_logger);
            Assert.Null(settings.GetSelectedProfileName());

            settings.SetSelectedProfileName("Gaming");

            Assert.Equal("Gaming", new UserSettingsManager(_logger).GetSelectedProfileName());
        }
    }
}
