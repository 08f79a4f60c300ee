/*
 * Maps enum values to and from the text of their DescriptionAttribute by reflecting over the
 * enum's fields. Reading a description gives null when a member has none. Looking a value up by
 * description also accepts a bare member name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace Infrastructure.Models {
	public static class EnumExtension {

		public static string GetDescription<T>(this T value) {
			Type type = value.GetType();
			string name = Enum.GetName(type, value);
			if (name != null) {
				FieldInfo field = type.GetField(name);
				if (field != null) {
					DescriptionAttribute attr = Attribute.GetCustomAttribute(field,
						typeof(DescriptionAttribute)) as DescriptionAttribute;
					if (attr != null) {
						return attr.Description;
					}
				}
			}
			return null;
		}

		public static T GetValueFromDescription<T>(string description) {
			var type = typeof(T);
			if (!type.IsEnum) {
				throw new InvalidOperationException();
			}

			foreach (var field in type.GetFields()) {
				if (Attribute.GetCustomAttribute(field,
				typeof(DescriptionAttribute)) is DescriptionAttribute attribute) {
					if (attribute.Description.Equals(description)) {
						return (T)field.GetValue(null);
					}
				} else {
					if (field.Name.Equals(description)) {
						return (T)field.GetValue(null);
					}
				}
			}
			// No match gives default(T). That includes a null description, which matches neither
			// Description nor Name. The result is the enum's zero value even if no member has it.
			return default(T);
		}
	}
}
