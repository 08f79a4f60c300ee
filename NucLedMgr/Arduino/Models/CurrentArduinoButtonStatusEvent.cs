/*
 * Prism event that carries a BntStatus payload between publishers and subscribers.
 */
using Prism.Events;
using SerialDeviceAccessLibrary;

namespace NucLedMgr.Arduino.Models
{
    public class CurrentArduinoButtonStatusEvent : PubSubEvent<BntStatus>
    {
    }
}
