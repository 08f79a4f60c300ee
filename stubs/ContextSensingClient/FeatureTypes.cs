// Stand-in for the presence-sensing service's client SDK: the features, their option names and the
// option sets the service hands out, with the members the program reads.
using System.Collections.Generic;

namespace ContextSensingClient
{
    public enum FeatureType { Lock, WOA, NLOP, App }

    public enum FeatureProperty
    {
        AppName,
        DimScreen,
        DimmingInterval,
        DisplayOffAfterLock,
        EnabledEvents,
        ExternalMonitorEnabled,
        FailSafeTimeoutInterval,
        LockAfterDimInterval,
        LockWithExternalMonitor,
        LowBatteryPercentageBoundary,
        NLOPWithExternalMonitor,
        NotPresentDimTarget,
        PowerRequest,
        PreDimInterval,
        UseLyncSDK,
        UseNloPonBattery,
        WaitInterval,
        WakeOnLowBattery,
        WakeWithExternalMonitor
    }

    /// <summary>Walk-away lock options.</summary>
    public class LockFeatures
    {
        public bool WALEnabled;
        public bool ExternalMonitor;
        public bool EnableLockWithExternalMonitor;
        public bool DimScreen;
        public bool PowerRequest;
        public bool UseLyncSDK;
        public bool DisplayOffAfterLock;
        public int PreDimInterval;
        public int WaitInterval;
        public int LockAfterDimInterval;
        public int DimmingInterval;
        public int NotPresentDimTarget;
    }

    /// <summary>Wake-on-approach options.</summary>
    public class WakeFeatures
    {
        public bool WOAEnabled;
        public bool ExternalMonitor;
        public bool EnableWakeWithExternalMonitor;
        public bool WakeOnLowBattery;
        public int LowBatteryRemainingMinutesLimit;
    }

    /// <summary>No-lock-on-presence options.</summary>
    public class NoLockOnPresenceFeatures
    {
        public bool NLoPEnabled;
        public bool ExternalMonitor;
        public bool EnableNLoPWithExternalMonitor;
        public bool EnableOnBattery;
        public int LowBatteryRemainingMinutesLimit;
        public int WaitInterval;
        public int FailSafeTimeout;
    }

    /// <summary>The service's record of a client application.</summary>
    public class AppFeatures
    {
        public string AppName;
        public IEnumerable<string> EnabledEvents;
    }
}
