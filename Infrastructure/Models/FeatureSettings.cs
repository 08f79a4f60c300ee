using System.Runtime.Serialization;

namespace Infrastructure.Models {

	// do this for types that have a common base class
	[DataContract]
	[KnownType(typeof(FeatureSettings))]
	public class FeatureSettings {

		/// <summary>
		/// The only data member; the type tag for settings-derived classes.
		/// </summary>
		[DataMember]
		public FeatureType Type { get; set; }

		public FeatureSettings() {
		}

		public FeatureSettings(FeatureType type) {
			Type = type;
		}

	}
}
