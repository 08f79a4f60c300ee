/*
 * Prism pub-sub event types, each named by its payload; zone setting changes carry a LedPattern
 * paired with a flag.
 */
using Infrastructure.Models;
using Prism.Events;
using System;

namespace NucLedMgr.Arduino.Models
{
    public class ZoneSettingChangeEvent : PubSubEvent<Tuple<SerialDeviceAccessLibrary.LedPattern, bool>> { }
    public class ZoneColorPatternChangeEvent : PubSubEvent<MonsterCoveZone> { }
    public class RevertAllZonesEvent : PubSubEvent<MonsterCoveZone> { }
    public class SetAllZonesToPatternEvent : PubSubEvent<ArduinoPatternType> { }
}
