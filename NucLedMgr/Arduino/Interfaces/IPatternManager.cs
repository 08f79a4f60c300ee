/*
 * Declares how callers drive the Arduino LED zones: an on flag, a selected zone, an observable
 * zone list, and reset, refresh and restore operations.
 */
using NucLedMgr.Arduino.Models;
using System.Collections.ObjectModel;

namespace NucLedMgr.Arduino.Interfaces
{
    public interface IPatternManager
    {
        bool On { get; set; }
        ArduinoLedData SelectedZone { get; set; }
        ObservableCollection<ArduinoLedData> ArduinoZones { get; }
        void Reset();
        void Refresh();
        void EnableAll(bool Enable);
        void ApplyPrevious();
    }
}
