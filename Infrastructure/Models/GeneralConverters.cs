/*
 * Treats a string as true only when it parses to exactly 1; null, unparsable text and any other
 * number give false.
 */
namespace Infrastructure.Models {

    public static class GeneralConverters {

		public static bool StringIntToBool(string value) {
			int result = -1;
			int.TryParse(value, out result);
			if (result != 1) {
				return false;
			}
			return true;
		}
	}
}
