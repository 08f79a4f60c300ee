/*
 * Offers the same operations as the real serial client, but over an in-memory
 * SerialDeviceAccessMock that this instance owns. Status changes travel through the same handler
 * methods and Prism events. Each command reconnects if needed, calls the mock, and reads the
 * patterns back. The mock's ConnectToDevice always returns true, and its commands complete at
 * once, so the error paths here are only logging.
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
    /// Same surface as SerialDeviceClient, backed by an instance-owned SerialDeviceAccessMock
    /// instead of the shared static device.
    /// </summary>
    public class SerialDeviceClientMock : ISerialDeviceClient
    {
        /// <summary>
        /// These copy the real client's channel letters and IDs. The zone conversion helpers exist
        /// only on SerialDeviceClient.
        /// </summary>
        public const char MONSTER_COVE_SKULL_CHANNEL = 'A';
        public const char MONSTER_COVE_BOTTOM_LEFT_CHANNEL = 'B';
        public const char MONSTER_COVE_BOTTOM_RIGHT_CHANNEL = 'C';
        public const char MONSTER_COVE_FRONT_CHANNEL = 'D';
        private const string MONSTER_COVE_VID = "067B";
        private const string MONSTER_COVE_PID = "2323";

        private readonly IEventAggregator _events;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// The constructor's null check is always true, because this initialiser runs first.
        /// </summary>
        private SerialDeviceAccessMock serialDeviceAccess = new SerialDeviceAccessMock();

        /// <summary>
        /// After the first Connect this becomes true, because the mock always reports success. Only
        /// Disconnect sets it back to false.
        /// </summary>
        public bool Connected;

        /// <summary>
        /// The handlers attach to this instance's own mock events, so each client forwards only its
        /// own mock's changes.
        /// </summary>
        public SerialDeviceClientMock(IEventAggregator events, ILoggerFacade logger)
        {
            _logger = logger;
            _events = events;
            SetDeviceVidPid();
            Connect();

            if (serialDeviceAccess is not null)
            {
                serialDeviceAccess.BtnStatusChanged += SerialDeviceAccess_BtnStatusChanged;
                serialDeviceAccess.CurrentStatusChanged += SerialDeviceAccess_CurrentStatusChanged;
            }
        }

        private void SerialDeviceAccess_CurrentStatusChanged(LedStatus status)
        {
            _events.GetEvent<CurrentArduinoPatternsEvent>().Publish(status);
        }

        private void SerialDeviceAccess_BtnStatusChanged(BntStatus status)
        {
            _events.GetEvent<CurrentArduinoButtonStatusEvent>().Publish(status);

        }

        /// <summary>
        /// A mock built here gets no handlers attached, unlike the one Connect builds.
        /// CheckInstance calls this first, so its later Connect finds the field set and attaches
        /// nothing either.
        /// </summary>
        private void VerifySerialDeviceAccessInstance()
        {
            if (serialDeviceAccess is null)
                serialDeviceAccess = new SerialDeviceAccessMock();
        }

        /// <summary>
        /// The mock's SetDeviceInfo does nothing. The call keeps the same start-up order as the
        /// real client.
        /// </summary>
        private void SetDeviceVidPid()
        {
            VerifySerialDeviceAccessInstance();
            try
            {
                serialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }

        /// <summary>
        /// The mock ignores the delay passed here.
        /// </summary>
        private void SetDelayTime(int delay)
        {
            VerifySerialDeviceAccessInstance();
            try
            {
                serialDeviceAccess.SetSendCommandDelayTime(delay);
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }
        }


        /// <summary>
        /// The mock always answers "TestId". The empty-string fallback is reached only when the
        /// call throws, for instance on a null field.
        /// </summary>
        private string GetControllerIdentifier()
        {
            try
            {
                return serialDeviceAccess.GetControllerIdentifier();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
            }

            return "";
        }

        private void CheckInstance()
        {
            if (serialDeviceAccess is null)
            {
                VerifySerialDeviceAccessInstance();
                serialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);

                Connect();
            }
        }

        /// <summary>
        /// A mock rebuilt after Disconnect gets both handlers again, so forwarding continues. It
        /// starts again from the default channel patterns.
        /// </summary>
        public void Connect()
        {
            if (serialDeviceAccess == null)
            {
                serialDeviceAccess = new SerialDeviceAccessMock();
                serialDeviceAccess.SetDeviceInfo(MONSTER_COVE_VID, MONSTER_COVE_PID);
                serialDeviceAccess.BtnStatusChanged += SerialDeviceAccess_BtnStatusChanged;
                serialDeviceAccess.CurrentStatusChanged += SerialDeviceAccess_CurrentStatusChanged;
            }

            try
            {
                Connected = serialDeviceAccess.ConnectToDevice();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);

            }
        }

        /// <summary>
        /// Without a prior Connect, or after one Disconnect, a further call changes nothing.
        /// </summary>
        public void Disconnect()
        {
            if (Connected)
                try
                {
                    Connected = false;
                    serialDeviceAccess.DisconnectFromDevice();
                    // After a disconnect, the next Connect builds a fresh mock, so earlier pattern
                    // state is lost.
                    serialDeviceAccess = null;
                }
                catch (Exception ex)
                {
                    _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                }
        }

        public void Reset()
        {
            if (!Connected) Connect();

            try
            {
                // There is no delay here, unlike the real client; the mock answers at once.
                _ = serialDeviceAccess.ResetAllPattern(); // Should be 6 ACK
                // The mock's ResetAllPattern raises no event, so this read is the only way
                // subscribers learn of the reset.
                serialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);

            }
        }

        /// <summary>
        /// The mock's DisableAll raises a status event itself, and the read below raises another.
        /// Subscribers therefore get two identical CurrentArduinoPatternsEvent publications with
        /// the button Off.
        /// </summary>
        public void DisableAll()
        {
            if (!Connected) Connect();

            try
            {
                serialDeviceAccess.DisableAll(); // Should be 6 ACK
                serialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);

            }
        }

        /// <summary>
        /// As with DisableAll, subscribers get two identical status events, here with the button
        /// On.
        /// </summary>
        public void EnableAll()
        {
            if (!Connected) Connect();

            try
            {
                serialDeviceAccess.EnableAll(); // Should be 6 ACK
                serialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);

            }
        }

        /// <summary>
        /// SetOnly is ignored here, and the current patterns are always read back.
        /// </summary>
        public void SetLedPattern(List<LedPattern> patterns, bool SetOnly)
        {
            if (!Connected) Connect();

            try
            {
                // The mock's SetLEDPattern already raises a status event, so this read makes a
                // second one for each call.
                serialDeviceAccess.SetLEDPattern(patterns);
                serialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);

            }
        }

        /// <summary>
        /// As in the real client, a failure here also publishes GetLedStatusErrorEvent after
        /// logging.
        /// </summary>
        public void GetCurrentPattern()
        {
            if (!Connected) Connect();

            try
            {
                serialDeviceAccess.GetCurrentPatterns();
            }
            catch (Exception ex)
            {
                _logger.Log(SeltezaDebugLogger.ExceptionMessageFormatter(ex), Category.Exception, Priority.High);
                _events.GetEvent<GetLedStatusErrorEvent>().Publish();
            }
        }
    }
}
