using ContextSensingClient;
using Infrastructure.Enums;
using Infrastructure.ViewModels;
using PeripheralSettingsMgr.Events;
using PeripheralSettingsMgr.Interfaces;
using PeripheralSettingsMgr.Models.HumanPresence;
using Prism.Events;
using Prism.Regions;
using Infrastructure.Interfaces;
using System;

namespace PeripheralSettingsMgr.ViewModels
{
    /// <summary>
    /// Summary card for user presence. One switch drives the lock, wake and no-lock-on-presence
    /// external-monitor flags together, and the slider sets the lock time.
    /// </summary>
    public class UserPresenceSimpleSummaryViewModel : BaseSummaryViewModel
    {
        // Icon to show in menu.
        private const IconType CARD_ICON_TYPE = IconType.UserPresence;

        private readonly IEventAggregator _events;
        private readonly IUserPresenceManager _userPresenceManager;

        // "Enable" presence sensing property constants.
        private const string ENABLE_PROPERTY = "Enable";
        private bool _enable;

        // "Time to lock" property constants.
        private const string TIME_TO_LOCK_PROPERTY = "TimeToLock";
        private int _timeToLock;

        // "Lock value" property constants.
        private const string LOCK_VALUE_PROPERTY = "LockValue";

        // Set to "true" to indicate this is the summary.
        public bool Summary { get { return true; } set { } }
        /// <summary>
        /// The setters discard the value. The getters return the manager's own objects, so writing
        /// to their members changes the manager's state directly.
        /// </summary>
        public LockFeatureData LockFeatures { get { return _userPresenceManager.LockFeatures; } set { } }
        public WakeFeatureData WakeFeatures { get { return _userPresenceManager.WakeFeatures; } set { } }
        public NoLockOnPresenceFeatureData NoLockOnPresenceFeatures { get { return _userPresenceManager.NoLockOnPresenceFeatures; } set { } }

        /// <summary>
        /// The boolean property and update.
        /// </summary>
        public bool Enable
        {
            get { return _enable; }
            set
            {
                // All three flags are written before the field so they stay in step. The switch
                // reads as on only when all three are on.
                LockFeatures.EnableLockWithExternalMonitor = value;
                WakeFeatures.EnableWakeWithExternalMonitor = value;
                NoLockOnPresenceFeatures.EnableNLoPWithExternalMonitor = value;
                SetProperty(ref _enable, value, ENABLE_PROPERTY);
            }
        }

        /// <summary>
        /// The int property and update.
        /// Since the slider in the view does not update in real-time, a setting can be updated continuously
        /// without changing the value in the manager.
        /// </summary>
        public int TimeToLock
        {
            get { return _timeToLock; }
            set
            {
                // The dimming interval is derived from the lock time. For example, 300 with a
                // divisor of 4 gives 75.
                LockFeatures.DimmingInterval = value / LockFeatures.DimmingDivisor;
                LockFeatures.LockAfterDimInterval = value;
                SetProperty(ref _timeToLock, value, TIME_TO_LOCK_PROPERTY);
                // LockValue depends on LockAfterDimInterval and has no setter, so its change must
                // be raised by hand.
                RaisePropertyChanged(LOCK_VALUE_PROPERTY);
            }
        }

        public double LockValue
        {
            // The total shown is the pre-dim time plus the lock-after-dim time. For example, 30 +
            // 300 gives 330.
            get { return LockFeatures.PreDimInterval + LockFeatures.LockAfterDimInterval; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="events">The event aggregator. Used for launching the detail view and state updates.</param>
        /// <param name="regionMgr">The region manager.</param>
        /// <param name="userPresenceManager">The user presence manager.</param>
        /// <param name="resourceManager">The resource manager.</param>
        public UserPresenceSimpleSummaryViewModel(IEventAggregator events, IRegionManager regionMgr, IUserPresenceManager userPresenceManager, ICustomResourceManager resourceManager)
            : base(resourceManager, CARD_ICON_TYPE)
        {
            // Store the parameters locally.
            _events = events;
            _userPresenceManager = userPresenceManager;

            // Subscribe to state updates.
            _events.GetEvent<UserPresenceSettingsUpdateEvent>().Subscribe(UpdateValues);

            // Initialize the properties.
            _timeToLock = LockFeatures.LockAfterDimInterval;
            // A mixed state, such as lock on but wake off, shows the switch as off.
            _enable = LockFeatures.EnableLockWithExternalMonitor && WakeFeatures.EnableWakeWithExternalMonitor && NoLockOnPresenceFeatures.EnableNLoPWithExternalMonitor;
        }

        /// <summary>
        /// Handles a user presence feature setting update.
        /// </summary>
        /// <param name="data">The feature type.</param>
        private void UpdateValues(FeatureType data)
        {
            // Only a lock update re-reads the lock time. Any other feature type refreshes just
            // the switch, but all three notifications are still raised.
            if (data == FeatureType.Lock)
            {
                _timeToLock = LockFeatures.LockAfterDimInterval;
            }
            // The fields are written directly, bypassing the setters, so an incoming update is not
            // written back into the three feature flags.
            _enable = LockFeatures.EnableLockWithExternalMonitor && WakeFeatures.EnableWakeWithExternalMonitor && NoLockOnPresenceFeatures.EnableNLoPWithExternalMonitor;
            RaisePropertyChanged(TIME_TO_LOCK_PROPERTY);
            RaisePropertyChanged(ENABLE_PROPERTY);
            RaisePropertyChanged(LOCK_VALUE_PROPERTY);
        }
    }
}
