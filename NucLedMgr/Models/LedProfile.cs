/*
 * Holds a named list of LEDs as chassis LED feature settings; only the name and LED list are read
 * from or written to JSON, while the selection and interface flags stay in memory.
 */
using Infrastructure.Models;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace NucLedMgr.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LedProfile : FeatureSettings
    {
        public static FeatureType FEATURE_TYPE = FeatureType.ChassisLed;

        [JsonProperty]
        public string Name { get; set; }
        [JsonProperty]
        public List<Led> Leds { get; set; }
        public bool Selected { get; set; }
        public bool InterfacesSet { get; set; }

        public LedProfile(LedProfile profile)
        {
            Name = profile.Name;
            // ToList gives the copy its own list, so adding or removing LEDs leaves the source
            // alone, though both share the same Led objects; InterfacesSet stays false.
            Leds = profile.Leds.ToList();
            Selected = profile.Selected;
        }

        public LedProfile(string name, List<Led> leds)
            : base(LedProfile.FEATURE_TYPE)
        {
            Name = name;
            Leds = leds;
            Selected = false;
            InterfacesSet = true;
        }

        /// <summary>
        /// The JSON deserializer builds profiles through this constructor, leaving InterfacesSet
        /// false.
        /// </summary>
        [JsonConstructor]
        public LedProfile()
        {
            Selected = false;
            InterfacesSet = false;
        }
    }
}
