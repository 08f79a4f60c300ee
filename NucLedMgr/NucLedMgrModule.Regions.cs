using System.Collections.Generic;
using Infrastructure.Interfaces;
using Infrastructure.Models;
using NucLedMgr.Arduino.Interfaces;
using NucLedMgr.Arduino.Models;
using NucLedMgr.Interfaces;
using NucLedMgr.Models;
using NucLedMgr.Views;
using Prism.Ioc;

namespace NucLedMgr
{
    public partial class NucLedMgrModule
    {
        /// <summary>
        /// Registers the services the view models share (the LED profiles, the colours, the zone
        /// patterns and the serial device, one instance each) and the detail views, then places a
        /// card into the region of each feature this module serves, named the prefix followed by
        /// the feature's priority and index: chassis LEDs driven over the serial (Arduino)
        /// interface get the zone card, other chassis LEDs the WMI LED card, and either light bar
        /// the light-bar card. Other features are left to their own modules.
        /// </summary>
        private void LoadRegions(List<Feature> features)
        {
            _containerRegistry.RegisterSingleton<ISettingsManager, SettingsManager>();
            _containerRegistry.RegisterSingleton<IColorManager, ColorManager>();
            _containerRegistry.RegisterSingleton<IPatternManager, ArduinoPatternManager>();
            _containerRegistry.RegisterSingleton<ISerialDeviceClient, SerialDeviceClient>();
            _containerRegistry.RegisterForNavigation<NucLedView>();
            _containerRegistry.RegisterForNavigation<ChassisLedView>();

            foreach (Feature feature in features)
            {
                string regionName = NavigationConstants.CONTENT_REGION + feature.PriorityLevel.ToString() + feature.Index.ToString();
                switch (feature.Type)
                {
                    case FeatureType.ChassisLed:
                        if (feature.SupportedInterfaces.Contains(FeatureInterfaceType.Arduino))
                        {
                            _regionMgr.RegisterViewWithRegion(regionName, typeof(LedSummaryView));
                        }
                        else
                        {
                            // Started now, so the LED profile types are known before the saved
                            // feature profiles are read, and it hears them when they are applied.
                            _containerProvider.Resolve<ISettingsManager>();
                            _regionMgr.RegisterViewWithRegion(regionName, typeof(WmiLedSummaryView));
                        }
                        break;
                    case FeatureType.LightbarSingleColor:
                    case FeatureType.LightbarMultiColor:
                        _regionMgr.RegisterViewWithRegion(regionName, typeof(AlexaLightbarView));
                        break;
                }
            }
        }
    }
}
