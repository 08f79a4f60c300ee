/*
 * Keeps a list of MonitorSetting objects, one per display that exposes at least one physical
 * monitor, and rebuilds it whenever Windows reports a display settings change. The constructor
 * runs the first enumeration on a thread-pool task and publishes MonitorStatusQueryCompleteEvent
 * with this group when the task ends. Until that task creates the list, Monitors is null. Each
 * rebuild walks EnumDisplayMonitors, whose callback pairs a display's first physical monitor with
 * a device context for that display. A rebuild caused by a settings change then raises the static
 * DisplayStatusChanged event.
 */
using Infrastructure.Models;
using Microsoft.Win32;
using Prism.Events;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    public class MonitorGroup
    {
        #region Fields
        private readonly ILoggerFacade _logger;
        private readonly IEventAggregator _events;
        #endregion

        #region DisplayControlCalls
        // here's the helper structure for display monitor enum call
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Size must be set to the struct's marshalled size before GetMonitorInfo is called.
        /// DeviceName holds up to 32 characters in the platform's character set.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MonitorInfo
        {
            public int Size;
            public RECT Monitor;
            public RECT WorkArea;
            public uint Flag;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=32)]
            public string DeviceName;
        }

        /// <summary>
        /// Returning true from the callback lets EnumDisplayMonitors go on to the next display.
        /// </summary>
        private delegate bool EnumMonitorDelegate(IntPtr hMonitor, 
            IntPtr hdcMonitor, ref System.Windows.Rect lprcMonitor, IntPtr dwData);


        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, 
            IntPtr lprcClip, EnumMonitorDelegate lpfnEnum, IntPtr dwData);

        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetPhysicalMonitorsFromHMONITOR(IntPtr hMonitor, uint dwPhysicalMonitorArraySize,
            [System.Runtime.InteropServices.Out]
            MonitorSetting.PHYSICAL_MONITOR[] pPhysicalMonitorArray);

        [System.Runtime.InteropServices.DllImport("dxva2.dll", SetLastError = true)]
        private static extern bool GetNumberOfPhysicalMonitorsFromHMONITOR(IntPtr hMonitor,
            out uint pdwNumberOfPhysicalMonitors);

        [System.Runtime.InteropServices.DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo monitorInfo);

        [DllImport("gdi32.dll", SetLastError = true)]
        public static extern IntPtr CreateDC(string lpszDriver, string lpszDevice, string lpszOutput, IntPtr lpInitData);

        [DllImport("gdi32.dll", SetLastError = false)]
        public static extern bool DeleteDC([In] IntPtr hDC);

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);
        #endregion

        

        public delegate void DisplayStatusChangedHandler();

        /// <summary>
        /// The event is static, so it is shared by every MonitorGroup; a handler added once hears
        /// rebuilds from all of them.
        /// </summary>
        public static event DisplayStatusChangedHandler DisplayStatusChanged;

        public List<MonitorSetting> Monitors { get; private set; }




        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorGroup(ILoggerFacade logger, IEventAggregator events)
        {
            _logger = logger;
            _events = events;
            Task.Run(delegate
            {
                EnumAllMonitors();
                // The event carries this group, so subscribers can read Monitors from it once the
                // first enumeration has finished.
                _events.GetEvent<Events.MonitorStatusQueryCompleteEvent>()
                    .Publish(this);
            });
            
            // SystemEvents keeps a reference to this handler, so the group stays reachable and
            // keeps re-enumerating until MonitorGroupDispose removes it.
            SystemEvents.DisplaySettingsChanged += OnDisplaySettingsChanged;
        }

        /// <summary>
        /// Empties the list in place, so anyone holding a reference to it sees an empty list, and
        /// stops listening for display changes.
        /// </summary>
        public void MonitorGroupDispose()
        {
            Monitors?.Clear();
            SystemEvents.DisplaySettingsChanged -= OnDisplaySettingsChanged;
        }

        /// <summary>
        /// This function will update Monitors field of this class
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public List<MonitorSetting> EnumAllMonitors()
        {
            // The list is cleared and refilled in place, one enumeration at a time, so references
            // handed out earlier see the new contents.
            Monitors = Monitors ?? new List<MonitorSetting>();
            // The method is synchronized on this instance, so the constructor's task and a display
            // change handler cannot clear and refill the list at the same time.
            Monitors.Clear();
            // ReSharper disable once UseObjectOrCollectionInitializer
            EnumMonitorDelegate monitorDelegate = new EnumMonitorDelegate(EnumMonitor);
            // EnumDisplayMonitors calls EnumMonitor once per display before it returns. The local
            // delegate therefore stays alive for the whole walk, and the list is complete when
            // returned.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, monitorDelegate, IntPtr.Zero);

            return Monitors;
        }

        /// <summary>
        /// Re-enumerates before raising DisplayStatusChanged, so handlers see the rebuilt list.
        /// </summary>
        private void OnDisplaySettingsChanged(object sender, EventArgs e)
        {
            EnumAllMonitors();
            DisplayStatusChanged?.Invoke();
        }

        public static MonitorSetting.PHYSICAL_MONITOR[] GetPhysicalMonitors(IntPtr hMonitor)
        {
            //! Get number of physical monitors.
            uint number;
            // The native results are not checked. The array is sized from the reported count, and
            // a count of 0 gives an empty array that EnumMonitor skips.
            GetNumberOfPhysicalMonitorsFromHMONITOR(hMonitor, out number);

            MonitorSetting.PHYSICAL_MONITOR[] monitorArray = new MonitorSetting.PHYSICAL_MONITOR[number];

            GetPhysicalMonitorsFromHMONITOR(hMonitor, number, monitorArray);
            return monitorArray;
        }
        #region HelperFunction

        private bool EnumMonitor(IntPtr hMonitor, IntPtr hdcMonitor, ref System.Windows.Rect lprcMonitor, IntPtr dwData)
        {
            MonitorSetting.PHYSICAL_MONITOR[] monitorArray = GetPhysicalMonitors(hMonitor);
            // A display with no physical monitor to address is passed over, and the enumeration
            // goes on with the next one.
            if (monitorArray.Length == 0)
            {
                return true;
            }

            var description = new string(monitorArray[0].szPhysicalMonitorDescription);
            // Get monitor information
            MonitorInfo monitorInfo = new MonitorInfo();
            monitorInfo.Size = Marshal.SizeOf(monitorInfo);
            GetMonitorInfo(hMonitor, ref monitorInfo);
            // The whole-screen device context is the fallback. It is replaced by a context created
            // for this display only when a Screen has the same device name.
            var hdc = GetDCWrap();
            foreach (System.Windows.Forms.Screen mScreen in System.Windows.Forms.Screen.AllScreens)
            {
                if(monitorInfo.DeviceName == mScreen.DeviceName)
                {
                    hdc = CreateDC(null, mScreen.DeviceName, null, default(IntPtr));
                    break;
                }
            }
            
            // Only the first physical monitor of a display is kept. The new MonitorSetting probes
            // its capabilities in its constructor, so every enumeration queries each monitor's
            // hardware.
            MonitorSetting monitor = new MonitorSetting(_logger, _events, monitorInfo.DeviceName, monitorArray[0], hdc);
            Monitors.Add(monitor);
            return true;
        }

        private static IntPtr GetDCWrap()
        {
            return GetDC(IntPtr.Zero);
        }
        #endregion
    }
}
