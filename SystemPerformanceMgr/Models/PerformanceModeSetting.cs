/*
 * Serializable feature setting that pairs one performance mode for DC power with one for AC power,
 * plus an index and a flag marking it as current.
 */
using Infrastructure.Models;
using System.Runtime.Serialization;

namespace SystemPerformanceMgr.Models
{
    [DataContract]
    [KnownType(typeof(PerformanceModeSetting))]
    public class PerformanceModeSetting : FeatureSettings
    {
        /// <summary>
        /// Passed to the base by both constructors, so every instance is tagged as the CpuPowerMode
        /// feature.
        /// </summary>
        public static FeatureType FEATURE_TYPE = FeatureType.CpuPowerMode;

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public bool Current { get; set; }

        [DataMember]
        public PerformanceMode DC { get; set; }

        [DataMember]
        public PerformanceMode AC { get; set; }

        public PerformanceModeSetting() : base(FEATURE_TYPE)
        {
            // With no arguments, both modes take the PerformanceMode defaults: every level
            // Balanced and index -1.
            Index = 2; // Default index
            Current = false;
            DC = new PerformanceMode();
            AC = new PerformanceMode();
        }

        public PerformanceModeSetting(int index, bool current, PerformanceMode dc, PerformanceMode pluggedIn) : base(FEATURE_TYPE)
        {
            Index = index;
            Current = current;
            DC = dc;
            AC = pluggedIn;
        }

        public override string ToString()
        {
            // Shows the index, then the AC code string, then the DC code string, separated by " |
            // ".
            return Index.ToString() + " | AC: " + AC.ToString() + " | DC: " + DC.ToString();
        }
    }
}
