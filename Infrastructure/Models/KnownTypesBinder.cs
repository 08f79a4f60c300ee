/*
 * Json.NET binder that writes only a type's short name, with no assembly, and on reading resolves
 * that name against the KnownTypes list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Infrastructure.Models {

	internal class KnownTypesBinder : Newtonsoft.Json.Serialization.ISerializationBinder {
		public IList<Type> KnownTypes { get; set; }

		public Type BindToType(string assemblyName, string typeName) {
			// Throws if two known types share the name, and returns null when none matches.
			return KnownTypes.SingleOrDefault(t => t.Name == typeName);
		}

		public void BindToName(Type serializedType, out string assemblyName, out string typeName) {
			assemblyName = null;
			typeName = serializedType.Name;
		}
	}
}
