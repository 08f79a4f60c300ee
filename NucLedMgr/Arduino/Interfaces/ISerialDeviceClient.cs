/*
 * Declares what a serial device client offers: connecting, disconnecting, resetting, enabling or
 * disabling LEDs, and sending or reading LED patterns.
 */
using System.Collections.Generic;
using SerialDeviceAccessLibrary;

namespace NucLedMgr.Arduino.Interfaces
{
    public interface ISerialDeviceClient
    {
        void Connect();
        void Disconnect();
        void Reset();
        void DisableAll();
        void EnableAll();
        void SetLedPattern(List<LedPattern> patterns, bool SetOnly);
        void GetCurrentPattern();
    }
}
