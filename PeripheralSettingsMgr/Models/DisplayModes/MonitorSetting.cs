/*
 * Drives one physical monitor: it probes which settings the monitor supports, reads the current
 * values and writes new values on a background thread. Writes use two slots guarded by
 * _bufferLock, one for the setting being sent and one for at most one pending setting, so rapid
 * requests collapse to the latest instead of queueing. SetDisplaySetting fills the slots and
 * starts the worker. SetDisplay applies brightness, contrast, color temperature and gamma in that
 * order and then takes up the pending setting. GetDisplaySetting reads back only what Capabilities
 * marks as supported.
 */
using Infrastructure.Models;
using Prism.Events;
using Prism.Logging;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace PeripheralSettingsMgr.Models.DisplayModes
{
    public class MonitorSetting
    {
        #region Fields
        private readonly ILoggerFacade _logger;

        /// <summary>
        /// Used as SizeConst for szPhysicalMonitorDescription, so each struct carries 64 UTF-16
        /// characters inline.
        /// </summary>
        private const int PHYSICAL_MONITOR_DESCRIPTION_SIZE = 64;   // 64 wchars
        private Thread _writeThread;
        private MonitorSetting.PHYSICAL_MONITOR physicalMonitor;
        private readonly IntPtr hdc;

        /// <summary>
        /// Kept for SetBrightness, which chooses the WMI or the DDC/CI path from it.
        /// </summary>
        private DisplayControl.BrightnessCapabilities brightnessCapabilities;

        /// <summary>
        /// Non-null while a worker is applying a setting. SetDisplaySetting uses it to decide
        /// between starting a worker and leaving the new setting pending.
        /// </summary>
        private DisplaySetting settingSendingBuffer;
        /// <summary>
        /// Holds only the latest request made during a write; an earlier pending request is
        /// overwritten.
        /// </summary>
        private DisplaySetting settingPendingBuffer;
        private readonly object _bufferLock = new object();
        #endregion

        #region Structs & Enums
        // structures for monitor handling
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct PHYSICAL_MONITOR
        {
            /// <summary>
            /// Sequential layout with the Unicode character set matches the native
            /// PHYSICAL_MONITOR: a handle followed by a 64-character description.
            /// </summary>
            public IntPtr hPhysicalMonitor;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = PHYSICAL_MONITOR_DESCRIPTION_SIZE, ArraySubType = UnmanagedType.U2)]
            public char[] szPhysicalMonitorDescription;
        }
        #endregion
        #region ViewModelFields

        public IntPtr Hdc => hdc;
        public string Name { get; private set; }

        public MonitorCapabilities Capabilities { get; private set; }

        #endregion
        #region Constructor\Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MonitorSetting(ILoggerFacade logger, IEventAggregator events, string name, MonitorSetting.PHYSICAL_MONITOR physicalMonitor, IntPtr hdc)
        {
            _logger = logger;
            // A null name becomes "UNKNOWN". Otherwise backslashes and dots are removed, so a
            // device name such as \\.\DISPLAY1 becomes DISPLAY1. DisplayModeProfile matches on
            // this stripped name.
            if (name == null)
            {
                Name = "UNKNOWN";
            }
            else
            {
                var n = name.Replace("\\", "");
                n = n.Replace(".", "");
                Name = n;
            }
            this.physicalMonitor = physicalMonitor;
            this.hdc = hdc;
            // Capabilities are probed here, so they are set before any read or write uses them.
            UpdateDisplaySettingCapabilities();
        }
        #endregion

        #region Functions
        /// <summary>
        /// Brightness counts as supported if either path works. Gamma is marked supported without
        /// any probe.
        /// </summary>
        public void UpdateDisplaySettingCapabilities()
        {
            brightnessCapabilities = DisplayControl.GetBrightnessCapabilities(physicalMonitor);
            var brightnessSupported = brightnessCapabilities.DDCCISupported || brightnessCapabilities.WmiSupported;
            var contrastSupported = DisplayControl.GetContrastCapabilities(physicalMonitor);
            var colorTempSupported = DisplayControl.GetColorTemperatureCapabilities(physicalMonitor);
            var gammaRampSupported = true;
            Capabilities = new MonitorCapabilities
            {
                BrightnessSupported = brightnessSupported,
                ContrastSupported = contrastSupported,
                ColorTemperatureSupported = colorTempSupported,
                GammaRampSupported = gammaRampSupported
            };
        }



        /// <summary>
        /// Set display add new settings to pending threads.
        /// </summary>
        public bool SetDisplaySetting(DisplaySetting setting)
        {
            lock (_bufferLock)
            {
                // While a write is in progress, the new setting overwrites any pending one.
                // Otherwise it becomes the next setting to send, on a new thread: the one before
                // has left its loop, even if it has not stopped yet.
                if (settingSendingBuffer != null)
                {
                    settingPendingBuffer = setting;
                }
                else
                {
                    settingSendingBuffer = setting;
                    _writeThread = new Thread(SetDisplay);
                }
            }

            // A worker that is still running is left alone and takes the pending setting on its
            // next pass. A stopped thread cannot be started again, so a new one replaces it.
            _writeThread = _writeThread ?? new Thread(SetDisplay);
            if (_writeThread.ThreadState == ThreadState.Stopped)
            {
                _writeThread.Abort();
                _writeThread = new Thread(SetDisplay);
            }
            if (_writeThread.ThreadState == ThreadState.Unstarted)
            {
                _writeThread.Start();
            }

            // Always returns true; whether the monitor accepted the values is not reported back.
            return true;
        }
        public void SetDisplay()
        {
            while (settingSendingBuffer != null)
            {
                // Brightness and contrast are written only when the monitor supports them and the
                // value lies within GammaRampControl's bounds. An out-of-range value is skipped
                // while the rest of the setting is still applied.
                if (Capabilities.BrightnessSupported && settingSendingBuffer.Brightness <= GammaRampControl.MAX_BRIGHTNESS &&
                    settingSendingBuffer.Brightness >= GammaRampControl.MIN_BRIGHTNESS)
                {
                    try
                    {
                        // Each write has its own try block, so an exception from one write is
                        // logged and the remaining writes still run. A false return from
                        // DisplayControl is not logged.
                        DisplayControl.SetBrightness(physicalMonitor, settingSendingBuffer.Brightness, brightnessCapabilities);
                    }
                    catch (Exception e)
                    {
                        _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(e), Category.Exception, 
                            Priority.High);
                    }
                }

                if (Capabilities.ContrastSupported && settingSendingBuffer.Contrast <= GammaRampControl.MAX_CONTRAST &&
                    settingSendingBuffer.Contrast >= GammaRampControl.MIN_CONTRAST)
                {
                    try
                    {
                        DisplayControl.SetContrast(physicalMonitor, settingSendingBuffer.Contrast);
                    }
                    catch (Exception e)
                    {
                        _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(e), Category.Exception,
                            Priority.High);
                    }
                }

                // Color temperature and gamma are written without a range check.
                if (Capabilities.ColorTemperatureSupported)
                {
                    try
                    {
                        DisplayControl.SetColorTemperature(physicalMonitor, settingSendingBuffer.ColorTempType);
                    }
                    catch (Exception e)
                    {
                        _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(e), Category.Exception,
                            Priority.High);
                    }
                }

                if (Capabilities.GammaRampSupported)
                {
                    try
                    {
                        DisplayControl.SetGammaSetting(new DisplaySetting.RGB()
                        {
                            Red = settingSendingBuffer.Red,
                            Blue = settingSendingBuffer.Blue,
                            Green = settingSendingBuffer.Green
                        }, hdc);
                    }
                    catch (Exception e)
                    {
                        _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(e), Category.Exception,
                            Priority.High);
                    }
                }
                // Apply setting finished
                lock (_bufferLock)
                {
                    // Promotes the pending setting for another pass. Otherwise it clears the
                    // sending slot and ends this thread, and the next SetDisplaySetting fills
                    // that slot and starts a new one.
                    if (settingPendingBuffer != null)
                    {
                        settingSendingBuffer = settingPendingBuffer;
                        settingPendingBuffer = null;
                    }
                    else
                    {
                        settingSendingBuffer = null;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Unsupported fields keep whatever a new DisplaySetting starts with. Supported fields can
        /// come back as -1 or MC_COLOR_TEMPERATURE_UNKNOWN when a read fails. The gamma values are
        /// entry 1 of each channel's ramp.
        /// </summary>
        public DisplaySetting GetDisplaySetting()
        {
            DisplaySetting ds = new DisplaySetting();
            if (Capabilities.BrightnessSupported)
            {
                ds.Brightness = DisplayControl.GetBrightness(physicalMonitor);
            }
            if (Capabilities.ContrastSupported)
            {
                ds.Contrast = DisplayControl.GetContrast(physicalMonitor);
            }
            if (Capabilities.ColorTemperatureSupported)
            {
                ds.ColorTempType = DisplayControl.GetColorTemperature(physicalMonitor);
            }
            if (Capabilities.GammaRampSupported)
            {
                DisplaySetting.RGB rgb = new DisplaySetting.RGB();
                rgb = DisplayControl.GetGammaSetting(hdc);
                ds.Red = rgb.Red;
                ds.Green = rgb.Green;
                ds.Blue = rgb.Blue;
            }
            return ds;
        }
        #endregion
    }
}
