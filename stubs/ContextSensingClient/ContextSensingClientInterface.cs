// Stand-in for the presence-sensing service's client SDK: the client. It keeps the enable flags and
// option values it is given and hands them back as option sets; there is no service and no sensor.
using System;
using System.Collections.Generic;

namespace ContextSensingClient
{
    public class ContextSensingClientInterface
    {
        private readonly HashSet<FeatureType> _enabled = new HashSet<FeatureType>();
        private readonly Dictionary<Tuple<FeatureType, FeatureProperty>, object> _options =
            new Dictionary<Tuple<FeatureType, FeatureProperty>, object>();

        /// <summary>Raised with the feature whose enable flag or options were changed.</summary>
        public event Action<FeatureType> OptionsChanged;

        public void Enable(FeatureType feature)
        {
            _enabled.Add(feature);
            OptionsChanged?.Invoke(feature);
        }

        public void Disable(FeatureType feature)
        {
            _enabled.Remove(feature);
            OptionsChanged?.Invoke(feature);
        }

        public void SetOption(FeatureType feature, FeatureProperty property, object value)
        {
            _options[Tuple.Create(feature, property)] = value;
            OptionsChanged?.Invoke(feature);
        }

        public LockFeatures GetLockFeatures()
        {
            return new LockFeatures
            {
                WALEnabled = _enabled.Contains(FeatureType.Lock),
                ExternalMonitor = Option<bool>(FeatureType.Lock, FeatureProperty.ExternalMonitorEnabled),
                EnableLockWithExternalMonitor = Option<bool>(FeatureType.Lock, FeatureProperty.LockWithExternalMonitor),
                DimScreen = Option<bool>(FeatureType.Lock, FeatureProperty.DimScreen),
                PowerRequest = Option<bool>(FeatureType.Lock, FeatureProperty.PowerRequest),
                UseLyncSDK = Option<bool>(FeatureType.Lock, FeatureProperty.UseLyncSDK),
                DisplayOffAfterLock = Option<bool>(FeatureType.Lock, FeatureProperty.DisplayOffAfterLock),
                PreDimInterval = Option<int>(FeatureType.Lock, FeatureProperty.PreDimInterval),
                WaitInterval = Option<int>(FeatureType.Lock, FeatureProperty.WaitInterval),
                LockAfterDimInterval = Option<int>(FeatureType.Lock, FeatureProperty.LockAfterDimInterval),
                DimmingInterval = Option<int>(FeatureType.Lock, FeatureProperty.DimmingInterval),
                NotPresentDimTarget = Option<int>(FeatureType.Lock, FeatureProperty.NotPresentDimTarget)
            };
        }

        /// <summary>The low-battery limit the program sets as LowBatteryPercentageBoundary comes back in
        /// LowBatteryRemainingMinutesLimit, the field it reads; the same holds for no-lock-on-presence.</summary>
        public WakeFeatures GetWakeFeatures()
        {
            return new WakeFeatures
            {
                WOAEnabled = _enabled.Contains(FeatureType.WOA),
                ExternalMonitor = Option<bool>(FeatureType.WOA, FeatureProperty.ExternalMonitorEnabled),
                EnableWakeWithExternalMonitor = Option<bool>(FeatureType.WOA, FeatureProperty.WakeWithExternalMonitor),
                WakeOnLowBattery = Option<bool>(FeatureType.WOA, FeatureProperty.WakeOnLowBattery),
                LowBatteryRemainingMinutesLimit = Option<int>(FeatureType.WOA, FeatureProperty.LowBatteryPercentageBoundary)
            };
        }

        public NoLockOnPresenceFeatures GetNoLockOnPresenceFeatures()
        {
            return new NoLockOnPresenceFeatures
            {
                NLoPEnabled = _enabled.Contains(FeatureType.NLOP),
                ExternalMonitor = Option<bool>(FeatureType.NLOP, FeatureProperty.ExternalMonitorEnabled),
                EnableNLoPWithExternalMonitor = Option<bool>(FeatureType.NLOP, FeatureProperty.NLOPWithExternalMonitor),
                EnableOnBattery = Option<bool>(FeatureType.NLOP, FeatureProperty.UseNloPonBattery),
                LowBatteryRemainingMinutesLimit = Option<int>(FeatureType.NLOP, FeatureProperty.LowBatteryPercentageBoundary),
                WaitInterval = Option<int>(FeatureType.NLOP, FeatureProperty.WaitInterval),
                FailSafeTimeout = Option<int>(FeatureType.NLOP, FeatureProperty.FailSafeTimeoutInterval)
            };
        }

        public AppFeatures GetAppFeatures()
        {
            return new AppFeatures
            {
                AppName = Option<string>(FeatureType.App, FeatureProperty.AppName),
                EnabledEvents = Option<IEnumerable<string>>(FeatureType.App, FeatureProperty.EnabledEvents) ?? new string[0]
            };
        }

        /// <summary>The value last set for the feature's option, or the type's default.</summary>
        private T Option<T>(FeatureType feature, FeatureProperty property)
        {
            return _options.TryGetValue(Tuple.Create(feature, property), out object value) ? (T)value : default(T);
        }
    }
}
