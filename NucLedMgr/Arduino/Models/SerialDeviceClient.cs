/*
 * Sets up a serial LED controller shared through the SerialDeviceAccess type: it sets the VID and
 * PID, connects, and relays the controller's button and pattern events as Prism events. Each
 * public command calls Connect first if Connected is false, then sends its command, and usually
 * asks for the current patterns. That read raises the status event that subscribers receive. The
 * static helpers convert between MonsterCoveZone values and the channel letters 'A' to 'D'.
 */
using System;
using System.Collections.Generic;
using Prism.Events;
using Prism.Logging;
using NucLedMgr.Arduino.Interfaces;
using System.Windows;
using SerialDeviceAccessLibrary;

using System.Management;
using Infrastructure.Models;

namespace NucLedMgr.Arduino.Models
{
    /// <summary>
    /// Forwards controller status events to Prism subscribers. A failing device call is logged
    /// rather than thrown to the caller.
    /// </summary>
    public class SerialDeviceClient : ISerialDeviceClient
    {
        /// <summary>
        /// The channel letters go to the controller as their ASCII bytes, so 'A' is 0x41. The two
        /// conversion helpers below depend on these four letters being distinct.
        /// </summary>
        public const char MONSTER_COVE_SKULL_CHANNEL = 'A';
        public const char MONSTER_COVE_BOTTOM_LEFT_CHANNEL = 'B';
        public const char MONSTER_COVE_BOTTOM_RIGHT_CHANNEL = 'C';
        public const char MONSTER_COVE_FRONT_CHANNEL = 'D';
        /// <summary>
        /// The USB identifiers that SetDeviceInfo receives in SetDeviceVidPid, CheckInstance and
        /// Connect.
        /// </summary>
        private const string MONSTER_COVE_VID = "067B";
        private const string MONSTER_COVE_PID = "2323";

        private readonly IEventAggregator _events;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Static, so every client shares one device access object; Disconnect on any client clears
        /// it for all of them.
        /// </summary>
        private static SerialDeviceAccess serialDeviceAccess;

        /// <summary>
        /// Only Connect sets this, from ConnectToDevice's result, and only Disconnect clears it. If
        /// ConnectToDevice throws, the assignment never happens, so the field keeps its earlier
        /// value.
        /// </summary>
        public bool Connected;

        /// <summary>
        /// The order matters. SetDeviceVidPid fetches the shared instance before Connect uses it,
        /// and the handlers are attached only if that instance exists. The events are static, so
        /// every client built adds its own pair of handlers, and each of those clients publishes
        /// every status change.
        /// </summary>
        public SerialDeviceClient(IEventAggregator events, ILoggerFacade logger)
        {
            _logger = logger;
            _events = events;
            SetDeviceVidPid();
            Connect();
            
            // Once the instance exists, the handlers are attached through the static
            // SerialDeviceAccess type members rather than through this field.
            if (serialDeviceAccess is not null)
            {
                SerialDeviceAccess.BtnStatusChanged += SerialDeviceAccess_BtnStatusChanged;
                SerialDeviceAccess.CurrentStatusChanged += SerialDeviceAccess_CurrentStatusChanged;
            }
        }

        /// <summary>
        /// Publishes the LedStatus exactly as the controller reported it, with the pattern list and
        /// the button state together.
        /// </summary>
        private void SerialDeviceAccess_CurrentStatusChanged(LedStatus status)
        {
            _events.GetEvent<CurrentArduinoPatternsEvent>().Publish(status);
        }

        private void SerialDeviceAccess_BtnStatusChanged(BntStatus status)
        {
            _events.GetEvent<CurrentArduinoButtonStatusEvent>().Publish(status);
            
        }

        /// <summary>
        /// Fetches the shared instance only when the field is null. Unlike CheckInstance and
        /// Connect, it sets no device info and does not connect.
        /// </summary>
        private void VerifySerialDeviceAccessInstance()
        {
            if (serialDeviceAccess is null)
                serialDeviceAccess = SerialDeviceAccess.GetSerialDeviceAccessInstance;
        }

