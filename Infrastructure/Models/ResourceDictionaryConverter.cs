/*
 * Reads typed values from the application's resources by key. When the entry is missing or has
 * another type, it falls back to a new white brush or to the key itself.
 */
using System.Windows;
using System.Windows.Media;

namespace Infrastructure.Models {

	public static class ResourceDictionaryConverter {

		public static SolidColorBrush GetSolidColorBrush(string key) {
			object res = Application.Current.Resources[key];
			if (res != null) {
				if (res.GetType().Equals(typeof(SolidColorBrush))) {
					return (res as SolidColorBrush);
				}
			}
			return new SolidColorBrush(Colors.White);
		}

		public static string GetString(string key) {
			object res = Application.Current.Resources[key];
			if (res != null) {
				if (res.GetType().Equals(typeof(string))) {
					return (res as string);
				}
			}
			return key;
		}
	}
}
