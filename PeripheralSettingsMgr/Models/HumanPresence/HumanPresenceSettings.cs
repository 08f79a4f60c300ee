/*
 * Wraps the lock, no-lock-on-presence and wake feature settings read from ContextSensingClient in
 * bindable models, plus a static check for application settings. Each model is filled in its
 * constructor straight into backing fields, so building one publishes nothing. A property setter
 * stores the value through SetProperty, which raises PropertyChanged, then publishes on the shared
 * IEventAggregator. Enable flags go out as a HumanPresenceSettingEnableEvent carrying a
 * (FeatureType, bool) tuple, and every other setting goes out as a HumanPresenceSettingUpdateEvent
 * carrying a SetOptionData. UpdateData refreshes a model from fresh feature data by writing fields
 * and raising PropertyChanged, without publishing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Events;
using Prism.Mvvm;
using ContextSensingClient;
using PeripheralSettingsMgr.Events;

namespace PeripheralSettingsMgr.Models.HumanPresence
{
    /// <summary>
    /// Bindable model of the lock feature's twelve settings. Every setter tags its event with
    /// FeatureType.Lock through TYPE, so subscribers can tell it apart from the NLOP and WOA models
    /// that reuse FeatureProperty values such as ExternalMonitorEnabled and WaitInterval.
    /// </summary>
    public class LockFeatureData : BindableBase
    {
        /// <summary>
        /// Setters call this without a null check, so a null aggregator makes the first property
        /// set throw NullReferenceException.
        /// </summary>
        private readonly IEventAggregator _events;
        /// <summary>
        /// Only exposed unchanged through DimmingDivisor; nothing in this class divides by it.
        /// </summary>
        private const int DIMMING_DIVISOR = 12;
        /// <summary>
        /// Computed once at type initialization: 30 seconds gives TotalMilliseconds 30000.0, cast
        /// to int 30000. It is static readonly rather than const because a TimeSpan call is not a
        /// compile-time constant.
        /// </summary>
        private static readonly int LOCK_INTERVAL
            = (int)TimeSpan.FromSeconds(30).TotalMilliseconds;
        private const FeatureType TYPE = FeatureType.Lock;

        private bool _walEnabled;
        private bool _externalMonitor;
        private bool _enableLockWithExternalMonitor;
        private int _preDimInterval;
        private int _waitInterval;
        private bool _dimScreen;
        private bool _powerRequest;
        private bool _useLyncSDK;
        private int _lockAfterDimInterval;
        private bool _displayOffAfterLock;
        private int _dimmingInterval;
        private int _notPresentDimTarget;

        /// <summary>
        /// Pass UserPresenceManager's limits through as instance properties. No setter here clamps
        /// against them, so a value outside these bounds is stored and published as given.
        /// </summary>
        public int TimeIntervalMin => UserPresenceManager.TIME_INTERVAL_MIN;
        public int TimeIntervalMax => UserPresenceManager.TIME_INTERVAL_MAX;
        public int PercentIntervalMin => UserPresenceManager.PERCENT_MIN;
        public int PercentIntervalMax => UserPresenceManager.PERCENT_MAX;
        public int DimmingDivisor => DIMMING_DIVISOR;
        public int LockInterval => LOCK_INTERVAL;

        /// <summary>
        /// The enable flag travels on a different event than the other settings: a Tuple of TYPE
        /// and the new value, not a SetOptionData.
        /// </summary>
        public bool WalEnabled
        {
            get { return _walEnabled; }
            set
            {
                // SetProperty's bool result is ignored, so the publish below happens even when the
                // value is unchanged; only PropertyChanged is skipped in that case.
                SetProperty(ref _walEnabled, value);
                _events.GetEvent<HumanPresenceSettingEnableEvent>().Publish(new Tuple<FeatureType, bool>(TYPE, value));
            }
        }
        public bool ExternalMonitor
        {
            get { return _externalMonitor; }
            set
            {
                SetProperty(ref _externalMonitor, value);
                // SetOptionData boxes the bool into its object Data, so a subscriber must cast it
                // according to the FeatureProperty.
                var data = new SetOptionData(TYPE, FeatureProperty.ExternalMonitorEnabled, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool EnableLockWithExternalMonitor
        {
            get { return _enableLockWithExternalMonitor; }
            set
            {
                SetProperty(ref _enableLockWithExternalMonitor, value);
                var data = new SetOptionData(TYPE, FeatureProperty.LockWithExternalMonitor, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        /// <summary>
        /// Integer settings follow the same store-then-publish order with no range check; a
        /// negative or zero value is published as is.
        /// </summary>
        public int PreDimInterval
        {
            get { return _preDimInterval; }
            set
            {
                SetProperty(ref _preDimInterval, value);
                var data = new SetOptionData(TYPE, FeatureProperty.PreDimInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int WaitInterval
        {
            get { return _waitInterval; }
            set
            {
                SetProperty(ref _waitInterval, value);
                var data = new SetOptionData(TYPE, FeatureProperty.WaitInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool DimScreen
        {
            get { return _dimScreen; }
            set
            {
                SetProperty(ref _dimScreen, value);
                var data = new SetOptionData(TYPE, FeatureProperty.DimScreen, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool PowerRequest
        {
            get { return _powerRequest; }
            set
            {
                SetProperty(ref _powerRequest, value);
                var data = new SetOptionData(TYPE, FeatureProperty.PowerRequest, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        /// <summary>
        /// Stored and forwarded under FeatureProperty.UseLyncSDK like the other flags; this class
        /// does nothing else with it.
        /// </summary>
        public bool UseLyncSDK
        {
            get { return _useLyncSDK; }
            set
            {
                SetProperty(ref _useLyncSDK, value);
                var data = new SetOptionData(TYPE, FeatureProperty.UseLyncSDK, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int LockAfterDimInterval
        {
            get { return _lockAfterDimInterval; }
            set
            {
                SetProperty(ref _lockAfterDimInterval, value);
                var data = new SetOptionData(TYPE, FeatureProperty.LockAfterDimInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool DisplayOffAfterLock
        {
            get { return _displayOffAfterLock; }
            set
            {
                SetProperty(ref _displayOffAfterLock, value);
                var data = new SetOptionData(TYPE, FeatureProperty.DisplayOffAfterLock, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int DimmingInterval
        {
            get { return _dimmingInterval; }
            set
            {
                SetProperty(ref _dimmingInterval, value);
                var data = new SetOptionData(TYPE, FeatureProperty.DimmingInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int NotPresentDimTarget
        {
            get { return _notPresentDimTarget; }
            set
            {
                SetProperty(ref _notPresentDimTarget, value);
                var data = new SetOptionData(TYPE, FeatureProperty.NotPresentDimTarget, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }

        /// <summary>
        /// Copies every value into backing fields directly, bypassing the setters, so constructing
        /// the model neither publishes an event nor raises PropertyChanged. Features is read
        /// without a null check, so it must not be null.
        /// </summary>
        public LockFeatureData(IEventAggregator events, LockFeatures Features)
        {
            _events = events;
            _walEnabled = Features.WALEnabled;
            _externalMonitor = Features.ExternalMonitor;
            _enableLockWithExternalMonitor = Features.EnableLockWithExternalMonitor;
            _preDimInterval = Features.PreDimInterval;
            _waitInterval = Features.WaitInterval;
            _dimScreen = Features.DimScreen;
            _powerRequest = Features.PowerRequest;
            _useLyncSDK = Features.UseLyncSDK;
            _lockAfterDimInterval = Features.LockAfterDimInterval;
            _displayOffAfterLock = Features.DisplayOffAfterLock;
            _dimmingInterval = Features.DimmingInterval;
            _notPresentDimTarget = Features.NotPresentDimTarget;
        }

        /// <summary>
        /// Each field is assigned before its PropertyChanged is raised, so a handler reading the
        /// property sees the new value. PropertyChanged fires for all twelve properties even when a
        /// value did not change.
        /// </summary>
        public void UpdateData(LockFeatures Features)
        {
            // Not going to raise event to sync clients
            _walEnabled = Features.WALEnabled;
            RaisePropertyChanged(nameof(WalEnabled));
            _externalMonitor = Features.ExternalMonitor;
            RaisePropertyChanged(nameof(ExternalMonitor));
            _enableLockWithExternalMonitor = Features.EnableLockWithExternalMonitor;
            RaisePropertyChanged(nameof(EnableLockWithExternalMonitor));
            _preDimInterval = Features.PreDimInterval;
            RaisePropertyChanged(nameof(PreDimInterval));
            _waitInterval = Features.WaitInterval;
            RaisePropertyChanged(nameof(WaitInterval));
            _dimScreen = Features.DimScreen;
            RaisePropertyChanged(nameof(DimScreen));
            _powerRequest = Features.PowerRequest;
            RaisePropertyChanged(nameof(PowerRequest));
            _useLyncSDK = Features.UseLyncSDK;
            RaisePropertyChanged(nameof(UseLyncSDK));
            _lockAfterDimInterval = Features.LockAfterDimInterval;
            RaisePropertyChanged(nameof(LockAfterDimInterval));
            _displayOffAfterLock = Features.DisplayOffAfterLock;
            RaisePropertyChanged(nameof(DisplayOffAfterLock));
            _dimmingInterval = Features.DimmingInterval;
            RaisePropertyChanged(nameof(DimmingInterval));
            _notPresentDimTarget = Features.NotPresentDimTarget;
            RaisePropertyChanged(nameof(NotPresentDimTarget));
        }
    }

    /// <summary>
    /// Stateless helper: ApplyAppSettings compares the settings reported for the app with the
    /// values this assembly wants and publishes corrections on the update event, tagged
    /// FeatureType.App.
    /// </summary>
    public class ApplicationFeatureData
    {
        private static readonly FeatureType TYPE = FeatureType.App;

        /// <summary>
        /// Name of the process's entry assembly, read once when the type is first used.
        /// </summary>
        private static readonly string _appName = Assembly.GetEntryAssembly().GetName().Name;
        /// <summary>
        /// The event names this application wants enabled. Their order does not matter, since
        /// ApplyAppSettings compares them as sets.
        /// </summary>
        private static readonly List<string> _enabledEvents
            = new List<string> { "ExternalMonitor", "WalkAwayLock", "WakeOnApproach", "ProximityDistance" };

        /// <summary>
        /// Publishes at most two updates, one for each kind of mismatch, and nothing when the name
        /// and the event set already match.
        /// </summary>
        public static void ApplyAppSettings(IEventAggregator events, AppFeatures features)
        {
            // Plain string inequality is ordinal and case-sensitive, so a name differing only in
            // case still triggers an update carrying this assembly's name.
            if (features.AppName != _appName)
            {
                var data = new SetOptionData(TYPE, FeatureProperty.AppName, _appName);
                events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }

            // Except in both directions is a set comparison that ignores order and duplicates. For
            // example, a reported list of ExternalMonitor, WalkAwayLock and WakeOnApproach gives
            // an empty newEvents and a missingEvents of ProximityDistance, so the full list is
            // published. The same four names in another order, with one repeated, leave both lists
            // empty, and nothing is sent. A null EnabledEvents throws ArgumentNullException here.
            var newEvents = features.EnabledEvents.Except(_enabledEvents).ToList();
            var missingEvents = _enabledEvents.Except(features.EnabledEvents).ToList();
            if (newEvents.Count > 0 || missingEvents.Count > 0)
            {
                // Sends the whole desired list rather than the differences. Data is the static
                // list instance itself, shared with every later call.
                var data = new SetOptionData(TYPE, FeatureProperty.EnabledEvents, _enabledEvents);
                events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
    }

    /// <summary>
    /// Bindable model of no-lock-on-presence, tagged FeatureType.NLOP. It follows the same fill,
    /// set and update pattern as LockFeatureData, without the fixed lock and dimming values.
    /// </summary>
    public class NoLockOnPresenceFeatureData : BindableBase
    {
        private readonly IEventAggregator _events;
        private const FeatureType TYPE = FeatureType.NLOP;

        private bool _nlopEnabled;
        private bool _externalMonitor;
        private bool _enableNLoPWithExternalMonitor;
        private bool _enableOnBattery;
        /// <summary>
        /// Filled from Features.LowBatteryRemainingMinutesLimit, while the setter publishes it
        /// under FeatureProperty.LowBatteryPercentageBoundary.
        /// </summary>
        private int _lowBatteryRemainingPercentageLimit;
        private int _waitInterval;
        private int _failSafeTimeout;

        public int TimeIntervalMin => UserPresenceManager.TIME_INTERVAL_MIN;
        public int TimeIntervalMax => UserPresenceManager.TIME_INTERVAL_MAX;
        public int PercentIntervalMin => UserPresenceManager.PERCENT_MIN;
        public int PercentIntervalMax => UserPresenceManager.PERCENT_MAX;
        /// <summary>
        /// Enable flag, published as a (FeatureType.NLOP, value) tuple on the enable event instead
        /// of as a SetOptionData.
        /// </summary>
        public bool NlopEnabled
        {
            get { return _nlopEnabled; }
            set
            {
                // As with the other setters, the publish below runs whether or not SetProperty
                // found a change.
                SetProperty(ref _nlopEnabled, value);
                _events.GetEvent<HumanPresenceSettingEnableEvent>().Publish(new Tuple<FeatureType, bool>(TYPE, value));
            }
        }
        public bool ExternalMonitor
        {
            get { return _externalMonitor; }
            set
            {
                SetProperty(ref _externalMonitor, value);
                var data = new SetOptionData(TYPE, FeatureProperty.ExternalMonitorEnabled, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool EnableNLoPWithExternalMonitor
        {
            get { return _enableNLoPWithExternalMonitor; }
            set
            {
                SetProperty(ref _enableNLoPWithExternalMonitor, value);
                // The property name and the FeatureProperty differ here; the event carries
                // NLOPWithExternalMonitor.
                var data = new SetOptionData(TYPE, FeatureProperty.NLOPWithExternalMonitor, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool EnableOnBattery
        {
            get { return _enableOnBattery; }
            set
            {
                SetProperty(ref _enableOnBattery, value);
                // The UI name EnableOnBattery maps to FeatureProperty.UseNloPonBattery.
                var data = new SetOptionData(TYPE, FeatureProperty.UseNloPonBattery, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int LowBatteryRemainingPercentageLimit
        {
            get { return _lowBatteryRemainingPercentageLimit; }
            set
            {
                SetProperty(ref _lowBatteryRemainingPercentageLimit, value);
                var data = new SetOptionData(TYPE, FeatureProperty.LowBatteryPercentageBoundary, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int WaitInterval
        {
            get { return _waitInterval; }
            set
            {
                SetProperty(ref _waitInterval, value);
                // Shares FeatureProperty.WaitInterval with the lock model; only TYPE distinguishes
                // the two updates.
                var data = new SetOptionData(TYPE, FeatureProperty.WaitInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int FailSafeTimeout
        {
            get { return _failSafeTimeout; }
            set
            {
                SetProperty(ref _failSafeTimeout, value);
                // Published under FeatureProperty.FailSafeTimeoutInterval, with no range check on
                // the value.
                var data = new SetOptionData(TYPE, FeatureProperty.FailSafeTimeoutInterval, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }

        /// <summary>
        /// Fills the backing fields without going through setters, so nothing is published while
        /// the model is built; Features must not be null.
        /// </summary>
        public NoLockOnPresenceFeatureData(IEventAggregator events, NoLockOnPresenceFeatures Features)
        {
            _events = events;
            _nlopEnabled = Features.NLoPEnabled;
            _externalMonitor = Features.ExternalMonitor;
            _enableNLoPWithExternalMonitor = Features.EnableNLoPWithExternalMonitor;
            _enableOnBattery = Features.EnableOnBattery;
            _lowBatteryRemainingPercentageLimit = Features.LowBatteryRemainingMinutesLimit;
            _waitInterval = Features.WaitInterval;
            _failSafeTimeout = Features.FailSafeTimeout;
        }

        /// <summary>
        /// Raises PropertyChanged for all seven properties after assigning each field, whether or
        /// not the value changed.
        /// </summary>
        public void UpdateData(NoLockOnPresenceFeatures Features)
        {
            // Not going to raise event to sync clients
            _nlopEnabled = Features.NLoPEnabled;
            RaisePropertyChanged(nameof(NlopEnabled));
            _externalMonitor = Features.ExternalMonitor;
            RaisePropertyChanged(nameof(ExternalMonitor));
            _enableNLoPWithExternalMonitor = Features.EnableNLoPWithExternalMonitor;
            RaisePropertyChanged(nameof(EnableNLoPWithExternalMonitor));
            _enableOnBattery = Features.EnableOnBattery;
            RaisePropertyChanged(nameof(EnableOnBattery));
            _lowBatteryRemainingPercentageLimit = Features.LowBatteryRemainingMinutesLimit;
            RaisePropertyChanged(nameof(LowBatteryRemainingPercentageLimit));
            _waitInterval = Features.WaitInterval;
            RaisePropertyChanged(nameof(WaitInterval));
            _failSafeTimeout = Features.FailSafeTimeout;
            RaisePropertyChanged(nameof(FailSafeTimeout));
        }
    }

    /// <summary>
    /// Immutable message for HumanPresenceSettingUpdateEvent. Data is object, so one event type
    /// carries bool, int, string or List&lt;string&gt; payloads. The publishers here pair each
    /// FeatureProperty with one payload type, and a subscriber must cast Data to match. Null data
    /// is accepted as given.
    /// </summary>
    public class SetOptionData
    {
        public FeatureType FeatureType { get; }
        public FeatureProperty FeatureProperty { get; }
        public object Data { get; }

        public SetOptionData(FeatureType type, FeatureProperty property, object data)
        {
            FeatureType = type;
            FeatureProperty = property;
            Data = data;
        }
    }

    /// <summary>
    /// Bindable model of the wake feature's five settings, tagged FeatureType.WOA. It follows the
    /// same fill, set and update pattern as the other two models.
    /// </summary>
    public class WakeFeatureData : BindableBase
    {
        private readonly IEventAggregator _events;
        private const FeatureType TYPE = FeatureType.WOA;

        private bool _woaEnabled;
        private bool _externalMonitor;
        private bool _enableWakeWithExternalMonitor;
        private bool _wakeOnLowBattery;
        /// <summary>
        /// Filled from Features.LowBatteryRemainingMinutesLimit and published under
        /// FeatureProperty.LowBatteryPercentageBoundary, as in the NLOP model.
        /// </summary>
        private int _lowBatteryRemainingPercentageLimit;

        public int TimeIntervalMin => UserPresenceManager.TIME_INTERVAL_MIN;
        public int TimeIntervalMax => UserPresenceManager.TIME_INTERVAL_MAX;
        public int PercentIntervalMin => UserPresenceManager.PERCENT_MIN;
        public int PercentIntervalMax => UserPresenceManager.PERCENT_MAX;
        /// <summary>
        /// Enable flag, sent as a (FeatureType.WOA, value) tuple on the enable event.
        /// </summary>
        public bool WoaEnabled
        {
            get { return _woaEnabled; }
            set
            {
                // The publish that follows is unconditional; only PropertyChanged depends on
                // SetProperty seeing a change.
                SetProperty(ref _woaEnabled, value);
                _events.GetEvent<HumanPresenceSettingEnableEvent>().Publish(new Tuple<FeatureType, bool>(TYPE, value));
            }
        }
        public bool ExternalMonitor
        {
            get { return _externalMonitor; }
            set
            {
                SetProperty(ref _externalMonitor, value);
                var data = new SetOptionData(TYPE, FeatureProperty.ExternalMonitorEnabled, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool EnableWakeWithExternalMonitor
        {
            get { return _enableWakeWithExternalMonitor; }
            set
            {
                SetProperty(ref _enableWakeWithExternalMonitor, value);
                var data = new SetOptionData(TYPE, FeatureProperty.WakeWithExternalMonitor, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public bool WakeOnLowBattery
        {
            get { return _wakeOnLowBattery; }
            set
            {
                SetProperty(ref _wakeOnLowBattery, value);
                // Boxed bool under FeatureProperty.WakeOnLowBattery; no other setting here depends
                // on it.
                var data = new SetOptionData(TYPE, FeatureProperty.WakeOnLowBattery, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }
        public int LowBatteryRemainingPercentageLimit
        {
            get { return _lowBatteryRemainingPercentageLimit; }
            set
            {
                SetProperty(ref _lowBatteryRemainingPercentageLimit, value);
                // The same FeatureProperty is used by the NLOP model, so subscribers must check
                // FeatureType to route this value.
                var data = new SetOptionData(TYPE, FeatureProperty.LowBatteryPercentageBoundary, value);
                _events.GetEvent<HumanPresenceSettingUpdateEvent>().Publish(data);
            }
        }

        /// <summary>
        /// Copies the five values into backing fields, publishing nothing; Features must not be
        /// null.
        /// </summary>
        public WakeFeatureData(IEventAggregator events, WakeFeatures Features)
        {
            _events = events;
            _woaEnabled = Features.WOAEnabled;
            _externalMonitor = Features.ExternalMonitor;
            _enableWakeWithExternalMonitor = Features.EnableWakeWithExternalMonitor;
            _wakeOnLowBattery = Features.WakeOnLowBattery;
            _lowBatteryRemainingPercentageLimit = Features.LowBatteryRemainingMinutesLimit;
        }

        /// <summary>
        /// Assigns each field before raising its PropertyChanged, so a handler reads the new value;
        /// all five notifications fire even for unchanged values.
        /// </summary>
        public void UpdateData(WakeFeatures Features)
        {
            // Not going to raise event to sync clients
            _woaEnabled = Features.WOAEnabled;
            RaisePropertyChanged(nameof(WoaEnabled));
            _externalMonitor = Features.ExternalMonitor;
            RaisePropertyChanged(nameof(ExternalMonitor));
            _enableWakeWithExternalMonitor = Features.EnableWakeWithExternalMonitor;
            RaisePropertyChanged(nameof(EnableWakeWithExternalMonitor));
            _wakeOnLowBattery = Features.WakeOnLowBattery;
            RaisePropertyChanged(nameof(WakeOnLowBattery));
            _lowBatteryRemainingPercentageLimit = Features.LowBatteryRemainingMinutesLimit;
            RaisePropertyChanged(nameof(LowBatteryRemainingPercentageLimit));
        }
    }
}
