using PeripheralSettingsMgr.Models.HumanPresence;

namespace PeripheralSettingsMgr.Interfaces
{
    /// <summary>
    /// Defines the interface for managing user presence features.
    /// </summary>
    public interface IUserPresenceManager
    {
        /// <summary>
        /// Gets or sets the lock features data.
        /// </summary>
        LockFeatureData LockFeatures { get; set; }

        /// <summary>
        /// Gets or sets the wake features data.
        /// </summary>
        WakeFeatureData WakeFeatures { get; set; }

        /// <summary>
        /// Gets or sets the No lock features data.
        /// </summary>
        NoLockOnPresenceFeatureData NoLockOnPresenceFeatures { get; set; }
    }
}
