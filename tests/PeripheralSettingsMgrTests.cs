/*
 * Tests four things: the user presence manager's two-way binding to a context sensing client, the
 * rule for sending application settings, a display mode profile's JSON round trip, and the saving
 * of scheduled sleep and wake settings. Presence tests use a ContextSensingClientInterface
 * directly. Model setters must reach the client, the client's state must seed the models at
 * construction, and later client changes must flow back and publish
 * UserPresenceSettingsUpdateEvent. ApplyAppSettings is checked through the
 * HumanPresenceSettingUpdateEvent it publishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ContextSensingClient;
using Newtonsoft.Json;
using Infrastructure.Models;
using PeripheralSettingsMgr.Events;
using PeripheralSettingsMgr.Models;
using PeripheralSettingsMgr.Models.DisplayModes;
using PeripheralSettingsMgr.Models.HumanPresence;
using Prism.Events;
using Xunit;
using FeatureType = ContextSensingClient.FeatureType;

namespace NucSoftwareStudio.Tests
{
    public class UserPresenceTests
    {
        /// <summary>
        /// The event names the app is expected to register, in this order; the tests compare lists
        /// in order, so reordering the array changes what they expect.
        /// </summary>
        private static readonly string[] AppEvents = { "ExternalMonitor", "WalkAwayLock", "WakeOnApproach", "ProximityDistance" };

        [Fact]
        public void OptionChangesOnTheModelsReachTheClient()
        {
            var client = new ContextSensingClientInterface();
            var manager = new UserPresenceManager(new EventAggregator(), client);

            // Each setter alone must push its value to the client; no separate apply call follows.
            manager.LockFeatures.WalEnabled = true;
            manager.LockFeatures.LockAfterDimInterval = 120000;
            manager.WakeFeatures.WoaEnabled = true;
            manager.WakeFeatures.LowBatteryRemainingPercentageLimit = 20;
            manager.NoLockOnPresenceFeatures.EnableNLoPWithExternalMonitor = true;
            manager.NoLockOnPresenceFeatures.FailSafeTimeout = 5000;

            Assert.True(client.GetLockFeatures().WALEnabled);
            Assert.Equal(120000, client.GetLockFeatures().LockAfterDimInterval);
            Assert.True(client.GetWakeFeatures().WOAEnabled);
            Assert.Equal(20, client.GetWakeFeatures().LowBatteryRemainingMinutesLimit);
            Assert.True(client.GetNoLockOnPresenceFeatures().EnableNLoPWithExternalMonitor);
            Assert.Equal(5000, client.GetNoLockOnPresenceFeatures().FailSafeTimeout);

            manager.LockFeatures.WalEnabled = false;
            Assert.False(client.GetLockFeatures().WALEnabled);
        }

        [Fact]
        public void TheModelsStartFromTheClientAndFollowItsChanges()
        {
            var client = new ContextSensingClientInterface();
            // Set before the manager exists, so the asserts below show that the manager reads the
            // client's state when it is built.
            client.Enable(FeatureType.NLOP);
            client.SetOption(FeatureType.Lock, FeatureProperty.PreDimInterval, 30000);
            var events = new EventAggregator();

            var manager = new UserPresenceManager(events, client);

            Assert.True(manager.NoLockOnPresenceFeatures.NlopEnabled);
            Assert.Equal(30000, manager.LockFeatures.PreDimInterval);
            // Building the manager also registers the app, with the entry assembly's name and the
            // four events.
            Assert.Equal(Assembly.GetEntryAssembly().GetName().Name, client.GetAppFeatures().AppName);
            Assert.Equal(AppEvents, client.GetAppFeatures().EnabledEvents);

            var updated = new List<FeatureType>();
            events.GetEvent<UserPresenceSettingsUpdateEvent>().Subscribe(updated.Add);
            client.SetOption(FeatureType.Lock, FeatureProperty.LockAfterDimInterval, 90000);
            client.Disable(FeatureType.NLOP);

            Assert.Equal(90000, manager.LockFeatures.LockAfterDimInterval);
            Assert.False(manager.NoLockOnPresenceFeatures.NlopEnabled);
            // One update per client change, in the order the changes were made; nothing published
            // during construction is counted, as the subscription came later.
            Assert.Equal(new List<FeatureType> { FeatureType.Lock, FeatureType.NLOP }, updated);
        }

        [Fact]
        public void AppSettingsAreSentOnlyWhereTheyDiffer()
        {
            var events = new EventAggregator();
            var sent = new List<SetOptionData>();
            events.GetEvent<HumanPresenceSettingUpdateEvent>().Subscribe(sent.Add);
            string name = Assembly.GetEntryAssembly().GetName().Name;
            // Reversed and with a duplicate, yet the same set as AppEvents, so neither order nor
            // repeats may count as a difference.
            string[] sameInOtherOrder = AppEvents.Reverse().Concat(new[] { "WalkAwayLock" }).ToArray();

            ApplicationFeatureData.ApplyAppSettings(events, new AppFeatures { AppName = name, EnabledEvents = sameInOtherOrder });
            Assert.Empty(sent);

            // Only the name differs, so only AppName is sent, carrying the entry assembly's name
            // rather than the one found.
            ApplicationFeatureData.ApplyAppSettings(events, new AppFeatures { AppName = "Other", EnabledEvents = sameInOtherOrder });
            var nameSent = Assert.Single(sent);
            Assert.Equal(FeatureProperty.AppName, nameSent.FeatureProperty);
            Assert.Equal(name, nameSent.Data);

            // One list has an extra event and one lacks two; either way the full AppEvents list is
            // sent once, in its own order.
            foreach (var serviceEvents in new[] { AppEvents.Concat(new[] { "Extra" }), AppEvents.Take(2) })
            {
                sent.Clear();
                ApplicationFeatureData.ApplyAppSettings(events, new AppFeatures { AppName = name, EnabledEvents = serviceEvents });
                var eventsSent = Assert.Single(sent);
                Assert.Equal(FeatureProperty.EnabledEvents, eventsSent.FeatureProperty);
                Assert.Equal(AppEvents, (IEnumerable<string>)eventsSent.Data);
            }
        }
    }

    public class DisplayModeProfileTests
    {
        [Fact]
        public void AProfileReadFromJsonCanBeSelected()
        {
            string json = JsonConvert.SerializeObject(new DisplayModeProfile(new List<MonitorSetting>(), null, "Work"));

            var read = JsonConvert.DeserializeObject<DisplayModeProfile>(json);
            // The command must be usable on an instance Json.NET built, and executing it with null
            // must mark the profile selected.
            read.SelectItem.Execute(null);

            Assert.Equal("Work", read.Name);
            Assert.True(read.Selected);
        }
    }

    [Collection("Profile folder")]
    public class ScheduledSettingsTests
    {
        [Fact]
        public void ASavedListIsReadBackByANewManager()
        {
            string path = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "ScheduledSettings.json");
            // Any file already there is kept and written back in the finally block, so the test
            // leaves the folder as it found it.
            string kept = File.Exists(path) ? File.ReadAllText(path) : null;
            File.Delete(path);
            try
            {
                var manager = new ScheduledSettingsManager();
                Assert.Empty(manager.ScheduledSettings);
                var time = new DateTime(2024, 5, 6, 22, 30, 0);
                // Adding to the collection is all that saves; no save call comes before a second
                // manager reads the file.
                manager.ScheduledSettings.Add(new ScheduledSettingsData { SleepWake = SleepWakeType.Sleep, Time = time, Repeat = RepeatType.Daily });
                manager.ScheduledSettings.Add(new ScheduledSettingsData { SleepWake = SleepWakeType.Wake, Time = time.AddHours(9), Repeat = RepeatType.Weekly });

                // A new manager reads the file, so order, kinds, times and repeat types are
                // expected to survive as written.
                var read = new ScheduledSettingsManager().ScheduledSettings;

                Assert.Equal(2, read.Count);
                Assert.Equal(SleepWakeType.Sleep, read[0].SleepWake);
                Assert.Equal(time, read[0].Time);
                Assert.Equal(RepeatType.Daily, read[0].Repeat);
                Assert.Equal(SleepWakeType.Wake, read[1].SleepWake);
                Assert.Equal(time.AddHours(9), read[1].Time);
                Assert.Equal(RepeatType.Weekly, read[1].Repeat);
            }
            finally
            {
                if (kept != null)
                {
                    File.WriteAllText(path, kept);
                }
                else
                {
                    File.Delete(path);
                }
            }
        }
    }
}
