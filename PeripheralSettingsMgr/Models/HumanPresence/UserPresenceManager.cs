using System;
using Prism.Events;
using ContextSensingClient;
using PeripheralSettingsMgr.Events;
using PeripheralSettingsMgr.Interfaces;

namespace PeripheralSettingsMgr.Models.HumanPresence
{
    /// <summary>
    /// Joins the three feature models to the presence-sensing service: their changes go to the
    /// service, and the service's options come back into them.
    /// </summary>
    public class UserPresenceManager : IUserPresenceManager
    {
        /// <summary>
        /// Slider bounds shared by the feature screens: times in milliseconds, as LockInterval is,
        /// and percentages.
        /// </summary>
        public const int TIME_INTERVAL_MIN = 0;
        public const int TIME_INTERVAL_MAX = 600000;
        public const int PERCENT_MIN = 0;
        public const int PERCENT_MAX = 100;

        private readonly IEventAggregator _events;
        private readonly ContextSensingClientInterface _client;

        public LockFeatureData LockFeatures { get; set; }
        public WakeFeatureData WakeFeatures { get; set; }
        public NoLockOnPresenceFeatureData NoLockOnPresenceFeatures { get; set; }

        public UserPresenceManager(IEventAggregator events, ContextSensingClientInterface client)
        {
            _events = events;
            _client = client;

            LockFeatures = new LockFeatureData(events, client.GetLockFeatures());
            WakeFeatures = new WakeFeatureData(events, client.GetWakeFeatures());
            NoLockOnPresenceFeatures = new NoLockOnPresenceFeatureData(events, client.GetNoLockOnPresenceFeatures());

            _client.OptionsChanged += Refresh;
            _events.GetEvent<HumanPresenceSettingEnableEvent>().Subscribe(EnableFeature);
            _events.GetEvent<HumanPresenceSettingUpdateEvent>().Subscribe(SetOption);

            // Subscribed first, so the app record it sends reaches the service.
            ApplicationFeatureData.ApplyAppSettings(_events, _client.GetAppFeatures());
        }

        private void EnableFeature(Tuple<FeatureType, bool> feature)
        {
            if (feature.Item2)
            {
                _client.Enable(feature.Item1);
            }
            else
            {
                _client.Disable(feature.Item1);
            }
        }

        private void SetOption(SetOptionData option)
        {
            _client.SetOption(option.FeatureType, option.FeatureProperty, option.Data);
        }

        /// <summary>
        /// Reads the changed feature's options back into its model and tells the screens which
        /// feature it was.
        /// </summary>
        private void Refresh(FeatureType feature)
        {
            switch (feature)
            {
                case FeatureType.Lock:
                    LockFeatures.UpdateData(_client.GetLockFeatures());
                    break;
                case FeatureType.WOA:
                    WakeFeatures.UpdateData(_client.GetWakeFeatures());
                    break;
                case FeatureType.NLOP:
                    NoLockOnPresenceFeatures.UpdateData(_client.GetNoLockOnPresenceFeatures());
                    break;
                default:
                    // The app record has no model; it is applied when the manager is built.
                    return;
            }
            _events.GetEvent<UserPresenceSettingsUpdateEvent>().Publish(feature);
        }
    }
}
