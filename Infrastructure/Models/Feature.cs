/*
 * Data-contract model of one feature: its type, the interface types it supports, a priority level
 * and a selected index, with a constructor that sets all four.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Infrastructure.Models {

	[DataContract]
	public class Feature {
		[DataMember]
		public FeatureType Type { get; set; }

		[DataMember]
		public List<FeatureInterfaceType> SupportedInterfaces { get; set; }

		[DataMember]
		public int PriorityLevel { get; set; }

		//this is the selected index of the feature(radio button,etc)
		[DataMember]
		public int Index { get; set; }

		public Feature() {

		}
		public Feature(FeatureType type, List<FeatureInterfaceType> interfaces, int priority, int index) {
			Type = type;
			SupportedInterfaces = interfaces;
			PriorityLevel = priority;
			Index = index;
		}
	}
}
