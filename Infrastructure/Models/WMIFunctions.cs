using System;
using System.Management;
using Prism.Logging;

namespace Infrastructure.Models {

    public static class WMIFunctions {

		public delegate byte[] WMICallDelegate(string CommandName, byte[] Parameters, ILoggerFacade logger = null);

		//to change a color, call CallSVC_Put after getting the accepted
		//command, then proceed to set the color by calling CallSVC_Set with the
		//unique command for that led, pass in the uint
		//representation of the color using the BitConverter.ToUint32()
		//if it's a two color led, the second color is offset 4 from the first
		//as it's 4 bytes in size and stored right after the first color
		public static byte[] WMICall(string CommandName, byte[] Parameters, ILoggerFacade logger = null) {
			// Calls one method of the CISD_WMI class in root\WMI with a 32-bit command. Returns an
			// empty array on any failure.
			object[] objDataElements = new object[1];
			ManagementClass CISD_WMI = null;

			try {
				// Only the first four bytes of Parameters are used, little-endian on x86:
				// {1,0,0,0} becomes 1. Fewer than four bytes throws and yields an empty result.
				objDataElements[0] = BitConverter.ToUInt32(Parameters, 0);
				ConnectionOptions con = new ConnectionOptions();
				ManagementScope scope = new ManagementScope(@"root\WMI", con);

				ManagementPath path = new ManagementPath("CISD_WMI");
				CISD_WMI = new ManagementClass(scope, path, null);
				ManagementBaseObject inParams = CISD_WMI.Methods[CommandName].InParameters;
				inParams["Cmd"] = objDataElements[0];
				var outInstances = CISD_WMI.GetInstances();
				// Only the first instance is invoked; with no instances the result is empty.
				foreach (ManagementObject obj in outInstances) {
					return ParseResults(obj.InvokeMethod(CommandName, inParams, null));
				}
			} catch (Exception e) {
				if (logger != null) {
					logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(e), Category.Exception, Priority.High);
				}
			} finally {
				CISD_WMI?.Dispose();
			}
			return new byte[0];
		}

		private static byte[] ParseResults(ManagementBaseObject results) {
			foreach (PropertyData resultProperty in results.Properties) {
				if (resultProperty.Name.Equals("Data")) {
					// Takes the embedded Data object's Bytes property. A missing or non-byte-array
					// value returns an empty array.
					foreach (PropertyData innerProperty in ((ManagementBaseObject)resultProperty.Value).Properties) {
						if (innerProperty.Name.Equals("Bytes")) {
							if (innerProperty.Value.GetType() == typeof(byte[])) {
								return (byte[])innerProperty.Value;
							} else {
								return new byte[0];
							}
						}
					}
					return new byte[0];
				}
			}
			return new byte[0];
		}
	}
}