        /// <summary>
        /// A failure here is only logged, so the constructor still goes on to Connect.
        /// </summary>
        private void SetDeviceVidPid()
        {
            VerifySerialDeviceAccessInstance();
            try
            {
                SerialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        private void SetDelayTime(int delay)
        {
            VerifySerialDeviceAccessInstance();
            try
            {
                SerialDeviceAccess.SetSendCommandDelayTime(delay);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }


        /// <summary>
        /// Any exception is logged, and the method falls through to the empty-string result below.
        /// </summary>
        private string GetControllerIdentifier()
        {
            try
            {
                return SerialDeviceAccess.GetControllerIdentifier();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            // An empty string means the identifier could not be read.
            return "";
        }

        /// <summary>
        /// Acts only when the field was cleared, for example by Disconnect. The SetDeviceInfo call
        /// here is outside any try, so its exceptions reach the caller.
        /// </summary>
        private void CheckInstance()
        {
            if (serialDeviceAccess is null)
            {
                VerifySerialDeviceAccessInstance();
                SerialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);

                Connect();
            }
        }

        /// <summary>
        /// After a Disconnect the null branch fetches the instance again. Its SetDeviceInfo call is
        /// outside the try, so only ConnectToDevice failures are logged and swallowed.
        /// </summary>
        public void Connect()
        {
            if (serialDeviceAccess == null)
            {
                serialDeviceAccess = SerialDeviceAccess.GetSerialDeviceAccessInstance;
                SerialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);
            }

            try
            {
                Connected = SerialDeviceAccess.ConnectToDevice();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                
            }
        }

        /// <summary>
        /// Does nothing while Connected is false, so the shared instance stays in place.
        /// </summary>
        public void Disconnect()
        {
            if (Connected)
                try
                {
                    // This is cleared before the device call, so the client counts as disconnected
                    // even when DisconnectFromDevice throws.
                    Connected = false;
                    SerialDeviceAccess.DisconnectFromDevice();
                    // This line runs only if DisconnectFromDevice returned normally. If it threw,
                    // the field keeps the instance, and the next Connect reuses it.
                    serialDeviceAccess = null;
                }
                catch (Exception ex)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                }
        }

        public void Reset()
        {
            // Every public operation reconnects on demand. A failed connect is only logged, and
            // the command is still tried.
            if (!Connected) Connect();

            try
            {
                // This call goes through the field, while the other calls go through the type. The
                // discard drops the bool result.
                _ = serialDeviceAccess.ResetAllPattern(); // Should be 6 ACK
                // The command delay and the one-second Sleep below block the calling thread and
                // give the controller time before the status read.
                SerialDeviceAccess.SendCommandDelayTime(); 
                System.Threading.Thread.Sleep(1000);
                // The new status reaches subscribers through the CurrentStatusChanged handler
                // attached in the constructor.
                SerialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                
            }
        }

        /// <summary>
        /// The bool returned by the device is ignored. The status read that follows is how
        /// subscribers learn the new button state.
        /// </summary>
        public void DisableAll()
        {
            if (!Connected) Connect();

            try
            {
                SerialDeviceAccess.DisableAll(); // Should be 6 ACK
                SerialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                
            }
        }

        /// <summary>
        /// Mirrors DisableAll: the command's result is ignored, and a status read follows.
        /// </summary>
        public void EnableAll()
        {
            if (!Connected) Connect();

            try
            {
                SerialDeviceAccess.EnableAll(); // Should be 6 ACK
                SerialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                
            }
        }

        /// <summary>
        /// When SetOnly is true, no status read follows, so subscribers get no refreshed pattern
        /// event.
        /// </summary>
        public void SetLedPattern(List<LedPattern> patterns, bool SetOnly)
        {
            if (!Connected) Connect();

            try
            {
                // If SetLEDPattern throws, the status read is skipped as well and the error is
                // only logged.
                SerialDeviceAccess.SetLEDPattern(patterns);
                if (!SetOnly) SerialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                
            }
        }

        /// <summary>
        /// On failure this is the only method here that also publishes GetLedStatusErrorEvent.
        /// Subscribers then know that no status event will arrive for this request.
        /// </summary>
        public void GetCurrentPattern()
        {
            if (!Connected) Connect();

            try
            {
                SerialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                _events.GetEvent<GetLedStatusErrorEvent>().Publish();
            }
        }

        /// <summary>
        /// Returns ASCII 'A' to 'D', the inverse of ConvertChannelToZone; an unknown zone gives
        /// 0x00, which maps back to Error.
        /// </summary>
        public static byte ConvertZoneToChannel(MonsterCoveZone Index)
        {
            // For example, BottomRight gives (byte)'C', which is 0x43, and
            // ConvertChannelToZone(0x43) returns BottomRight.
            switch (Index)
            {
                case MonsterCoveZone.Skull:
                    return (byte)MONSTER_COVE_SKULL_CHANNEL;
                case MonsterCoveZone.BottomLeft:
                    return (byte)MONSTER_COVE_BOTTOM_LEFT_CHANNEL;
                case MonsterCoveZone.BottomRight:
                    return (byte)MONSTER_COVE_BOTTOM_RIGHT_CHANNEL;
                case MonsterCoveZone.BottomFront:
                    return (byte)MONSTER_COVE_FRONT_CHANNEL;
                default:
                    return 0x00;
            }
        }

        public static MonsterCoveZone ConvertChannelToZone(byte Channel)
        {
            // Casting to char lets the cases compare against the char constants. Only 0x41 to 0x44
            // match, so a lower-case 'a' (0x61) gives Error.
            switch ((char)Channel)
            {
                case MONSTER_COVE_SKULL_CHANNEL:
                    return MonsterCoveZone.Skull;
                case MONSTER_COVE_BOTTOM_LEFT_CHANNEL:
                    return MonsterCoveZone.BottomLeft;
                case MONSTER_COVE_BOTTOM_RIGHT_CHANNEL:
                    return MonsterCoveZone.BottomRight;
                case MONSTER_COVE_FRONT_CHANNEL:
                    return MonsterCoveZone.BottomFront;
                default:
                    return MonsterCoveZone.Error;
            }
        }
    }
}
