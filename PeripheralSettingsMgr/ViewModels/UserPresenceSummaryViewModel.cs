using ContextSensingClient;
using Infrastructure.Enums;
using Infrastructure.ViewModels;
using PeripheralSettingsMgr.Events;
using PeripheralSettingsMgr.Interfaces;
using PeripheralSettingsMgr.Models.HumanPresence;
using Prism.Events;
using Prism.Regions;
using Infrastructure.Interfaces;

namespace PeripheralSettingsMgr.ViewModels
{
    /// <summary>
    /// Summary card that leads to the user-presence detail page. The title resource key, detail
    /// view name and icon are handed to the base class.
    /// </summary>
    public class UserPresenceSummaryViewModel : NavBaseSummaryViewModel
    {
        private const string CARD_TITLE_STRING = "UserPresenceTitleString";
        private const string DETAIL_CARD_NAME = "UserPresenceView";

        // Icon to show in menu.
        private const IconType CARD_ICON_TYPE = IconType.UserPresence;

        private readonly IEventAggregator _events;
        private readonly IUserPresenceManager _userPresenceManager;


        // Set to "true" to indicate this is the summary.
        public bool Summary { get { return true; } set { } }
        /// <summary>
        /// Same read-through as the simple summary card. The getters return the manager's objects,
        /// and the setters ignore assignment so a binding cannot replace them.
        /// </summary>
        public LockFeatureData LockFeatures { get { return _userPresenceManager.LockFeatures; } set { } }
        public WakeFeatureData WakeFeatures { get { return _userPresenceManager.WakeFeatures; } set { } }
        public NoLockOnPresenceFeatureData NoLockOnPresenceFeatures { get { return _userPresenceManager.NoLockOnPresenceFeatures; } set { } }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="events">The event aggregator.</param>
        /// <param name="regionMgr">The region manager.</param>
        /// <param name="userPresenceManager">The user presence manager.</param>
        /// <param name="resourceManager">The resource manager.</param>
        public UserPresenceSummaryViewModel(IEventAggregator events, IRegionManager regionMgr, IUserPresenceManager userPresenceManager, ICustomResourceManager resourceManager)
            : base(regionMgr, resourceManager, CARD_TITLE_STRING, DETAIL_CARD_NAME, CARD_ICON_TYPE)
        {
            // Store the parameters locally.
            _events = events;
            _userPresenceManager = userPresenceManager;
        }
    }
}
