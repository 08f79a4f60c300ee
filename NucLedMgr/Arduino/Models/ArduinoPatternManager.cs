/*
 * Owns the four zone models and links them to the serial device client through the event
 * aggregator. Zone edits arrive as ZoneSettingChangeEvent and are sent with SetLedPattern. Device
 * reports of patterns and button status update the zones and the On flag without being sent back,
 * and each handler then publishes RefreshUiEvent carrying On. Each zone's previous pattern is
 * loaded from a JSON file at construction and written back by the finalizer, and ApplyPrevious
 * resends those patterns to the device.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;

using SerialDeviceAccessLibrary;
using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;

using Infrastructure.Models;
using Infrastructure.Interfaces;

using NucLedMgr.Arduino.Interfaces;


namespace NucLedMgr.Arduino.Models
{
  public class ArduinoPatternManager : BindableBase, IPatternManager
  {
    // Static members
    public static int BRIGHTNESS_MIN = 1;
    public static int BRIGHTNESS_MAX = 5;
    public static int SPEED_MIN = 1;
    public static int SPEED_MAX = 5;

    /// <summary>
    /// Starting shared colors from hues 0, 100 and 200, converted with ColorFromFastLedHsv.
    /// </summary>
    public static Color DEFAULT_COLOR1 = ArduinoColorPickerData.ColorFromFastLedHsv(0);
    public static Color DEFAULT_COLOR2 = ArduinoColorPickerData.ColorFromFastLedHsv(100);
    public static Color DEFAULT_COLOR3 = ArduinoColorPickerData.ColorFromFastLedHsv(200);

    // Initialization members
    private readonly IEventAggregator _events = null;
    private readonly ISerialDeviceClient _client = null;

    // Private members
    private ArduinoLedData _selectedZone = null;
    private ObservableCollection<ArduinoLedData> _arduinoZones = null;
    /// <summary>
    /// Mirrors the device button state; the device handlers write it directly, so EnableAll is not
    /// triggered by a device report.
    /// </summary>
    private bool _on = false;

    // Public members
    public ArduinoLedData SelectedZone
    {
      get { return _selectedZone; }
      set { SetProperty(ref _selectedZone, value); }
    }
    public ObservableCollection<ArduinoLedData> ArduinoZones
    {
      get { return _arduinoZones; }
      set { SetProperty(ref _arduinoZones, value); }
    }
    public bool On
    {
      get { return _on; }
      set
      {
        // EnableAll is called even when the value is unchanged.
        SetProperty(ref _on, value);
        EnableAll(_on);
      }
    }

    public ArduinoPatternManager(
      IEventAggregator events,
      ILoggerFacade logger,
      IColorManager colorMgr,
      ISerialDeviceClient client
    )
    {
      _events = events;
      _client = client;

      // Subscribed before Refresh runs at the end, so the device's answer to GetCurrentPattern can
      // reach UpdateFromDevice.
      _events.GetEvent<CurrentArduinoPatternsEvent>().Subscribe(UpdateFromDevice);
      _events.GetEvent<CurrentArduinoButtonStatusEvent>().Subscribe(DisableFromDevice);
      _events.GetEvent<ZoneSettingChangeEvent>().Subscribe(UpdateZoneSetting);

      // Must come before zone creation, because each zone's pickers take their starting colors
      // from colorMgr.
      colorMgr.First = DEFAULT_COLOR1;
      colorMgr.Second = DEFAULT_COLOR2;
      colorMgr.Third = DEFAULT_COLOR3;

      // A zone without a saved entry gets null and falls back to its own Off pattern; if a channel
      // appears twice, the first entry wins.
      List<LedPattern> previousPatterns = GetPreviousPatterns();
      LedPattern prevSkull = previousPatterns.FirstOrDefault(x => SerialDeviceClient.ConvertChannelToZone(x.channel) == MonsterCoveZone.Skull);
      LedPattern prevBottomFront = previousPatterns.FirstOrDefault(x => SerialDeviceClient.ConvertChannelToZone(x.channel) == MonsterCoveZone.BottomFront);
      LedPattern prevBottomRight = previousPatterns.FirstOrDefault(x => SerialDeviceClient.ConvertChannelToZone(x.channel) == MonsterCoveZone.BottomRight);
      LedPattern prevBottomLeft = previousPatterns.FirstOrDefault(x => SerialDeviceClient.ConvertChannelToZone(x.channel) == MonsterCoveZone.BottomLeft);

      _arduinoZones = new ObservableCollection<ArduinoLedData>()
      {
        new ArduinoLedData(
          events,
          colorMgr,
          MonsterCoveZone.Skull,
          prevSkull
        ),
        new ArduinoLedData(
          events,
          colorMgr,
          MonsterCoveZone.BottomFront,
          prevBottomFront
        ),
        new ArduinoLedData(
          events,
          colorMgr,
          MonsterCoveZone.BottomRight,
          prevBottomRight
        ),
        new ArduinoLedData(
          events,
          colorMgr,
          MonsterCoveZone.BottomLeft,
          prevBottomLeft
        )
      };
      // Skull is selected at first; the field is set directly, so no notification is raised.
      _selectedZone = _arduinoZones.First();

      Refresh();
    }

    // Get/Set previous pattern(s)
    private static String GetPreviousProfilePath()
    {
      return Path.Combine(ApplicationConstants.GetProfileFolderPath(), "PreviousLedProfile.json");
    }
    private List<LedPattern> GetPreviousPatterns()
    {
      // A missing file gives an empty list, so every zone starts with its own Off pattern as
      // previous.
      if (File.Exists(GetPreviousProfilePath()))
      {
        // An unreadable file gives null, and is taken as no saved patterns.
        return SeltezaJsonSerializer.Deserialize <List<LedPattern>> (GetPreviousProfilePath(), new List <Type> () { typeof (LedPattern) }, null) ?? new List<LedPattern> ();
      }
      return new List<LedPattern> ();
    }
    public void ApplyPrevious()
    {
      // Resets to defaults only when every zone's previous pattern is Off: four Off zones send
      // four LedPattern.DefaultPattern entries, but if even one zone is not Off, all four previous
      // patterns are sent as they are.
      Boolean bClearProfile = true;
      foreach (var zone in ArduinoZones)
      {
        if (zone.PreviousPattern.patternIndex != (int)ArduinoPatternType.Off)
        {
          bClearProfile = false;
          break;
        }
      }

      List<LedPattern> patternsList = new List<LedPattern>();
      if (bClearProfile == true)
      {
        foreach (var zone in ArduinoZones)
        {
          patternsList.Add(LedPattern.DefaultPattern(zone.PreviousPattern.channel));
        }
      }
      else
      {
        foreach (var zone in ArduinoZones)
        {
          patternsList.Add(zone.PreviousPattern);
        }
      }
      // All zones go out in one call with the flag false.
      _client.SetLedPattern(patternsList, false);
    }

    // Commands
    public void EnableAll(bool Enable)
    {
      if (Enable == true)
      {
        _client.EnableAll();
      }
      else
      {
        _client.DisableAll();
      }
    }

    public void Refresh()
    {
      _client.GetCurrentPattern();
    }

    public void Reset()
    {
      _client.Reset();
    }

    // SerialDevice Thread Event Responders
    private void UpdateZoneSetting(Tuple<LedPattern, Boolean> Data)
    {
      // Wraps the zone's pattern in a one-item list and passes the event's flag on unchanged.
      List<LedPattern> pattern = new List<LedPattern>
      {
        Data.Item1
      };

      _client.SetLedPattern(pattern, Data.Item2);
      _events.GetEvent<RefreshUiEvent>().Publish(On);
    }
    private void UpdateFromDevice(LedStatus status)
    {
      if (status == null)
      {
        return;
      }

      // Any button status other than Off counts as on.
      _on = status.ButtonStatus != BntStatus.Off;
      foreach (LedPattern pattern in status.LedPatternList)
      {
        // Patterns whose channel maps to no zone in the list are skipped.
        MonsterCoveZone zone = SerialDeviceClient.ConvertChannelToZone(pattern.channel);
        ArduinoLedData arduinoLedData = ArduinoZones.FirstOrDefault(x => x.Index == zone);
        if (arduinoLedData != null)
        {
          arduinoLedData.UpdateFromArduinoLedPattern(pattern);
        }
      }

      _events.GetEvent<RefreshUiEvent>().Publish(On);
    }
    private void DisableFromDevice(BntStatus status)
    {
      _on = status != BntStatus.Off;

      _events.GetEvent<RefreshUiEvent>().Publish(On);
    }

    // Called when this object is about to be released/collected by the garbage collector
    ~ArduinoPatternManager()
    {
      // Save settings for next application start from last set. A manager whose constructor
      // failed has no zones, and the saved file is left as it is.
      if (ArduinoZones != null)
      {
        // Each zone's PreviousPattern is saved, and it becomes that zone's previous pattern at the
        // next start.
        List<LedPattern> savedPatterns = new List<LedPattern>();
        foreach (var zone in ArduinoZones)
        {
          savedPatterns.Add(zone.PreviousPattern);
        }
        SeltezaJsonSerializer.Serialize<List<LedPattern>>(savedPatterns, GetPreviousProfilePath());
      }

      _client.Disconnect();
    }
  }
}
