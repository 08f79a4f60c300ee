/*
 * Reads and changes a monitor's brightness, contrast, color temperature and gamma ramp through
 * Win32 calls and WMI. Callers pass a PHYSICAL_MONITOR handle or a device context, and native
 * boolean results come back as bools, -1 or an UNKNOWN enum value. Brightness has two paths:
 * DDC/CI calls on the physical monitor handle, and the WMI WmiMonitorBrightness classes, which are
 * not tied to any handle. GetBrightnessCapabilities picks one of these paths and SetBrightness
 * follows that choice. Gamma is written as a 256-step ramp per channel built from three weights,
 * and it is read back from the second ramp entry.
 */
using System;
using System.Management;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    /// <summary>
    /// Every member is static and the class keeps no state, so each call goes straight to the
    /// native API or to WMI.
    /// </summary>
    internal class DisplayControl
    {
        // constants for GetMonitorCapabilities call
        private const int MC_CAPS_BRIGHTNESS                    = 0x00000002;
        private const int MC_CAPS_CONTRAST          = 0x00000004;
        private const int MONITOR_DEFAULTTONEAREST = 0x00000001;

        /// <summary>
        /// Get and set gamma settings
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool SetDeviceGammaRamp(IntPtr hDC, ref RAMP lpRamp);

        /// <summary>
        /// GetDeviceGammaRampWrap allocates the three 256-entry arrays before passing the RAMP here
        /// for the device context's current ramp to be copied in.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        public static extern bool GetDeviceGammaRamp(IntPtr hDC, ref RAMP lpRamp);

        // functions for monitor handling
        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetMonitorContrast(IntPtr hMonitor, out uint pdwMinimumContrast,
            out uint pdwCurrentContrast,
            out uint pdwMaximumContrast);

        /// <summary>
        /// The DDC/CI reading reports the monitor's own minimum, current and maximum. The methods
        /// below use only the current value and pass it on unscaled.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetMonitorBrightness(IntPtr hMonitor, out uint pdwMinimumBrightness,
            out uint pdwCurrentBrightness,
            out uint pdwMaximumBrightness);

        /// <summary>
        /// Takes a raw value in the monitor's own range. SetBrightnessDDCCI passes the requested
        /// brightness truncated to an integer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool SetMonitorBrightness(IntPtr hMonitor, uint dwNewBrightness);

        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool SetMonitorContrast(IntPtr hMonitor, uint dwNewContrast);

        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetMonitorColorTemperature(IntPtr hMonitor, out ColorTemperatureType colorTemperature);

        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool SetMonitorColorTemperature(IntPtr hMonitor, ColorTemperatureType colorTemperature);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetCursorPos(out POINT lpPoint);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint dwFlags);

        /// <summary>
        /// Reports bit masks for the monitor's capabilities and its supported color temperatures.
        /// GetColorTemperatureCapabilities only checks whether the call succeeds and never inspects
        /// either mask.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Dxva2.dll", SetLastError = true)]
        private static extern bool GetMonitorCapabilities(IntPtr hMonitor, out uint pdwMonitorCapabilities,
            out uint pdwSupportedColorTemperatures);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr dtw, uint dwFlags);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// contrast supported
        /// </summary>
        public static bool GetContrastCapabilities(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
            // query the monitor for contrast

            // ReSharper disable once NotAccessedVariable
            uint min, current, max;
            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorContrast(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
            {
                // check if a retry is required
                if (!GetMonitorContrast(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
                {
                    // Only two failed queries in a row report contrast as unsupported. A failure
                    // followed by a successful retry counts the same as success on the first call.
                    return false;
                }

                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the raw current contrast in the monitor's own range, or -1 if the query fails.
        /// Unlike the capability check, no retry is made.
        /// </summary>
        public static double GetContrast(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
// query the monitor for contrast
            // ReSharper disable once NotAccessedVariable
            uint min, current, max;

            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorContrast(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
            {
                return -1;
            }

            return current;
        }

        /// <summary>
        /// The double is truncated toward zero before it is sent, so 49.9 is written as 49. The
        /// result is only whether the native call succeeded.
        /// </summary>
        public static bool SetContrast(MonitorSetting.PHYSICAL_MONITOR physicalMonitor, double contrast)
        {
            if (!SetMonitorContrast(physicalMonitor.hPhysicalMonitor, (UInt32)contrast))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Query the monitor to find out what color temperature types are supported
        /// </summary>
        /// <param name="physicalMonitor">The physical monitor structure to test against</param>
        public static bool GetColorTemperatureCapabilities(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
            // Get the monitor capabilities

            // ReSharper disable once NotAccessedVariable
            uint monitorCapabilites;
            // ReSharper disable once NotAccessedVariable
            uint supportedColorTemps;

            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorCapabilities(physicalMonitor.hPhysicalMonitor, out monitorCapabilites, out supportedColorTemps))
            {
                // check if a retry is required
                if (!GetMonitorCapabilities(physicalMonitor.hPhysicalMonitor, out monitorCapabilites, out supportedColorTemps))
                {
                    // Fails only after two consecutive failed capability queries. The returned
                    // masks are not examined, so success here does not show that any particular
                    // temperature is supported.
                    return false;
                }

                return true;
            }
            else
            {
                // ReSharper disable once RedundantIfElseBlock
                return true;
            }
        }

        /// <summary>
        /// A failed read yields MC_COLOR_TEMPERATURE_UNKNOWN, so callers see the same value for a
        /// failed read as for that enum member.
        /// </summary>
        public static ColorTemperatureType GetColorTemperature(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
// get the current color temperature
            ColorTemperatureType colorTemperature;

            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorColorTemperature(physicalMonitor.hPhysicalMonitor, out colorTemperature))
            {
                return ColorTemperatureType.MC_COLOR_TEMPERATURE_UNKNOWN;
            }

            return colorTemperature;
        }

        /// <summary>
        /// Set the monitor color temperature
        /// </summary>
        /// <param name="physicalMonitor">The physical monitor structure to set the setting to</param>
        /// <param name="colorTemperature">The new color temperature type to set</param>
        public static bool SetColorTemperature(MonitorSetting.PHYSICAL_MONITOR physicalMonitor,
            ColorTemperatureType colorTemperature)
        {
            // The enum value is passed through unchecked. Whether the monitor accepted it is shown
            // only by the returned bool.
            if (!SetMonitorColorTemperature(physicalMonitor.hPhysicalMonitor, colorTemperature))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// GetBrightnessCapabilities sets at most one of the two flags to true, because WMI is
        /// probed only when DDC/CI fails.
        /// </summary>
        public struct BrightnessCapabilities
        {
            public bool WmiSupported;
            public bool DDCCISupported;
        }

        /// <summary>
        /// DDC/CI is tried first, and WMI is queried only if DDC/CI fails. When DDC/CI works, WMI
        /// is reported as unsupported without being checked, so a monitor reachable both ways gets
        /// DDCCISupported only.
        /// </summary>
        public static BrightnessCapabilities GetBrightnessCapabilities(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
            BrightnessCapabilities capabilities = new BrightnessCapabilities()
            {
                DDCCISupported = GetBrightnessDDCCICapabilities(physicalMonitor)
            };
            if (!capabilities.DDCCISupported)
            {
                capabilities.WmiSupported = GetBrightnessWmiCapabilities();
            }
            else
            {
                capabilities.WmiSupported = false;
            }

            return capabilities;
        }

        /// <summary>
        /// Checks WMI first and DDC/CI second, the reverse order of GetBrightnessCapabilities, and
        /// probes both again on every call instead of using stored capabilities. When both paths
        /// answer, reads go through WMI, while SetBrightness given capabilities from
        /// GetBrightnessCapabilities writes through DDC/CI.
        /// </summary>
        public static double GetBrightness(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
            double current;
            if (GetBrightnessWmiCapabilities())
            {
                current = DisplayControl.GetBrightnessWmi();
            }
            else if (DisplayControl.GetBrightnessDDCCICapabilities(physicalMonitor))
            {
                current = DisplayControl.GetBrightnessDDCCI(physicalMonitor);
            }
            else
            {
                // -1 means neither path answered. Each path also returns -1 when its own read
                // fails.
                current = -1;
            }
            return current;
        }

        /// <summary>
        /// Set the brightness. The brightness value should be supported by the physical monitor
        /// see GetBrightnessCapabilities for details.
        /// </summary>
        /// <param name="physicalMonitor">The physical monitor structure to set the brightness to</param>
        /// <param name="brightness">The brightness value to set. Value needs to be between
        /// 0-100 both inclusive. brightness needs to be on multiple of 2</param>
        /// <param name="brightnessSupport">The BrightnessCapabilities structure that describes the brightness
        /// capabilities of the physical monitor</param>
        /// <returns>true if the new brightness value was applied to the monitor, false otherwise</returns>
        public static bool SetBrightness(MonitorSetting.PHYSICAL_MONITOR physicalMonitor, double brightness, BrightnessCapabilities brightnessSupport)
        {
            // WMI is checked first, but a struct from GetBrightnessCapabilities has at most one
            // flag set. With neither flag set, nothing is written and the result is false.
            if (brightnessSupport.WmiSupported)
            {
                return SetBrightnessWmi(brightness);
            }

            if (brightnessSupport.DDCCISupported)
            {
                return SetBrightnessDDCCI(physicalMonitor, brightness);
            }

            return false;
        }

        /// <summary>
        /// Support means the first WmiMonitorBrightness instance has a CurrentBrightness that
        /// parses as an unsigned integer. A query or parse exception gives false, as does an empty
        /// result, and later instances are never looked at. The query does not involve any monitor
        /// handle, so every monitor gets the same answer.
        /// </summary>
        private static bool GetBrightnessWmiCapabilities()
        {
            var wmiScope = new ManagementScope(@"root\WMI");
            var query = new SelectQuery("WmiMonitorBrightness");

            using (var search = new ManagementObjectSearcher(wmiScope, query))
            {
                try
                {
                    using (var objectCollection = search.Get())
                    {
                        foreach (var managementBaseObject in objectCollection)
                        {
                            var o = (ManagementObject) managementBaseObject;
                            // The parsed value is thrown away. The parse only makes a missing or
                            // non-numeric property throw and land in the catch.
                            UInt32.Parse(o["CurrentBrightness"].ToString());
                            return true;
                        }
                    }
                }
                catch (Exception e)
                {
                    return false;
                }

                return false;
            }
        }
        private static bool GetBrightnessDDCCICapabilities(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
            // ReSharper disable once NotAccessedVariable
            uint min, current, max;

            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorBrightness(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
            {
                // check if a retry is required
                if (!GetMonitorBrightness(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
                {
                    return false;
                }

                return true;
            }
            else
            {
                // ReSharper disable once RedundantIfElseBlock
                return true;
            }
        }

        /// <summary>
        /// Returns the first instance's CurrentBrightness, or -1 when there is no instance or when
        /// the query or the parse throws.
        /// </summary>
        private static double GetBrightnessWmi()
        {
            var wmiScope = new ManagementScope(@"root\WMI");
            var query = new SelectQuery("WmiMonitorBrightness");

            using (var search = new ManagementObjectSearcher(wmiScope, query))
            {
                try
                {
                    using (var objectCollection = search.Get())
                    {
                        foreach (var managementBaseObject in objectCollection)
                        {
                            var o = (ManagementObject) managementBaseObject;
                            return UInt32.Parse(o["CurrentBrightness"].ToString());
                        }
                    }
                }
                catch (Exception e)
                {
                    return -1;
                }
            }
            return -1;
        }

        /// <summary>
        /// Calls WmiSetBrightness on the first WmiMonitorBrightnessMethods instance only. It passes
        /// UInt32.MaxValue first and the brightness truncated to an integer second, so 62.7 becomes
        /// 62. Returns false only when no instance exists. Exceptions from the query or the call
        /// are not caught here and reach the caller; MonitorSetting.SetDisplay logs them.
        /// </summary>
        private static bool SetBrightnessWmi(double brightness)
        {
            var wmiScope = new ManagementScope(@"root\WMI");
            var query = new SelectQuery("WmiMonitorBrightnessMethods");

            using (var search = new ManagementObjectSearcher(wmiScope, query))
            {
                using (var objectCollection = search.Get())
                {
                    foreach (var managementBaseObject in objectCollection)
                    {
                        // ReSharper disable once SuggestVarOrType_BuiltInTypes
                        var o = (ManagementObject)managementBaseObject;
                        o.InvokeMethod("WmiSetBrightness", new Object[] { UInt32.MaxValue,
                                                                          (UInt32)brightness });
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes a single attempt with no retry. Returns -1 on failure, otherwise the raw current
        /// value in the monitor's own range.
        /// </summary>
        private static double GetBrightnessDDCCI(MonitorSetting.PHYSICAL_MONITOR physicalMonitor)
        {
// query the monitor for brightness
            // ReSharper disable once NotAccessedVariable
            uint min, current, max;

            // ReSharper disable once RedundantIfElseBlock
            if (!GetMonitorBrightness(physicalMonitor.hPhysicalMonitor, out min, out current, out max))
            {
                return -1;
            }

            return current;
        }

        /// <summary>
        /// The value is truncated to an integer before it is sent, and the result is only whether
        /// the native call succeeded.
        /// </summary>
        public static bool SetBrightnessDDCCI(MonitorSetting.PHYSICAL_MONITOR physicalMonitor, double brightness)
        {
            if (!SetMonitorBrightness(physicalMonitor.hPhysicalMonitor, (UInt32)brightness))
            {
                return false;
            }
            return true;
        }

        public static void SaveGammaSettingOnLaunch()
        {
            
        }

        public static bool ResetToDefaultGammaSetting()
        {
            return true;
        }

        /// <summary>
        /// The three RGB components are used directly as ramp weights; CalculateRamp turns each
        /// weight into 256 entries.
        /// </summary>
        public static bool SetGammaSetting(DisplaySetting.RGB rgb, IntPtr hdc)
        {
            return CalculateRamp(rgb.Red, rgb.Green, rgb.Blue, hdc);
        }

        /// <summary>
        /// Reads entry 1 of each channel, which CalculateRamp sets to 1 × weight, so a ramp written
        /// with red 200.7 reads back as Red 200. For a ramp not built by CalculateRamp this is
        /// simply its second entry. A failed device read gives 0 for all three, because the arrays
        /// start zeroed.
        /// </summary>
        public static DisplaySetting.RGB GetGammaSetting(IntPtr hdc)
        {
            var ramp = GetDeviceGammaRampWrap(hdc);
            return new DisplaySetting.RGB()
            {
                Red = ramp.Red[1],
                Blue = ramp.Blue[1],
                Green = ramp.Green[1]
            };
        }

        //  We wrap the Win32-Api-calls.
        //  This variables are used to witness our adjustments.
        //  Call these Funktions directly, only if you are sure what you are doing! 
        //  Remember to reset all changes afterwards.

        private static bool SetDeviceGammaRampWrap(ref RAMP lpRamp, IntPtr hdc)
        {
            return SetDeviceGammaRamp(hdc, ref lpRamp);
        }

        /// <summary>
        /// The arrays are created with 256 entries to match SizeConst in RAMP. The native result is
        /// not checked, so after a failed read the ramp stays all zero.
        /// </summary>
        private static RAMP GetDeviceGammaRampWrap(IntPtr hdc)
        {
            RAMP rampOriginal;
            rampOriginal.Red = new ushort[256];
            rampOriginal.Green = new ushort[256];
            rampOriginal.Blue = new ushort[256];

            GetDeviceGammaRamp(hdc, ref rampOriginal);
            return rampOriginal;
        }

        #region Structs & Enums
        //  The Structure, which will be used by the Windows-function
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 2)]
        public struct RAMP
        {
            /// <summary>
            /// Each channel is marshalled inline as 256 16-bit entries, so the struct is three
            /// consecutive 512-byte tables. This is the layout the GDI gamma ramp calls read and
            /// write.
            /// </summary>
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
            public UInt16[] Red;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
            public UInt16[] Green;
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 256)]
            public UInt16[] Blue;
        }

        public struct POINT
        {
            private readonly int x;
            private readonly int y;
        }
        #endregion


        /// <summary>
        /// Calculate the Ramp from the wegihts of the three colors.
        /// </summary>
        /// <param name="red">Red-weight</param>
        /// <param name="green">Green-Weight</param>
        /// <param name="blue">Blue-weight</param>
        public static bool CalculateRamp(double red, double green, double blue, IntPtr hdc)
        {
            // Entry i of each channel is i times that channel's weight, clamped to 0..65535 and
            // truncated to a ushort. With red = 256 the red ramp runs 0, 256, 512 and ends at
            // 65280 at i = 255. With red = 300 it reaches 65535 from i = 219 on (219 × 300 =
            // 65700). A weight of 0 or below gives an all-zero channel.
            RAMP ramp;
            ramp.Red = new ushort[256];
            ramp.Green = new ushort[256];
            ramp.Blue = new ushort[256];

            // iarrayOffset advances in step with i, so each pass of the loop writes entry i.
            int iarrayOffset = 0;
            for (int i = 0; i < 256; i++)
            {
                double redValue = (i * red);
                double greenValue = (i * green);
                double blueValue = (i * blue);

                ramp.Red[iarrayOffset] = (ushort)Math.Min(65535, Math.Max(0, redValue));
                ramp.Green[iarrayOffset] = (ushort)Math.Min(65535, Math.Max(0, greenValue));
                ramp.Blue[iarrayOffset] = (ushort)Math.Min(65535, Math.Max(0, blueValue));

                ++iarrayOffset;
            }
            // Returns whether SetDeviceGammaRamp accepted the finished ramp for this device
            // context.
            return SetDeviceGammaRampWrap(ref ramp, hdc);  //Write.. 
        }
    }
}
