/*
 * Prism event that carries a LedStatus payload between publishers and subscribers.
 */
using Prism.Events;
using SerialDeviceAccessLibrary;

namespace NucLedMgr.Arduino.Models
{
    public class CurrentArduinoPatternsEvent : PubSubEvent<LedStatus>
    {
    }
}
