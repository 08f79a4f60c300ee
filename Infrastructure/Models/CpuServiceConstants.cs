/*
 * Shared constants for a CPU monitor: the named-pipe address and endpoint name of its service, two
 * timer intervals, the Processor / % Processor Time / _Total performance counter that gives total
 * CPU use, and three fixed colors.
 */
using System.Windows.Media;

namespace Infrastructure.Models {
	public static class CpuServiceConstants {
		public const string SERVICE_URI = "net.pipe://localhost/CpuService";
		public const string ENDPOINT_NAME = "SeltezaCpuService";

		public const int MONITOR_TIMER = 5000;
		public const int UPDATE_TIMER = 1000;

		//performance counter info for the amount of cpu time being used
		public const string CATEGORY_NAME = "Processor";
		public const string COUNTER_NAME = "% Processor Time";
		public const string INSTANCE_NAME = "_Total";

		public static Color GREEN = Color.FromRgb(0x00, 0x80, 0x00);
		public static Color RED = Color.FromRgb(0xFF, 0x00, 0x00);
		public static Color BLACK = Color.FromRgb(0x00, 0x00, 0x00);
	}
}
