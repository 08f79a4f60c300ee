/*
 * Finds which hardware features the platform reports, filters and adjusts that list, and drives
 * the rest of the UI from it. LoadFeatures is the single entry point. It asks the WMI client for
 * features, strips the types left out here and moves the system monitor out of the button row. It
 * then either publishes UnsupportedPlatformEvent and stops, or publishes the content region names,
 * loads the feature modules and finally publishes the feature list. The filtered list lives in
 * _supported and is shared by every step, so GetSupportedFeatures must run before the region and
 * module steps read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Prism.Events;
using Prism.Modularity;
using Infrastructure.Models;
using Infrastructure.Events;
using FeatureMgr.Events;
using FeatureMgr.Interfaces;

namespace FeatureMgr.Models
{
    public class FeatureManager : IFeatureManager
    {
        /// <summary>
        /// Prefix of every generated region name; GetContentRegions appends the priority level and
        /// then the index to it.
        /// </summary>
        private const string CONTENT_REGION = "ContentRegion";
        /// <summary>
        /// Module names handed to the module manager in LoadFeatureModules; each must match the
        /// name its module is registered under.
        /// </summary>
        private const string PERIPHERAL_SETTINGS_MODULE = "PeripheralSettingsMgrModule";
        private const string MOBILE_LED_MODULE = "MobileLedMgrModule";
        private const string UPDATE_MANAGER_MODULE = "UpdateMgrModule";
        private const string NUC_LED_MODULE = "NucLedMgrModule";
        private const string SYSTEM_PERFORMANCE_MODULE = "SystemPerformanceMgrModule";

        private readonly IEventAggregator _events;
        private readonly IModuleManager _moduleManager;
        private readonly IWmiClient _wmiClient;

        /// <summary>
        /// Current filtered feature list; replaced wholesale on each GetSupportedFeatures call and
        /// then read by the region and module steps.
        /// </summary>
        private List<Feature> _supported = new List<Feature>();

        public FeatureManager(IEventAggregator events, IModuleManager moduleManager, IWmiClient wmiClient)
        {
            _events = events;
            _moduleManager = moduleManager;
            _wmiClient = wmiClient;
            
        }

        public void LoadFeatures()
        {
            GetSupportedFeatures();

            // A null or empty list means nothing to show: only UnsupportedPlatformEvent goes out,
            // and no regions, module loads or FeaturesEvent follow.
            if (_supported == null || _supported.Count == 0)
            {
                _events.GetEvent<UnsupportedPlatformEvent>().Publish();
                return;
            }

            // Region names are published before any module is requested, so subscribers such as
            // the profiles view hold them first.
            _events.GetEvent<ContentRegionsEvent>().Publish(GetContentRegions());
            LoadFeatureModules();
        }

        /// <summary>
        /// Builds one region name per distinct (PriorityLevel, Index) pair and sorts the names into
        /// three lists by level. Sorting by level then index puts duplicates side by side, so
        /// comparing each entry with the previous one is enough to drop them. For example, features
        /// at (1,0), (1,0) and (1,2) give ContentRegion10 and ContentRegion12 in the primary list.
        /// Levels other than 0, 1 and 2 get no region at all.
        /// </summary>
        private List<Tuple<int, List<string>>> GetContentRegions()
        {
            List<Tuple<int, List<string>>> contentRegions = new List<Tuple<int, List<string>>>();

            List<string> buttonViewRegions = new List<string>();
            List<string> primaryViewRegions = new List<string>();
            List<string> secondaryViewRegions = new List<string>();

            List<Feature> sortedFeatures = _supported.OrderBy(f => f.PriorityLevel)
                .ThenBy(f => f.Index)
                .ToList();

            for (int i = 0; i < sortedFeatures.Count(); i++)
            {
                if (i > 0)
                {
                    if ((sortedFeatures[i].PriorityLevel == sortedFeatures[i-1].PriorityLevel) && 
                        (sortedFeatures[i].Index == sortedFeatures[i-1].Index))
                    {
                        continue;
                    }
                }

                switch (sortedFeatures[i].PriorityLevel)
                {
                    case 0:
                        buttonViewRegions.Add(CONTENT_REGION + sortedFeatures[i].PriorityLevel.ToString() + sortedFeatures[i].Index.ToString());
                        break;
                    case 1:
                        primaryViewRegions.Add(CONTENT_REGION + sortedFeatures[i].PriorityLevel.ToString() + sortedFeatures[i].Index.ToString());
                        break;
                    case 2:
                        secondaryViewRegions.Add(CONTENT_REGION + sortedFeatures[i].PriorityLevel.ToString() + sortedFeatures[i].Index.ToString());
                        break;
                    default:
                        continue;
                } 
            }

            // Add tuples in order so the profiles view knows which is which
            contentRegions.Add(new Tuple<int, List<string>>(0, buttonViewRegions));
            contentRegions.Add(new Tuple<int, List<string>>(1, primaryViewRegions));
            contentRegions.Add(new Tuple<int, List<string>>(2, secondaryViewRegions));
            // The result holds three tuples keyed 0, 1 and 2, even when a list is empty.
            return contentRegions;
        }

        private void GetSupportedFeatures()
        {
            _supported = _wmiClient.GetSupportedFeatures();

            RemoveFeaturesNotYetSupportedInSelteza();
        }

        /// <summary>
        /// Drops the keyboard LED, key lock, num pad and OSD feature types outright. A system
        /// monitor feature at priority 0 is moved to priority 2, so it lands among the secondary
        /// regions instead of the button regions. Only the first system monitor entry is checked.
        /// </summary>
        private void RemoveFeaturesNotYetSupportedInSelteza()
        {
            _supported.RemoveAll(x => x.Type == FeatureType.KeyboardLedSingleColor || x.Type == FeatureType.KeyboardLedIndividualKeyControl);

            _supported.RemoveAll(x => x.Type == FeatureType.KeyWinLock || x.Type == FeatureType.KeyFnLock);

            _supported.RemoveAll(x => x.Type == FeatureType.KeyNumPad || x.Type == FeatureType.KeyOSD);
            
            Feature hardwareMonitor = _supported.FirstOrDefault(x => x.Type == FeatureType.SystemMonitor);
            if (hardwareMonitor != null)
            {
                if (hardwareMonitor.PriorityLevel == 0)
                {
                    hardwareMonitor.PriorityLevel = 2;
                }
            }            
        }

        /// <summary>
        /// Requests the module that owns each supported feature type. Several types map to one
        /// module, so the same module name can be requested more than once, and types not listed
        /// here load nothing. FeaturesEvent is published after all module requests, carrying the
        /// full filtered list.
        /// </summary>
        private void LoadFeatureModules()
        {
            foreach(Feature supportedFeature in _supported)
            {
                switch (supportedFeature.Type)
                {
                    case FeatureType.DisplaySettings:
                    case FeatureType.NucWakeSleepSettings:
                    case FeatureType.UserPresence:
                        _moduleManager.LoadModule(PERIPHERAL_SETTINGS_MODULE);
                        break;
                    case FeatureType.KeyboardLedSingleColor:
                    case FeatureType.KeyboardLedIndividualKeyControl:
                    case FeatureType.KeyWinLock:
                    case FeatureType.KeyFnLock:
                    case FeatureType.KeyNumPad:
                    case FeatureType.KeyOSD:
                        _moduleManager.LoadModule(MOBILE_LED_MODULE);
                        break;
                    case FeatureType.CpuPowerMode:
                    case FeatureType.dGpuPowerMode:
                    case FeatureType.FanPowerMode:
                    case FeatureType.SystemMonitor:
                        _moduleManager.LoadModule(SYSTEM_PERFORMANCE_MODULE);
                        break;
                    case FeatureType.Updates:
                        _moduleManager.LoadModule(UPDATE_MANAGER_MODULE);
                         break;
                    case FeatureType.ChassisLed:
                    case FeatureType.LightbarSingleColor:
                    case FeatureType.LightbarMultiColor:
                        _moduleManager.LoadModule(NUC_LED_MODULE);
                        break;
                }
            }

            _events.GetEvent<FeaturesEvent>().Publish(_supported);
        }

    }
}
