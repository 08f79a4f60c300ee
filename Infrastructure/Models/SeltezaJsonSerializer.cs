using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ErrorEventArgs = Newtonsoft.Json.Serialization.ErrorEventArgs;

namespace Infrastructure.Models {

    /// <summary>
    /// All calls share one static binder whose KnownTypes each call overwrites. Concurrent binding
    /// calls can resolve against another caller's list.
    /// </summary>
    public static class SeltezaJsonSerializer {

		//This has to be outside the function call or it loses
		//its state between each function call. Because of that
		//static deserialize/serialization will not be thread safe
		//so make sure to only use them in functions that are
		//wrapped in a lock
		private static readonly KnownTypesBinder knownTypesBinder = new KnownTypesBinder();

		/// <summary>
		/// All exceptions are swallowed, so a failed save is silent to the caller.
		/// </summary>
		public static void Serialize<T>(T entity, string path) {
			try {
				File.WriteAllText(path, JsonConvert.SerializeObject(entity));
			} catch (Exception) {
			}
		}

		/// <summary>
		/// knownTypes is unused here. A missing file, unreadable file or invalid JSON all return
		/// default(T): null for classes and zero for value types.
		/// </summary>
		public static T Deserialize<T>(string path, List<Type> knownTypes, EventHandler<ErrorEventArgs> errorHandler = null) {
			var result = default(T);
			//this returns default for object type and null on array type
			if (!File.Exists(path)) {
				//file does not exist
				return result;
			}

			try {
				// A supplied handler decides whether errors are skipped or still thrown.
				if (errorHandler != null) {
					result = JsonConvert.DeserializeObject<T>(File.ReadAllText(path), new JsonSerializerSettings() {
						Error = errorHandler
					});
				} else {
					result = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
				}
			} catch (Exception) {
				result = default(T);
			}
			return result;
		}

		/// <summary>
		/// Type names are written for objects so polymorphic settings round-trip through
		/// KnownTypesBinder. Exceptions propagate to the caller.
		/// </summary>
		public static void SerializeWithBinding<T>(T entity, string path, List<Type> knownTypes) {
			knownTypesBinder.KnownTypes = knownTypes;
			try {
				File.WriteAllText(path, JsonConvert.SerializeObject(entity, new JsonSerializerSettings() {
					TypeNameHandling = TypeNameHandling.Objects,
					SerializationBinder = knownTypesBinder
				}));
			} catch (Exception e) {
				// "throw e" resets the stack trace to this line.
				throw e;
			}
		}

		public static T DeserializeWithBinding<T>(string path, List<Type> knownTypes, EventHandler<ErrorEventArgs> errorHandler = null) {
			knownTypesBinder.KnownTypes = knownTypes;
			var result = default(T);
			//this returns default for object type and null on array type
			if (!File.Exists(path)) {
				//file does not exist
				return result;
			}

			// Both reads use the type names and binder SerializeWithBinding writes with.
			try {
				if (errorHandler != null) {
					result = JsonConvert.DeserializeObject<T>(File.ReadAllText(path), new JsonSerializerSettings() {
						TypeNameHandling = TypeNameHandling.Objects,
						SerializationBinder = knownTypesBinder,
						Error = errorHandler
					});
				} else {
					result = JsonConvert.DeserializeObject<T>(File.ReadAllText(path), new JsonSerializerSettings() {
						TypeNameHandling = TypeNameHandling.Objects,
						SerializationBinder = knownTypesBinder
					});
				}
			} catch (Exception) {
				result = default(T);
			}
			return result;
		}
	}
}
