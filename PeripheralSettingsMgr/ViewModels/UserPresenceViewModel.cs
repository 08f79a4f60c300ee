using ContextSensingClient;
using Infrastructure.Enums;
using Infrastructure.Interfaces;
using Prism.Events;
using Prism.Regions;
using PeripheralSettingsMgr.Events;
using PeripheralSettingsMgr.Interfaces;
using PeripheralSettingsMgr.Models.HumanPresence;
using Infrastructure.ViewModels;

namespace PeripheralSettingsMgr.ViewModels
{
    /// <summary>
    /// Detail page for user presence. It exposes the same three feature objects as the summary
    /// cards, and Summary is false to mark it as the detail page.
    /// </summary>
    public class UserPresenceViewModel : BaseDetailViewModel
    {
        // Icon to show in menu.
        private const IconType ICON_TYPE = IconType.UserPresence;

        private readonly IEventAggregator _events;
        private readonly IRegionManager _regionMgr;
        private readonly IUserPresenceManager _userPresenceManager;

        // Set to "false" to indicate this is not the summary.
        public bool Summary { get { return false; } set { } }
        /// <summary>
        /// The setters discard the value. Bindings edit members of the manager's objects, so
        /// changes here are the same state the summary cards read.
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
        public UserPresenceViewModel(IEventAggregator events, IRegionManager regionMgr, IUserPresenceManager userPresenceManager, ICustomResourceManager resourceManager)
            : base(resourceManager, ICON_TYPE)
        {
            // Store the parameters locally.
            _events = events;
            _regionMgr = regionMgr;
            _userPresenceManager = userPresenceManager;
        }
    }
}
