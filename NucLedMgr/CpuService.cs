/*
 * Samples total processor usage every five seconds and colours LEDs according to that usage. The
 * service runs as one shared WCF instance. Clients register one CpuIndicator per LedType;
 * AddSetting replaces any earlier entry for that type and repaints at once, while RemoveSetting
 * only drops the entry. Each sample stores CpuUsage and, when indicators exist, updateColors maps
 * the usage to a blend of two colours and writes the R, B and G bytes through WmiWrapper. The
 * CpuLeds list is shared between service calls and thread-pool samples, so it is locked.
 */
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Prism.Events;
using Prism.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;


namespace NucLedMgr
{
    /// <summary>
    /// A single instance serves every call, so CpuLeds and CpuUsage are shared by all clients.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    class CpuService : ICpuService
    {
        private readonly IEventAggregator _events;
        private readonly ILoggerFacade _logger;
        private Timer _monitorTimer;

        /// <summary>
        /// Holds at most one entry per LedType because AddSetting removes a match before adding.
        /// SingleOrDefault throws if that rule is ever broken.
        /// </summary>
        private List<Models.CpuIndicator> CpuLeds { get; set; } = new List<Models.CpuIndicator>();

        public float CpuUsage { get; private set; }

        public CpuService(IEventAggregator events, ILoggerFacade logger)
        {
            _events = events;
            _logger = logger;

            // Takes the first sample at once, fire-and-forget on the thread pool, without waiting
            // for the first timer tick.
            Task.Run(async () => { await CalculateCurrentUsage(); });
            SetTimer();
        }

        #region Monitoring Setup
        private void SetTimer()
        {
            _monitorTimer = new Timer();
            _monitorTimer.Interval = 5 * 1000; // 5 seconds
            // A Windows Forms timer raises Tick only through the message loop of the thread that
            // created it.
            _monitorTimer.Tick += MonitorTimer_Tick;
            _monitorTimer.Start();
        }

        private void MonitorTimer_Tick(object sender, EventArgs e)
        {
            // A sample takes about two seconds (a one-second sleep plus a one-second delay), which
            // fits inside the five-second interval.
            Task.Run(async () => { await CalculateCurrentUsage(); });
        }
        #endregion

        #region Service Messages
        /// <summary>
        /// updateColors takes the same lock again inside this one; Monitor locks are re-entrant, so
        /// this does not deadlock.
        /// </summary>
        public void AddSetting(Models.CpuIndicator setting)
        {
            lock (CpuLeds)
            {
                Models.CpuIndicator s = CpuLeds.SingleOrDefault(x => x.LedType == setting.LedType);
                if (s != null)
                {
                    CpuLeds.Remove(s);
                }
                CpuLeds.Add(setting);
                updateColors();
            }
        }


        /// <summary>
        /// Writes nothing to the LED, so the LED keeps the last colour it was given.
        /// </summary>
        public void RemoveSetting(Models.CpuIndicator setting)
        {
            lock (CpuLeds)
            {
                Models.CpuIndicator s = CpuLeds.SingleOrDefault(x => x.LedType == setting.LedType);
                if (s != null)
                {
                    CpuLeds.Remove(s);
                }
            }
        }
        #endregion

        #region CPU Callback
        /// <summary>
        /// A new counter is created for every sample. If reading fails, the exception is swallowed
        /// and CpuUsage keeps its previous value.
        /// </summary>
        private async Task CalculateCurrentUsage()
        {
            using (PerformanceCounter cpuCounter = new PerformanceCounter())
            {
                cpuCounter.CategoryName = "Processor";
                cpuCounter.CounterName = "% Processor Time";
                cpuCounter.InstanceName = "_Total";

                try
                {
                    #region Get Readings
                    // Read the first value - it seems to always be zero
                    cpuCounter.NextValue();
                    // NextValue measures against the previous reading, so the second call needs
                    // time between them. This blocks a thread-pool thread for one second.
                    Thread.Sleep(1000);
                    // now read the next value which should be accurate
                    CpuUsage = cpuCounter.NextValue();
                    #endregion
                }
                catch { }

                // Count is read without the lock; updateColors takes the lock itself.
                if (CpuLeds.Count > 0)
                {
                    updateColors();
                }

                // Wait for 1 second
                await Task.Delay(TimeSpan.FromMilliseconds(1000));
            }
        }
        #endregion

        #region LED Functions
        /// <summary>
        /// Usage falls into steps: below 30 gives ratio 0, 30 to under 50 gives 0.25, 50 to under
        /// 70 gives 0.5, 70 to under 90 gives 0.75, and anything else gives 1. GreenToRed blends
        /// GREEN toward RED; otherwise the blend runs from BLACK toward CustomColor. For example,
        /// usage 55 gives ratio 0.5.
        /// </summary>
        private void updateColors()
        {
            lock (CpuLeds)
            {
                foreach (Models.CpuIndicator x in CpuLeds)
                {
                    System.Windows.Media.Color color1 = (x.GreenToRed == true) ? CpuServiceConstants.GREEN : CpuServiceConstants.BLACK;
                    System.Windows.Media.Color color2 = (x.GreenToRed == true) ? CpuServiceConstants.RED : x.CustomColor;
                    double ratio;
                    if (CpuUsage < 30)
                    {
                        ratio = 0;
                    }
                    else if (CpuUsage >= 30 && CpuUsage < 50)
                    {
                        ratio = 0.25;
                    }
                    else if (CpuUsage >= 50 && CpuUsage < 70)
                    {
                        ratio = 0.5;
                    }
                    else if (CpuUsage >= 70 && CpuUsage < 90)
                    {
                        ratio = 0.75;
                    }
                    else
                    {
                        ratio = 1;
                    }
                    byte rRaw = Interpolate(color1.R, color2.R, ratio);
                    byte bRaw = Interpolate(color1.B, color2.B, ratio);
                    byte gRaw = Interpolate(color1.G, color2.G, ratio);

                    // Each control id is paired with one channel byte (R, B, G in that order), so
                    // keep each id and its byte together when editing.
                    Models.WmiWrapper.SetControlItem(x.LedType, Models.IndicatorType.Software, 0x03, rRaw);
                    Models.WmiWrapper.SetControlItem(x.LedType, Models.IndicatorType.Software, 0x05, bRaw);
                    Models.WmiWrapper.SetControlItem(x.LedType, Models.IndicatorType.Software, 0x04, gRaw);
                }
            }
        }

        /// <summary>
        /// Truncates toward zero. For example, start 0, end 255 and step 0.75 gives 191.25, which
        /// becomes 191. Start 200, end 0 and step 0.25 gives 150. A step between 0 and 1 keeps the
        /// result within the byte range.
        /// </summary>
        private byte Interpolate(byte start, byte end, double step)
        {
            return (byte)((end - start) * step + start);
        }
        #endregion
    }
}
