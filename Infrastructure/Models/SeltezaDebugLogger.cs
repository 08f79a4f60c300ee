using System;
using System.IO;
using Prism.Logging;

namespace Infrastructure.Models {

	//Do not instantiate this directly unless we are really
	//deep in silent mode service
	public class SeltezaDebugLogger : ILoggerFacade {
		/// <summary>
		/// One lock shared by every instance and by AlexaLog, so that writes and LogPath changes do
		/// not interleave.
		/// </summary>
		private static readonly object _locker = new object();
		public static string LogPath;
		public const string SeltezaLog = "SeltezaLog.txt";

		/// <summary>
		/// Each construction resets LogPath to the main log and writes a launch banner.
		/// </summary>
		public SeltezaDebugLogger() {
			lock (_locker) {
				LogPath = Path.Combine(ApplicationConstants.GetProfileFolderPath(), SeltezaLog);
				Log("-----------------Launched SELTEZA-----------------", Category.Debug, Priority.None);
			}
		}

		public void Log(string message, Category category, Priority priority) {
			lock (_locker) {
				// Info messages are dropped; only other categories reach the file.
				if (category == Category.Info) {//skip all info messages
					return;
				}
				string timeString = DateTime.Now.ToString();
				string logMessage = $"[{timeString}][{category.ToString()}]{message}\n";
				// AppendAllLines adds a line break after the trailing \n, so entries are separated
				// by a blank line. Write errors propagate to the caller.
				File.AppendAllLines(LogPath, new string[] { logMessage });
			}
		}

		public static string ExceptionMessageFormatter(Exception exception) {
			return exception.Message;
		}

		//for special case alexa logging
		public static void AlexaLog(string message) {
			lock (_locker) {
				// Its own file; the shared LogPath of the Log calls stays as it is.
				string alexaLogPath = Path.Combine(ApplicationConstants.GetProfileFolderPath(), "SeltezaAlexaExtensionLog.txt");
				string timeString = DateTime.Now.ToString();
				string logMessage = $"[{timeString}]{message}\n";
				try {
					File.AppendAllLines(alexaLogPath, new string[] { logMessage });
				} catch {
					// Write failures are swallowed here, unlike in Log.
					return;
				}
			}
		}
	}
}
