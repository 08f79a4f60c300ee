/*
 * Serializable settings for this feature; only AutoUpdate is a data member. Both constructors pass
 * the static FEATURE_TYPE to FeatureSettings, reading its value at the time of construction.
 */
using Infrastructure.Models;
using System.Runtime.Serialization;

namespace UpdateMgr.Models
{
    [DataContract]
    [KnownType(typeof(UpdateSettings))]
    public class UpdateSettings : FeatureSettings
    {
        public static FeatureType FEATURE_TYPE;

        public UpdateSettings() : base(FEATURE_TYPE) {}
        
        public UpdateSettings(bool autoUpdate) : base(FEATURE_TYPE)
        {
            AutoUpdate = autoUpdate;
        }

        [DataMember]
        public bool AutoUpdate { get; set; }
    }
}
