/*
 * Holds the UI-bound settings of one LED zone and converts them to and from the LedPattern
 * exchanged with the device. User edits to pattern, brightness, speed, rainbow or colors publish a
 * ZoneSettingChangeEvent carrying ToArduinoLedPattern() and a flag. Device reports come in through
 * UpdateFromArduinoLedPattern, which writes backing fields directly and then raises property
 * notifications. Whenever the pattern changes, UpdateSupportedFeatures and UpdateColorSelection
 * bring the feature flags, any forced rainbow value and the shown color pickers in line with it.
 * The three multi-color pickers mirror the First, Second and Third colors of the IColorManager,
 * which is shared with the other zones.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using SerialDeviceAccessLibrary;

using Prism.Events;
using Prism.Logging;
using Prism.Mvvm;

using Infrastructure.Models;
using Infrastructure.Interfaces;


namespace NucLedMgr.Arduino.Models
{
  public class ArduinoLedData : BindableBase
  {
    // Constants
    private const String ZONE_STRING_RESOURCE_KEY = "ArduinoLedZone";
    private const ArduinoPatternType DEFAULT_PATTERN = ArduinoPatternType.Off;

    // Initialization references
    private readonly IEventAggregator _events = null;
    private readonly IColorManager _colorMgr = null;

    // Private data members
    private readonly String _name = null;
    private int _brightness = 0;
    private bool _brightnessSupported;
    private int _speed = 0;
    private bool _speedSupported;
    private bool _rainbow;
    private bool _rainbowSupported;

    /// <summary>
    /// Changed by the pattern setter, the constructor and device updates; each of these then calls
    /// UpdateColorSelection, so that _selectedColors holds the pickers ToArduinoLedPattern reads.
    /// </summary>
    private ArduinoPatternType _selectedPattern = DEFAULT_PATTERN;
    /// <summary>
    /// Three pickers, indexed 0 to 2, used by the pulse train patterns; UpdateColorSelection hands
    /// out this same instance rather than a copy.
    /// </summary>
    private readonly ObservableCollection<ArduinoColorPickerData> _multiColors = null;
    /// <summary>
    /// One picker shared by every single-color pattern, so its color carries over when switching
    /// between those patterns.
    /// </summary>
    private readonly ArduinoColorPickerData _singleColor = null;
    /// <summary>
    /// Pickers currently shown: none for Off, one for single-color patterns, three for pulse
    /// trains.
    /// </summary>
    private ObservableCollection<ArduinoColorPickerData> _selectedColors = null;

    // Public data members
    public MonsterCoveZone Index { get; private set; }
    /// <summary>
    /// Kept for ApplyPrevious and written to disk by the manager; after a change it holds the state
    /// from before that change, not the current one.
    /// </summary>
    public LedPattern PreviousPattern { get; private set; }
    public String Name { get { return _name; } set { } }
    public Color SelectedColor { get { return _singleColor.SelectedColor; } set { } }

    public ArduinoPatternType SelectedPattern
    {
      get { return _selectedPattern; }
      set
      {
        // Captured before the field changes, while _selectedColors still matches the old pattern,
        // so ToArduinoLedPattern finds the pickers it needs.
        PreviousPattern = ToArduinoLedPattern();

        SetProperty(ref _selectedPattern, value);
        // Reloads the three pickers from the shared color manager, whose colors a device report
        // for another zone may have changed.
        UpdateMultiColor();
        // Must run before UpdateColorSelection because it may force _rainbow, and
        // UpdateColorSelection pushes that value to the pickers; switching to PulseTrainLH, for
        // example, sets _rainbow false, and then each of the three pickers gets Rainbow false.
        UpdateSupportedFeatures();
        UpdateColorSelection();
        // The helpers above set fields directly, so the notifications are raised here in one pass.
        RefreshUi();

        // The manager passes this flag as the second argument of
        // ISerialDeviceClient.SetLedPattern; pattern and rainbow changes send false, while
        // brightness and speed edits send true.
        _events.GetEvent<ZoneSettingChangeEvent>().Publish(
          new Tuple<LedPattern, bool>(ToArduinoLedPattern(), false)
        );

        _events.GetEvent<ZoneColorPatternChangeEvent>().Publish(Index);
      }
    }

    /// <summary>
    /// Pattern choices offered to the UI; ToArduinoLedPattern and UpdateColorSelection each handle
    /// all ten.
    /// </summary>
    public ObservableCollection<ArduinoPatternType> Patterns { get; } = new ObservableCollection<ArduinoPatternType>()
    {
      ArduinoPatternType.Off,
      ArduinoPatternType.Solid,
      ArduinoPatternType.Pulse,
      ArduinoPatternType.Breathing,
      ArduinoPatternType.Strobing,
      ArduinoPatternType.PulseTrainLH,
      ArduinoPatternType.PulseTrainHL,
      ArduinoPatternType.PulseTrainBounce,
      ArduinoPatternType.ProjectSpecific1,
      ArduinoPatternType.ProjectSpecific2,
    };

    public int BrightnessMin { get { return ArduinoPatternManager.BRIGHTNESS_MIN; } }
    public int BrightnessMax { get { return ArduinoPatternManager.BRIGHTNESS_MAX; } }
    public int Brightness
    {
      get { return _brightness; }
      set
      {
        // The event is published even when the value is unchanged, because the result of
        // SetProperty is not checked.
        SetProperty(ref _brightness, value);

        _events.GetEvent<ZoneSettingChangeEvent>().Publish(
          new Tuple<LedPattern, bool>(ToArduinoLedPattern(), true)
        );
      }
    }
    public bool BrightnessSupported { get { return _brightnessSupported; } set { SetProperty(ref _brightnessSupported, value); } }
    public int SpeedMin { get { return ArduinoPatternManager.SPEED_MIN; } }
    public int SpeedMax { get { return ArduinoPatternManager.SPEED_MAX; } }
    public int Speed
    {
      get { return _speed; }
      set
      {
        SetProperty(ref _speed, value);

        _events.GetEvent<ZoneSettingChangeEvent>().Publish(
          new Tuple<LedPattern, bool>(ToArduinoLedPattern(), true)
        );
      }
    }
    public bool SpeedSupported { get { return _speedSupported; } set { SetProperty(ref _speedSupported, value); } }
    public bool Rainbow
    {
      get { return _rainbow; }
      set
      {
        SetProperty(ref _rainbow, value);

        // Only the pickers currently in SelectedColors get ShowRainbow here.
        foreach (ArduinoColorPickerData colors in SelectedColors)
        {
          colors.ShowRainbow(value);
        }

        _events.GetEvent<ZoneSettingChangeEvent>().Publish(
          new Tuple<LedPattern, bool>(ToArduinoLedPattern(), false)
        );

        _events.GetEvent<ZoneColorPatternChangeEvent>().Publish(Index);
      }
    }
    public bool RainbowSupported { get { return _rainbowSupported; } set { SetProperty(ref _rainbowSupported, value); } }
    public ObservableCollection<ArduinoColorPickerData> SelectedColors { get { return _selectedColors; } set { SetProperty(ref _selectedColors, value); } }

    // Constructors
    private Boolean _firstTimeSetup = true;
    public ArduinoLedData(
      IEventAggregator events,
      IColorManager colorMgr,
      MonsterCoveZone index,
      LedPattern previous = null
    )
    {
      _events = events;
      _colorMgr = colorMgr;

      _rainbow = false;
      // New zones start at the slowest speed and the brightest level, which are 1 and 5 with the
      // manager's current static values.
      _speed = ArduinoPatternManager.SPEED_MIN;
      _brightness = ArduinoPatternManager.BRIGHTNESS_MAX;

      Index = index;
      // The resource key is the constant followed by the zone's enum name; Skull, for example,
      // gives "ArduinoLedZoneSkull".
      _name = ResourceDictionaryConverter.GetString(ZONE_STRING_RESOURCE_KEY + Index.ToString());
      _selectedPattern = ArduinoPatternType.Off;

      _singleColor = new ArduinoColorPickerData(
        0,
        _rainbow,
        _colorMgr,
        colorMgr.First,
        ColorChangeOccurred
      );

      // Indices 0 to 2 take the shared First, Second and Third colors, which the manager sets to
      // defaults before it creates any zone.
      _multiColors = new ObservableCollection<ArduinoColorPickerData>()
      {
        new ArduinoColorPickerData (
          0,
          _rainbow,
          _colorMgr,
          colorMgr.First,
          ColorChangeOccurred
        ),
        new ArduinoColorPickerData (
          1,
          _rainbow,
          _colorMgr,
          colorMgr.Second,
          ColorChangeOccurred
        ),
        new ArduinoColorPickerData (
          2,
          _rainbow,
          _colorMgr,
          colorMgr.Third,
          ColorChangeOccurred
        ),
      };

      // With the pattern Off, this yields an empty picker list and already publishes
      // ZoneColorPatternChangeEvent during construction.
      UpdateColorSelection();
      UpdateSupportedFeatures();

      // Without a saved pattern, this zone's starting Off pattern on its own channel becomes the
      // previous one.
      if (previous == null)
      {
        PreviousPattern = ToArduinoLedPattern();
      }
      else
      {
        PreviousPattern = previous;
      }
    }

    // Event handlers
    public void SpeedSelectionChanged(object sender, EventArgs args)
    {
      // Expects a MouseButtonEventArgs whose Source is a Slider; the slider's double value is
      // truncated to int.
      var source = ((System.Windows.Controls.Slider)((System.Windows.Input.MouseButtonEventArgs)args).Source).Value;
      // Writes the field and bypasses the Speed setter, so no PropertyChanged is raised and a
      // single event is published with flag false instead of true.
      _speed = (int)source;

      _events.GetEvent<ZoneSettingChangeEvent>().Publish(
        new Tuple<LedPattern, bool>(ToArduinoLedPattern(), false)
      );
    }

    public void BrightnessSelectionChanged(object sender, EventArgs args)
    {
      // Works the same way as SpeedSelectionChanged, but for brightness.
      var source = ((System.Windows.Controls.Slider)((System.Windows.Input.MouseButtonEventArgs)args).Source).Value;
      _brightness = (int)source;

      _events.GetEvent<ZoneSettingChangeEvent>().Publish(
        new Tuple<LedPattern, bool>(ToArduinoLedPattern(), false)
      );
    }

    // Follows the ArduinoColorPickerData.ColorChangeDelegate definition.
    private void ColorChangeOccurred(bool SetOnly)
    {
      // The color picker chooses the flag through SetOnly.
      _events.GetEvent<ZoneSettingChangeEvent>().Publish(
        new Tuple<LedPattern, bool>(ToArduinoLedPattern(), SetOnly)
      );
    }

    // Updates from Arduino obtained pattern
    public void UpdateFromArduinoLedPattern(LedPattern pattern)
    {
      if (_firstTimeSetup == true)
      {
        _firstTimeSetup = false;
      }
      // Everytime an update is received from device set the previous to that which currently is NOT.
      // Do not update previous on first setup from device.
      else
      {
        PreviousPattern = ToArduinoLedPattern();
      }

      // The device's pattern number is turned into a numeric string and parsed into the enum
      // member that has that value.
      _selectedPattern = (ArduinoPatternType)Enum.Parse(typeof(ArduinoPatternType), pattern.patternIndex.ToString());

      int ColorSupport = NumberColorsSupported(_selectedPattern);
      // A palette is applied only when it has as many entries as the pattern uses; a shorter
      // palette leaves the pickers unchanged.
      if (ColorSupport == 1 && pattern.palette.Count >= 1)
      {
        // Dispatcher.Invoke runs the picker update synchronously on the UI thread, because reports
        // arrive from the serial device thread.
        Application.Current.Dispatcher.Invoke(() =>
        {
          _singleColor.UpdateUiColorHsv(pattern.palette[0]);
        });
      }
      else if (ColorSupport == 3 && pattern.palette.Count >= 3)
      {
        // The colors are also stored in the shared color manager, so UpdateMultiColor and the
        // other zones see the device's colors.
        _colorMgr.First = ArduinoColorPickerData.ColorFromFastLedHsv(pattern.palette[0]);
        _colorMgr.Second = ArduinoColorPickerData.ColorFromFastLedHsv(pattern.palette[1]);
        _colorMgr.Third = ArduinoColorPickerData.ColorFromFastLedHsv(pattern.palette[2]);

        Application.Current.Dispatcher.Invoke(() =>
        {
          _multiColors[0].UpdateUiColorHsv(pattern.palette[0]);
          _multiColors[1].UpdateUiColorHsv(pattern.palette[1]);
          _multiColors[2].UpdateUiColorHsv(pattern.palette[2]);
        });
      }

      // Pulse trains always get rainbow off; other patterns take it from the device byte, where
      // any nonzero value means true.
      _rainbow = (
        (_selectedPattern == ArduinoPatternType.PulseTrainBounce) ||
        (_selectedPattern == ArduinoPatternType.PulseTrainHL) ||
        (_selectedPattern == ArduinoPatternType.PulseTrainLH)
      ) ? false : Convert.ToBoolean(pattern.rainBow);

      // Every picker, whether shown or not, gets the device's rainbow state.
      foreach (ArduinoColorPickerData colors in _multiColors)
      {
        colors.ShowRainbow(_rainbow);
      }
      _singleColor.ShowRainbow(_rainbow);

      // Runs after the new pattern is set, so ToArduinoLedPattern later finds matching pickers;
      // UpdateSupportedFeatures afterwards may still change _rainbow, and ProjectSpecific1, for
      // example, sets it true.
      UpdateColorSelection();

      // Fields are written directly, so no ZoneSettingChangeEvent is published and the device
      // state is not sent back to the device.
      _brightness = Convert.ToInt32(pattern.maxBrightness);
      _speed = Convert.ToInt32(pattern.speed);

      UpdateSupportedFeatures();
      RefreshUi();
    }


    // UI Refresh
    private void RefreshUi()
    {
      RaisePropertyChanged("SelectedPattern");
      RaisePropertyChanged("Rainbow");
      RaisePropertyChanged("Brightness");
      RaisePropertyChanged("Speed");
      RaisePropertyChanged("BrightnessSupported");
      RaisePropertyChanged("SpeedSupported");
      RaisePropertyChanged("RainbowSupported");
      RaisePropertyChanged("SelectedColors");
    }

    private void UpdateMultiColor()
    {
      // Picker indices 0, 1 and 2 follow First, Second and Third.
      _multiColors[0].UpdateUiColor(_colorMgr.First);
      _multiColors[1].UpdateUiColor(_colorMgr.Second);
      _multiColors[2].UpdateUiColor(_colorMgr.Third);
    }

    // Sets
    public LedPattern ToArduinoLedPattern ()
    {
      byte channel = SerialDeviceClient.ConvertZoneToChannel(this.Index);
      // The enum's numeric value is sent as the pattern number; UpdateFromArduinoLedPattern
      // reverses this.
      byte patternIndex = Convert.ToByte(_selectedPattern);
      // Each pattern group uses the LedPattern constructor that carries just the fields it needs;
      // Off sends only the channel and the number.
      switch (_selectedPattern)
      {
        case ArduinoPatternType.Off:
        {
          return new LedPattern(channel, patternIndex);
        }
        case ArduinoPatternType.Solid:
        case ArduinoPatternType.Pulse:
        case ArduinoPatternType.Breathing:
        case ArduinoPatternType.Strobing:
        {
          // Convert.ToByte turns Rainbow into 1 or 0; brightness and speed must fit in a byte, or
          // Convert throws OverflowException.
          return new LedPattern(
            channel,
            patternIndex,
            FirstColorToPalette(),
            Convert.ToByte(this.Brightness),
            Convert.ToByte(this.Rainbow),
            Convert.ToByte(this.Speed));
        }
        case ArduinoPatternType.PulseTrainLH:
        case ArduinoPatternType.PulseTrainHL:
        case ArduinoPatternType.PulseTrainBounce:
        {
          // Needs SelectedColors to hold the three multi-color pickers.
          byte[] bytes = ThreeColorToPalette();
          return new LedPattern(
            channel,
            patternIndex,
            bytes[0],
            bytes[1],
            bytes[2],
            Convert.ToByte(this.Brightness),
            Convert.ToByte(this.Speed));
        }
        case ArduinoPatternType.ProjectSpecific1:
        {
          return new LedPattern(channel, patternIndex, Convert.ToByte(this.Brightness));
        }
        case ArduinoPatternType.ProjectSpecific2:
        {
          return new LedPattern(
            channel,
            patternIndex,
            FirstColorToPalette(),
            Convert.ToByte(this.Brightness),
            1 /* The rainbow flag does not apply here, so always check */);
        }
        // Gives null for any pattern value outside the listed members.
        default:
        {
          return null;
        }
      }
    }

    private byte FirstColorToPalette()
    {
      // First() throws on an empty list, so this is only reached for patterns that
      // UpdateColorSelection gives at least one picker.
      return (byte)(_selectedColors.First().SelectedColorValue);
    }

    private byte[] ThreeColorToPalette()
    {
      // Each picker's SelectedColorValue is cast to one palette byte, in index order.
      return new byte[]
      {
        (byte)(_selectedColors[0].SelectedColorValue),
        (byte)(_selectedColors[1].SelectedColorValue),
        (byte)(_selectedColors[2].SelectedColorValue)
      };
    }

    private void UpdateColorSelection()
    {
      // Writes the field, not SelectedColors, so the UI sees the change only when RefreshUi raises
      // the notification.
      switch (_selectedPattern)
      {
        case ArduinoPatternType.Off:
        {
          _selectedColors = new ObservableCollection<ArduinoColorPickerData>();
          break;
        }
        case ArduinoPatternType.Solid:
        case ArduinoPatternType.Pulse:
        case ArduinoPatternType.Breathing:
        case ArduinoPatternType.Strobing:
        {
          _selectedColors = new ObservableCollection<ArduinoColorPickerData>()
          {
            _singleColor,
          };
          UpdateRainbow();
          break;
        }
        case ArduinoPatternType.PulseTrainLH:
        case ArduinoPatternType.PulseTrainHL:
        case ArduinoPatternType.PulseTrainBounce:
        {
          _selectedColors = _multiColors;
          UpdateRainbow();
          break;
        }
        // Shows the single picker without pushing rainbow to it; the ProjectSpecific1 pattern
        // sends no color.
        case ArduinoPatternType.ProjectSpecific1:
        {
          _selectedColors = new ObservableCollection<ArduinoColorPickerData>()
          {
            _singleColor,
          };
          break;
        }
        case ArduinoPatternType.ProjectSpecific2:
        {
          _selectedColors = new ObservableCollection<ArduinoColorPickerData>()
          {
            _singleColor,
          };
          UpdateRainbow();
          break;
        }
      }

      // Published on every call, including from the constructor and from device updates.
      _events.GetEvent<ZoneColorPatternChangeEvent>().Publish(Index);
    }

    /// <summary>
    /// Maps patterns to palette sizes: Off and ProjectSpecific1 use none, single-color patterns use
    /// one and pulse trains use three.
    /// </summary>
    private int NumberColorsSupported(ArduinoPatternType Pattern)
    {
      switch (_selectedPattern)
      {
        case ArduinoPatternType.Off:
        case ArduinoPatternType.ProjectSpecific1:
        {
          return 0;
        }
        case ArduinoPatternType.Solid:
        case ArduinoPatternType.Pulse:
        case ArduinoPatternType.Breathing:
        case ArduinoPatternType.Strobing:
        case ArduinoPatternType.ProjectSpecific2:
        {
          return 1;
        }
        case ArduinoPatternType.PulseTrainLH:
        case ArduinoPatternType.PulseTrainHL:
        case ArduinoPatternType.PulseTrainBounce:
        {
          return 3;
        }
        default:
        {
          return 0;
        }
      }
    }

    private void UpdateRainbow()
    {
      // Sets each shown picker's Rainbow to the zone's current Rainbow value.
      foreach (ArduinoColorPickerData color in SelectedColors)
      {
        color.Rainbow = Rainbow;
      }
    }

    /// <summary>
    /// Sets the feature flags for each pattern and forces _rainbow where the user cannot choose it:
    /// off for Off and pulse trains, on for ProjectSpecific1, and on for ProjectSpecific2 except in
    /// the Skull zone. Solid, Pulse, Breathing and Strobing keep the user's choice.
    /// </summary>
    private void UpdateSupportedFeatures()
    {
      switch (_selectedPattern)
      {
        case ArduinoPatternType.Off:
        {
          _brightnessSupported = false;
          _speedSupported = false;
          _rainbowSupported = false;
          _rainbow = false;

          break;
        }
        case ArduinoPatternType.Solid:
        {
          _brightnessSupported = true;
          _speedSupported = false;
          _rainbowSupported = true;

          break;
        }
        case ArduinoPatternType.Pulse:
        case ArduinoPatternType.Breathing:
        case ArduinoPatternType.Strobing:
        {
          _brightnessSupported = true;
          _speedSupported = true;
          _rainbowSupported = true;

          break;
        }
        case ArduinoPatternType.PulseTrainLH:
        case ArduinoPatternType.PulseTrainHL:
        case ArduinoPatternType.PulseTrainBounce:
        {
          _brightnessSupported = true;
          _speedSupported = true;
          _rainbowSupported = false;
          _rainbow = false;

          break;
        }
        case ArduinoPatternType.ProjectSpecific1:
        {
          _brightnessSupported = true;
          _speedSupported = false;
          _rainbowSupported = false;
          _rainbow = true;

          break;
        }
        case ArduinoPatternType.ProjectSpecific2:
        {
          _brightnessSupported = true;
          _speedSupported = false;
          _rainbowSupported = false;
          _rainbow = (Index == MonsterCoveZone.Skull) ? false : true;

          break;
        }
        default:
        {
          break;
        }

      }
    }
  }
}
