/*
 * Models one LED as a bindable object that reads its active indicator, control items and colours
 * from the device through WmiWrapper, and writes each user change back through the same wrapper.
 * The constructor with arguments reads everything at once: colour type, active indicator, control
 * items, then colours. A background thread then lists the other supported indicators and works out
 * behaviour and frequency. A JSON-restored instance starts from the parameterless constructor and
 * only reaches the device after SetInterfaces attaches the event aggregator, colour manager and
 * client. Property setters, commands and colour-picker callbacks all meet in UpdateControlItems,
 * InitializeColor and the ControlItems setter, and each change is announced by publishing
 * LedColorBehaviorChangeEvent with this instance.
 */
using Infrastructure.Interfaces;
using Infrastructure.Models;
using Newtonsoft.Json;
using NucLedMgr.Interfaces;
using NucLedMgr.Models;
using NucLedMgr.Models.Indicators;
using NucLedMgr.WMI.Models;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;

namespace NucLedMgr.Models
{
    /// <summary>
    /// Opt-in serialization keeps only LedType, ColorType, Name and SelectedIndicator; all other
    /// state is rebuilt by SetInterfaces after deserialization.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Led : BindableBase, ICloneable
    {
        /// <summary>
        /// The colour manager, event aggregator and client stay null on a JSON-restored instance
        /// until SetInterfaces runs; the null checks on _events in the setters rely on this to skip
        /// device writes during deserialization.
        /// </summary>
        private IColorManager _colorMgr;
        private IEventAggregator _events;
        private CpuServiceClient _client;


        /// <summary>
        /// LedType.Error stands for "not highlighted"; ToggleHighlight flips this between Error and
        /// the LED's own LedType.
        /// </summary>
        private LedType _lightup = LedType.Error;
        private string _name;
        /// <summary>
        /// Re-entrancy flag for Increase and Decrease, so a second click while one change is still
        /// being written is ignored.
        /// </summary>
        private bool _processingChanges { get; set; }
        /// <summary>
        /// The four support flags are copied from the power-state indicator and decide which of the
        /// four colour pickers GetSelectedColors fills.
        /// </summary>
        private bool _s0Supported;
        private bool _s3Supported;
        private bool _readyModeSupported;
        private bool _s5Supported;

        /// <summary>
        /// Passed to every colour picker GetSelectedColors builds; it is true for PowerLimit and
        /// Software indicators and false for the other listed types.
        /// </summary>
        private bool _gradient;
        private ObservableCollection<IIndicator> _supportedIndicators;
        private IIndicator _selectedIndicator;
        private List<ControlItem> _controlItems;
        private ControlItem _selectedFrequency;
        private ControlItem _selectedBehavior;
        /// <summary>
        /// Which power-state slot the colour, behaviour and frequency edits apply to; it stays none
        /// whenever the indicator is not PowerState.
        /// </summary>
        private PowerStateOptions _currentPowerOption;
        private Color _selectedColor;
        private DelegateCommand _increaseFrequency;
        private DelegateCommand _decreaseFrequency;
        private DelegateCommand _highlightLed;
        private DelegateCommand _unhighlightLed;
        private DelegateCommand _updateUI;

        [JsonProperty]
        public LedType LedType { get; private set; }
        [JsonProperty]
        public ColorType ColorType { get; private set; }

        [JsonProperty]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Bound flag telling the UI whether the S0 slot can be edited; the other three flags work
        /// the same way for S3, ready mode and S5.
        /// </summary>
        public bool S0Supported
        {
            get { return _s0Supported; }
            set { SetProperty(ref _s0Supported, value); }
        }

        public bool S3Supported
        {
            get { return _s3Supported; }
            set { SetProperty(ref _s3Supported, value); }
        }

        public bool ReadyModeSupported
        {
            get { return _readyModeSupported; }
            set { SetProperty(ref _readyModeSupported, value); }
        }

        public bool S5Supported
        {
            get { return _s5Supported; }
            set { SetProperty(ref _s5Supported, value); }
        }

        /// <summary>
        /// Read-only passthrough; RefreshUi raises its change notice because no setter exists to do
        /// so.
        /// </summary>
        public string IndicatorName
        {
            get { return SelectedIndicator.IndicatorName; }
        }

        /// <summary>
        /// Scratch list of candidate indicators that GetSupportedIndicators fills before copying it
        /// into SupportedIndicators.
        /// </summary>
        private List<IIndicator> indicatorList { get; set; }

        /// <summary>
        /// Replaced as a whole rather than edited, often from a background thread, so bindings see
        /// a new collection each time.
        /// </summary>
        public ObservableCollection<IIndicator> SupportedIndicators
        {
            get { return _supportedIndicators; }
            set
            {
                SetProperty(ref _supportedIndicators, value);
            }
        }

        /// <summary>
        /// The setter runs in two ways: during deserialization, when SupportedIndicators is still
        /// null, it just stores the value; from the UI it swaps in the listed instance, resets the
        /// per-type state and pushes the change to the device.
        /// </summary>
        [JsonProperty]
        public IIndicator SelectedIndicator
        {
            get { return _selectedIndicator; }
            set
            {
                // Name may not be restored yet when the deserializer sets this property, so it is
                // filled from LedType as a fallback.
                if (this.Name == null)
                {
                    Name = GetLedName();
                }

                // Deserialization path: no list to match against and no device access, so only the
                // value and its gradient flag are set.
                if (SupportedIndicators == null)
                {
                    SetProperty(ref _selectedIndicator, value);
                    SetGradient();
                    return;
                }

                // The value passed in may be a different object of the same type, so it is matched
                // by IndicatorType to the collection's own instance; the listed object is the one
                // later edits and notifications refer to.
                IIndicator newValue = SupportedIndicators.FirstOrDefault(p => p.IndicatorType.Equals(value.IndicatorType));

                SetProperty(ref _selectedIndicator, newValue);

                // Cleared first, so among the types handled here only PowerLimit ends up with a
                // gradient picker.
                _gradient = false;

                if (_selectedIndicator != null && _selectedIndicator.IndicatorType == IndicatorType.PowerState)
                {
                    // Power-state editing always starts on the S0 slot, and its colour is loaded
                    // before the support flags are copied.
                    _currentPowerOption = PowerStateOptions.s0;
                    GetPowerStateCurrentColor();

                    // The casts rely on InitiatesIndicator and GetIndicator pairing SingleColor
                    // with PowerStateIndicator_Single and every other colour type with
                    // PowerStateIndicator_Multi.
                    if (ColorType == ColorType.SingleColor)
                    {
                        PowerStateIndicator_Single psSingle = (PowerStateIndicator_Single)SelectedIndicator;
                        S0Supported = psSingle.S0Supported;
                        S3Supported = psSingle.S3Supported;
                        ReadyModeSupported = false;
                        S5Supported = false;
                    }
                    else
                    {
                        PowerStateIndicator_Multi multi = (PowerStateIndicator_Multi)SelectedIndicator;
                        S0Supported = multi.S0Supported;
                        S3Supported = multi.S3Supported;
                        ReadyModeSupported = multi.ReadyModeSupported;
                        S5Supported = multi.S5Supported;
                    }
                }
                else
                {
                    _currentPowerOption = PowerStateOptions.none;

                    if (_selectedIndicator != null && _selectedIndicator.IndicatorType == IndicatorType.PowerLimit)
                    {
                        // Sets control item 0 to 1; the ControlItems setter hands the list to the
                        // indicator and writes it to the device. GetSelectedColors treats a
                        // nonzero item 0 as "use the configured colour" rather than the red/green
                        // pair.
                        ControlItems = new List<ControlItem>() { new ControlItem(0, 1, true) };

                        _gradient = true;
                    }
                }

                // ChangeLed is skipped while no event aggregator is attached, so deserialization
                // never writes the indicator to the device.
                if (_events != null)
                    ChangeLed();
            }
        }



        /// <summary>
        /// Every assignment writes each item to the device for the current LedType and indicator.
        /// Code that only reloads values, such as GetSelectedIndicator and SetInterfaces, assigns
        /// _controlItems directly to avoid that write.
        /// </summary>
        public List<ControlItem> ControlItems
        {
            get { return _controlItems; }
            set
            {
                SetProperty(ref _controlItems, value);

                SelectedIndicator.SetControlItems(value);
                foreach (var item in ControlItems)
                {
                    WmiWrapper.SetControlItem(LedType, SelectedIndicator.IndicatorType, item.Index, item.Value);
                }
            }
        }

        /// <summary>
        /// With an aggregator attached, the setter merges the new frequency into the control items,
        /// which writes them to the device, and then publishes the change. Without one it only
        /// stores the value.
        /// </summary>
        public ControlItem SelectedFrequency
        {
            get
            {
                return _selectedFrequency;
            }
            set
            {
                SetProperty(ref _selectedFrequency, value);


                if (_events == null)
                {
                    return;
                }

                UpdateControlItems();

                // SetProperty stays silent when the same ControlItem instance is set again after
                // its Value changed, so the notice is raised explicitly.
                RaisePropertyChanged("SelectedFrequency");
                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);
            }
        }
        /// <summary>
        /// Same flow as SelectedFrequency, with one extra step for PowerLimit: the behaviour item
        /// can change control item 0, which decides the colours GetSelectedColors shows.
        /// </summary>
        public ControlItem SelectedBehavior
        {
            get
            {
                return _selectedBehavior;
            }
            set
            {
                SetProperty(ref _selectedBehavior, value);

                if (_events == null)
                {
                    return;
                }

                UpdateControlItems();

                if (SelectedIndicator.IndicatorType == IndicatorType.PowerLimit)
                {
                    GetSelectedColors();
                }

                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);
            }
        }

        /// <summary>
        /// For a non-PowerState indicator the value is forced to none without a change notice. For
        /// PowerState the slot's colour, behaviour and frequency indexes are reloaded and the whole
        /// UI refreshed. In both cases the change is published.
        /// </summary>
        public PowerStateOptions CurrentPowerOption
        {
            get
            {
                return _currentPowerOption;
            }
            set
            {

                if (SelectedIndicator.IndicatorType != IndicatorType.PowerState)
                {
                    _currentPowerOption = PowerStateOptions.none;

                }
                else
                {
                    SetProperty(ref _currentPowerOption, value);
                    GetPowerStateCurrentColor();

                    SetBehaviorAndFrequency();

                    RefreshUi();
                }

                if (_events != null)
                {
                    _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);
                }
            }
        }
        /// <summary>
        /// Bound by the UI to highlight this LED; it holds either LedType.Error (off) or this LED's
        /// LedType (on).
        /// </summary>
        public LedType Lightup
        {
            get { return _lightup; }
            set { SetProperty(ref _lightup, value); }
        }

        public Color SelectedColor
        {
            get { return _selectedColor; }
            set { SetProperty(ref _selectedColor, value); }
        }

        /// <summary>
        /// Four pickers holding the S0, S3, ready-mode and S5 slots in that order; for other
        /// indicators only slot 0 holds the colour. There is no setter notice, so GetSelectedColors
        /// raises one after replacing it.
        /// </summary>
        public ObservableCollection<WmiColorPickerData> SelectedColors { get; set; }

        /// <summary>
        /// All five commands are created by the constructors; both highlight commands run the same
        /// toggle.
        /// </summary>
        public DelegateCommand IncreaseFrequency
        {
            get { return _increaseFrequency; }
            set { SetProperty(ref _increaseFrequency, value); }
        }

        public DelegateCommand DecreaseFrequency
        {
            get { return _decreaseFrequency; }
            set { SetProperty(ref _decreaseFrequency, value); }
        }

        public DelegateCommand HighlightLed
        {
            get { return _highlightLed; }
            set { SetProperty(ref _highlightLed, value); }
        }

        public DelegateCommand UnhighlightLed
        {
            get { return _unhighlightLed; }
            set { SetProperty(ref _unhighlightLed, value); }
        }

        public DelegateCommand UpdateUI
        {
            get { return _updateUI; }
            set { SetProperty(ref _updateUI, value); }
        }

        /// <summary>
        /// Order matters here: LedType must be set before GetLedName and GetColorType, and
        /// ColorType before GetSelectedIndicator, because InitiatesIndicator picks the indicator
        /// class by colour type.
        /// </summary>
        public Led(LedType ledType, IColorManager colorMgr, IEventAggregator events, CpuServiceClient client)
        {
            LedType = ledType;
            _colorMgr = colorMgr;
            _events = events;
            _client = client;
            _name = GetLedName();
            _currentPowerOption = PowerStateOptions.none;
            ColorType = WmiWrapper.GetColorType(LedType);

            // Any value outside DualAmber..SingleColor reported by the device is treated as RGB.
            if (ColorType < ColorType.DualAmber || ColorType > ColorType.SingleColor)
            {
                ColorType = ColorType.RGB;
            }

            // Reads the active indicator and its control item values from the device into the
            // fields, with no device write.
            GetSelectedIndicator();

            // An indicator type outside the accepted range leaves no indicator, and the
            // constructor stops here before any command is created.
            if (SelectedIndicator == null)
            {
                return;
            }

            // Same gradient rule as SetGradient, applied before GetSelectedColors builds the
            // pickers.
            if (_selectedIndicator.IndicatorType == IndicatorType.PowerLimit ||
                _selectedIndicator.IndicatorType == IndicatorType.Software)
            {
                _gradient = true;
            }

            // Going through the property writes the just-read values back to the device and gives
            // them to the indicator.
            ControlItems = SelectedIndicator.ControlItems;
            GetSelectedColors();

            // Listing the other indicators and reading behaviour and frequency take many device
            // calls. They run on a background thread, so the constructor returns first and those
            // properties arrive later through change notices.
            new Thread(thread =>
            {
                GetSupportedIndicators();
                SetBehaviorAndFrequency();
            })
            {
                IsBackground = true
            }.Start();

            _highlightLed = new DelegateCommand(ToggleHighlight);
            _unhighlightLed = new DelegateCommand(ToggleHighlight);
            _updateUI = new DelegateCommand(RefreshUi);
            _increaseFrequency = new DelegateCommand(Increase);
            _decreaseFrequency = new DelegateCommand(Decrease);
        }

        /// <summary>
        /// Used only by the JSON deserializer: it sets defaults and commands but attaches no
        /// services and reads nothing from the device, so SetInterfaces has to follow.
        /// </summary>
        [JsonConstructor]
        public Led()
        {
            _currentPowerOption = PowerStateOptions.none;
            _highlightLed = new DelegateCommand(ToggleHighlight);
            _unhighlightLed = new DelegateCommand(ToggleHighlight);
            _updateUI = new DelegateCommand(RefreshUi);
            _increaseFrequency = new DelegateCommand(Increase);
            _decreaseFrequency = new DelegateCommand(Decrease);
        }

        /// <summary>
        /// Writes the chosen indicator type to the device, then rebuilds _selectedIndicator from
        /// the device with GetSelectedIndicator, so the object in use carries the values the device
        /// reports for the new type.
        /// </summary>
        private void ChangeLed()
        {
            IndicatorType selectedIndicator = _selectedIndicator.IndicatorType;

            WmiWrapper.SetIndicator(LedType, selectedIndicator);

            GetSelectedIndicator();

            // Disable is shown as black. For any other type a black selection becomes blue, so a
            // switched-on LED never starts dark.
            if (_selectedIndicator.IndicatorType == IndicatorType.Disable)
            {
                _selectedIndicator.ColorSetting.CurrentColor = Colors.Black;
            }
            else
            {
                if (SelectedColor == Colors.Black)
                {
                    SelectedColor = Colors.Blue;
                }

                _selectedIndicator.ColorSetting.CurrentColor = SelectedColor;
            }

            // SetBehaviorAndFrequency finishes before UpdateControlItems starts, so the items
            // written carry the new indicator's behaviour and frequency.
            Task behaviorAndFreq = new Task(SetBehaviorAndFrequency);
            Task controlItems = new Task(UpdateControlItems);

            // Each Wait blocks the calling thread until that step finishes on a pool thread.
            behaviorAndFreq.Start();
            behaviorAndFreq.Wait();
            controlItems.Start();
            controlItems.Wait();

            // The pickers are rebuilt last so they show the colours of the indicator that was just
            // reloaded.
            GetSelectedColors();
        }

        /// <summary>
        /// Copies the colour of the current power slot into SelectedColor. The single-colour
        /// variant has only S0 and S3, so for other options, including none, SelectedColor is left
        /// as it was.
        /// </summary>
        private void GetPowerStateCurrentColor()
        {
            if (SelectedIndicator is PowerStateIndicator_Single)
            {
                PowerStateIndicator_Single single = (PowerStateIndicator_Single)SelectedIndicator;

                switch (CurrentPowerOption)
                {
                    case PowerStateOptions.s0:
                        SelectedColor = single.S0.Color.CurrentColor;
                        break;
                    case PowerStateOptions.s3:
                        SelectedColor = single.S3.Color.CurrentColor;
                        break;
                }
            }

            else if (SelectedIndicator is PowerStateIndicator_Multi)
            {
                PowerStateIndicator_Multi multi = (PowerStateIndicator_Multi)SelectedIndicator;


                switch (CurrentPowerOption)
                {
                    case PowerStateOptions.s0:
                        SelectedColor = multi.S0.ColorSetting.CurrentColor;
                        break;
                    case PowerStateOptions.s3:
                        SelectedColor = multi.S3.ColorSetting.CurrentColor;
                        break;
                    case PowerStateOptions.readyMode:
                        SelectedColor = multi.ReadyMode.ColorSetting.CurrentColor;
                        break;
                    case PowerStateOptions.s5:
                        SelectedColor = multi.S5.ColorSetting.CurrentColor;
                        break;
                }
            }
        }

        /// <summary>
        /// Builds four fresh transparent pickers that report edits to ColorChangeOccurred, then
        /// fills them from the indicator. Slot 0 sets SelectedColor and the others set
        /// PlaceholderColor. Any slot colour that is black is changed to blue inside the indicator
        /// itself. For example, a multi power state with S0 black and S3 red ends with S0 stored as
        /// blue, slot 0 blue, slot 1 red and SelectedColor blue.
        /// </summary>
        public void GetSelectedColors()
        {
            var colors = new ObservableCollection<WmiColorPickerData>();

            colors.Add(new WmiColorPickerData(0, true, _gradient,
                _colorMgr, Colors.Transparent,
                ColorChangeOccurred));

            colors.Add(new WmiColorPickerData(1, true, _gradient,
                _colorMgr, Colors.Transparent,
                ColorChangeOccurred));
            colors.Add(new WmiColorPickerData(2, true, _gradient,
                _colorMgr, Colors.Transparent,
                ColorChangeOccurred));
            colors.Add(new WmiColorPickerData(3, true, _gradient,
                _colorMgr, Colors.Transparent,
                ColorChangeOccurred));


            SelectedColors = colors;

            // Only slots whose support flag is set are filled, so the flags must be copied from
            // the indicator before this runs.
            if (SelectedIndicator is PowerStateIndicator_Single)
            {
                PowerStateIndicator_Single single = (PowerStateIndicator_Single)SelectedIndicator;
                if (S3Supported)
                {
                    if (single.S3.Color.CurrentColor == Colors.Black)
                    {
                        single.S3.Color.CurrentColor = Colors.Blue;

                    }
                    SelectedColors[1].PlaceholderColor = single.S3.Color.CurrentColor;
                }

                if (S0Supported)
                {
                    if (single.S0.Color.CurrentColor == Colors.Black)
                    {
                        single.S0.Color.CurrentColor = Colors.Blue;

                    }

                    SelectedColors[0].SelectedColor = single.S0.Color.CurrentColor;
                }
            }
            else if (SelectedIndicator is PowerStateIndicator_Multi)
            {

                PowerStateIndicator_Multi multi = (PowerStateIndicator_Multi)SelectedIndicator;


                if (S5Supported)
                {
                    if (multi.S5.ColorSetting.CurrentColor == Colors.Black)
                    {
                        multi.S5.ColorSetting.CurrentColor = Colors.Blue;
                    }

                    SelectedColors[3].PlaceholderColor = multi.S5.ColorSetting.CurrentColor;
                }
                if (ReadyModeSupported)
                {
                    if (multi.ReadyMode.ColorSetting.CurrentColor == Colors.Black)
                    {
                        multi.ReadyMode.ColorSetting.CurrentColor = Colors.Blue;
                    }

                    SelectedColors[2].PlaceholderColor = multi.ReadyMode.ColorSetting.CurrentColor;
                }

                if (S3Supported)
                {
                    if (multi.S3.ColorSetting.CurrentColor == Colors.Black)
                    {
                        multi.S3.ColorSetting.CurrentColor = Colors.Blue;
                    }

                    SelectedColors[1].PlaceholderColor = multi.S3.ColorSetting.CurrentColor;
                }

                if (S0Supported)
                {
                    if (multi.S0.ColorSetting.CurrentColor == Colors.Black)
                    {
                        multi.S0.ColorSetting.CurrentColor = Colors.Blue;
                    }

                    SelectedColors[0].SelectedColor = multi.S0.ColorSetting.CurrentColor;
                }
            }
            else if (SelectedIndicator is PowerLimitIndicator_Multi)
            {
                PowerLimitIndicator_Multi multi = (PowerLimitIndicator_Multi)SelectedIndicator;
                // Control item 0 picks the display: value 0 shows the fixed green and red pair;
                // any other value shows the configured colour over a black placeholder.
                if (multi.GetControlItems().FirstOrDefault(i => i.Index == 0).Value == 0)
                {
                    SelectedColors[1].PlaceholderColor = Colors.Red;
                    SelectedColors[0].SelectedColor = Colors.Green;
                }
                else
                {
                    SelectedColors[1].PlaceholderColor = Colors.Black;
                    SelectedColors[0].SelectedColor = multi.ColorSetting.CurrentColor;
                }
                
            }
            else if (!(SelectedIndicator is SoftwareIndicator_Multi))
            {
                SelectedColors[0].SelectedColor = SelectedIndicator.ColorSetting.CurrentColor;
            }

            // Keeps the single-colour binding equal to slot 0, whichever branch above ran.
            SelectedColor = SelectedColors[0].SelectedColor;
            RaisePropertyChanged("SelectedColors");
        }

        /// <summary>
        /// Finds the control item indexes that hold the colour for the slot or indicator, writes
        /// the colour into the indicator's matching items, then pushes the list to the device.
        /// Power-state slots are 6-byte blocks: S0, S3, ready mode and S5 keep their colour at
        /// offsets 3 to 5 of blocks starting at 0, 6, 12 and 18. For example, RGB on S3 with
        /// (255,128,0) sets items 9=255, 10=128 and 11=0.
        /// </summary>
        private void InitializeColor(Color color, PowerStateOptions option = PowerStateOptions.none)
        {
            byte redIndex, greenIndex, blueIndex;

            switch (option)
            {
                case PowerStateOptions.s0:
                    redIndex = 3;
                    greenIndex = 4;
                    blueIndex = 5;
                    break;
                case PowerStateOptions.s3:
                    redIndex = 9;
                    greenIndex = 10;
                    blueIndex = 11;
                    break;
                case PowerStateOptions.readyMode:
                    redIndex = 15;
                    greenIndex = 16;
                    blueIndex = 17;
                    break;
                case PowerStateOptions.s5:
                    redIndex = 21;
                    greenIndex = 22;
                    blueIndex = 23;
                    break;
                // With no power slot the layout depends on the indicator type; any type not
                // listed, including PowerState itself, makes the method return without a change.
                case PowerStateOptions.none:
                    IndicatorType indType = SelectedIndicator.IndicatorType;
                    switch (indType)
                    {
                        case IndicatorType.Ethernet:
                            redIndex = 2;
                            greenIndex = 3;
                            blueIndex = 4;
                            break;
                        case IndicatorType.PowerLimit:
                            redIndex = 2;
                            greenIndex = 3;
                            blueIndex = 4;
                            break;
                        case IndicatorType.Software:
                            redIndex = 3;
                            greenIndex = 4;
                            blueIndex = 5;
                            break;
                        case IndicatorType.HddActivity:
                            redIndex = 1;
                            greenIndex = 2;
                            blueIndex = 3;
                            break;
                        case IndicatorType.Wifi:
                            redIndex = 1;
                            greenIndex = 2;
                            blueIndex = 3;
                            break;
                        default:
                            return;
                    }
                    break;
                default:
                    return;
            }

            List<ControlItem> cItems = SelectedIndicator.ControlItems;
            List<ControlItem> newItems = new List<ControlItem>();

            // Single-colour and dual-colour LEDs use one item at redIndex: the blue constant, the
            // white/amber constant, or 255 for any other colour. RGB uses three items, one for
            // each channel.
            switch (ColorType)
            {
                case ColorType.SingleColor:
                case ColorType.DualAmber:
                case ColorType.DualWhite:
                    if (color == DualColor.ColorBlue)
                    {
                        newItems.Add(new ControlItem(redIndex, DualColor.BLUE, true));
                        break;
                    }

                    if (color == (SelectedIndicator.ColorSetting as DualColor)?.ColorWhiteAmber)
                    {
                        newItems.Add(new ControlItem(redIndex, DualColor.WHITE_AMBER, true));
                        break;
                    }

                    newItems.Add(new ControlItem(redIndex, 255, true));
                    break;

                case ColorType.RGB:
                    newItems.Add(new ControlItem(redIndex, color.R, true));
                    newItems.Add(new ControlItem(greenIndex, color.G, true));
                    newItems.Add(new ControlItem(blueIndex, color.B, true));
                    break;

                default:
                    return;
            }

            // Only indexes already in the indicator's list are updated; a computed index missing
            // from the list is dropped rather than added.
            foreach (ControlItem newItem in newItems)
            {
                foreach (ControlItem cItem in cItems)
                {
                    if (newItem.Index == cItem.Index)
                    {
                        cItem.Value = newItem.Value;
                        break;
                    }
                }
            }

            // A new list instance lets SetProperty see a change and notify, and the setter writes
            // every item to the device.
            ControlItems = new List<ControlItem>(cItems);
            SelectedColor = color;
            SelectedIndicator.ColorSetting.CurrentColor = color;
        }

        /// <summary>
        /// Types not listed fall to the default case and leave _gradient unchanged.
        /// </summary>
        public void SetGradient()
        {
            switch (SelectedIndicator.IndicatorType)
            {
                default:
                    return;
                case IndicatorType.Error:
                case IndicatorType.PowerState:
                case IndicatorType.HddActivity:
                case IndicatorType.Ethernet:
                case IndicatorType.Wifi:
                case IndicatorType.Disable:
                    _gradient = false;
                    break;
                case IndicatorType.Software:
                case IndicatorType.PowerLimit:
                    _gradient = true;
                    break;
            }
        }

        /// <summary>
        /// Reattaches the services to a deserialized LED and rebuilds the state that is not
        /// serialized. It works from the restored indicator rather than re-reading the device's
        /// active type.
        /// </summary>
        public void SetInterfaces(IEventAggregator events, IColorManager colorMgr, CpuServiceClient client)
        {
            _events = events;
            _colorMgr = colorMgr;
            _client = client;

            // Assigned to the field, not the property, so this reload does not write back to
            // the device; taken before the thread starts, so SetLeds always has them.
            _controlItems = SelectedIndicator.GetControlItems();

            // On a background thread the support flags are set first, because GetSelectedColors
            // reads them, then the supported list and the behaviour/frequency are loaded before
            // one full refresh. Unlike the SelectedIndicator setter, the S0 slot is chosen here
            // without loading its colour.
            new Thread(thread =>
            {
                if (_selectedIndicator != null && _selectedIndicator.IndicatorType == IndicatorType.PowerState)
                {
                    _currentPowerOption = PowerStateOptions.s0;

                    if (ColorType == ColorType.SingleColor)
                    {
                        PowerStateIndicator_Single psSingle = (PowerStateIndicator_Single)SelectedIndicator;
                        S0Supported = psSingle.S0Supported;
                        S3Supported = psSingle.S3Supported;
                        ReadyModeSupported = false;
                        S5Supported = false;
                    }
                    else
                    {
                        PowerStateIndicator_Multi multi = (PowerStateIndicator_Multi)SelectedIndicator;
                        S0Supported = multi.S0Supported;
                        S3Supported = multi.S3Supported;
                        ReadyModeSupported = multi.ReadyModeSupported;
                        S5Supported = multi.S5Supported;
                    }
                }

                GetSelectedColors();
                GetSupportedIndicators();
                SetBehaviorAndFrequency();

                RefreshUi();
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// Changes the Value of the existing SelectedFrequency item in place, so its setter never
        /// runs. UpdateControlItems then writes it out, and the change notice is raised by hand.
        /// </summary>
        private void Increase()
        {
            if (_processingChanges)
            {
                return;
            }

            _processingChanges = true;
            SelectedFrequency.Value += 1;
            UpdateControlItems();

            RaisePropertyChanged("SelectedFrequency");
            _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);

            _processingChanges = false;
        }


        /// <summary>
        /// The mirror of Increase, lowering the frequency value by 1 under the same guard.
        /// </summary>
        private void Decrease()
        {
            if (_processingChanges)
            {
                return;
            }

            _processingChanges = true;
            SelectedFrequency.Value -= 1;
            UpdateControlItems();

            RaisePropertyChanged("SelectedFrequency");
            _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);

            _processingChanges = false;
        }

        /// <summary>
        /// Swaps in the collection's instance of the same type, so a list selector matches it by
        /// reference. The field is set directly to avoid the setter's device write. A type missing
        /// from the list leaves null.
        /// </summary>
        public void GetIndicatorFromCollection()
        {
            _selectedIndicator = SupportedIndicators.FirstOrDefault(p => p.IndicatorType.Equals(SelectedIndicator.IndicatorType));
            RaisePropertyChanged("SelectedIndicator");
            RaisePropertyChanged("SupportedIndicators");
        }

        /// <summary>
        /// Builds the selectable list: the device's supported types minus the current one and
        /// Software, each wrapped with its supported-item bits and the current colour. The current
        /// indicator is then added back and the list sorted. If the device returns no list,
        /// SupportedIndicators is left as it was.
        /// </summary>
        private void GetSupportedIndicators()
        {
            List<IndicatorType> supportedIndicators = WmiWrapper.GetSupportedIndicators(LedType);

            if (supportedIndicators == null)
            {
                return;
            }

            supportedIndicators.Remove(SelectedIndicator.IndicatorType);
            // Because Software is removed here, it appears in the list only when it is the active
            // indicator, through the append below.
            supportedIndicators.Remove(IndicatorType.Software);

            indicatorList = new List<IIndicator>();

            foreach (IndicatorType type in supportedIndicators)
            {
                BitArray supportedControlItems = WmiWrapper.GetSupportedControlItems(LedType, type);

                IIndicator indicator = GetIndicator(type, supportedControlItems,
                    SelectedIndicator.ColorSetting.CurrentColor);

                // Duplicates are judged by the indicators' own equality, and types that have no
                // class for this colour type come back null and are skipped.
                if (indicator != null && !indicatorList.Contains(indicator))
                {
                    indicatorList.Add(indicator);
                }
            }


            // The collection initializer appends the current instance after the candidates, so the
            // selected item is always in the list.
            SupportedIndicators = new ObservableCollection<IIndicator>(indicatorList)
            {
                _selectedIndicator
            };

            // Sorting by enum value makes the order independent of how the device lists the types.
            SupportedIndicators = new ObservableCollection<IIndicator>(SupportedIndicators.OrderBy(Indicator => Indicator.IndicatorType));

            GetIndicatorFromCollection();
        }

        /// <summary>
        /// Types outside PowerState..Disable in enum order are ignored, leaving the previous
        /// indicator and items in place. Otherwise one value is read for each set support bit, and
        /// indexes whose read returns nothing are skipped. For example, bits 0 and 2 set give items
        /// (0,v0) and (2,v2). The fields are set directly, so nothing is written back or notified.
        /// </summary>
        public void GetSelectedIndicator()
        {
            IndicatorType indicator = WmiWrapper.GetIndicator(LedType);

            if (indicator >= IndicatorType.PowerState && indicator <= IndicatorType.Disable)
            {
                BitArray supportedControlItems = WmiWrapper.GetSupportedControlItems(LedType, indicator);
                List<ControlItem> controlItemsWithValue = new List<ControlItem>();

                for (byte i = 0; i < supportedControlItems.Count; i++)
                {
                    if (supportedControlItems[i] == true)
                    {
                        byte? controlItemVal = WmiWrapper.GetControlItemValue(LedType, indicator, i);
                        if (controlItemVal.HasValue)
                            controlItemsWithValue.Add(new ControlItem(i, controlItemVal.Value, true));
                    }
                }

                controlItemsWithValue.RemoveAll(item => item == null);

                _selectedIndicator = InitiatesIndicator(indicator, controlItemsWithValue);
                _controlItems = controlItemsWithValue;
            }
        }

        /// <summary>
        /// Builds the indicator from device values. SingleColor supports only HddActivity,
        /// PowerState and Disable; the other types return null for it. For power state it also
        /// copies the support flags and moves the slot to S0 when S0 is supported.
        /// </summary>
        public IIndicator InitiatesIndicator(IndicatorType selected, List<ControlItem> controlItems)
        {
            switch (selected)
            {
                case IndicatorType.Ethernet:
                    if (ColorType != ColorType.SingleColor)
                        return new EthernetIndicator_Multi(ColorType, controlItems);
                    break;
                case IndicatorType.HddActivity:
                    if (ColorType == ColorType.SingleColor)
                        return new HDDIndicator_Single(ColorType, controlItems);
                    else
                        return new HDDIndicator_Multi(ColorType, controlItems);

                case IndicatorType.PowerLimit:
                    if (ColorType != ColorType.SingleColor)
                        return new PowerLimitIndicator_Multi(ColorType, controlItems);
                    break;
                case IndicatorType.PowerState:
                    if (ColorType == ColorType.SingleColor)
                    {
                        PowerStateIndicator_Single single =
                            new PowerStateIndicator_Single(ColorType, controlItems);

                        S0Supported = single.S0Supported;
                        S3Supported = single.S3Supported;
                        ReadyModeSupported = false;
                        S5Supported = false;

                        if (S0Supported)
                        {
                            _currentPowerOption = PowerStateOptions.s0;
                        }

                        return single;
                    }
                    else
                    {
                        PowerStateIndicator_Multi multi =
                            new PowerStateIndicator_Multi(ColorType, controlItems);

                        S0Supported = multi.S0Supported;
                        S3Supported = multi.S3Supported;
                        ReadyModeSupported = multi.ReadyModeSupported;
                        S5Supported = multi.S5Supported;

                        if (S0Supported)
                        {
                            _currentPowerOption = PowerStateOptions.s0;
                        }

                        return multi;
                    }

                case IndicatorType.Software:
                    if (ColorType != ColorType.SingleColor)
                        return new SoftwareIndicator_Multi(ColorType, controlItems);
                    break;

                case IndicatorType.Wifi:
                    if (ColorType != ColorType.SingleColor)
                        return new WifiIndicator_Multi(ColorType, controlItems);
                    break;
                case IndicatorType.Disable:
                    return new DisableIndicator(ColorType);
            }

            return null;
        }

        /// <summary>
        /// Callback from every colour picker: applies the colour to the current power slot or
        /// indicator, which writes it to the device, then notifies, publishes and refreshes the
        /// bound properties.
        /// </summary>
        public void ColorChangeOccurred(Color color)
        {
            InitializeColor(color, CurrentPowerOption);
            RaisePropertyChanged("SelectedColor");
            RaisePropertyChanged("SelectedColors");

            if (_events != null)
                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);

            RefreshUi();
        }


        /// <summary>
        /// Builds candidate indicators from support bits plus a starting colour, with the same
        /// colour-type rules as InitiatesIndicator; only Disable also receives the support bits.
        /// </summary>
        private IIndicator GetIndicator(IndicatorType selected, BitArray controlItems, Color color)
        {
            switch (selected)
            {
                case IndicatorType.Ethernet:
                    if (ColorType != ColorType.SingleColor)
                        return new EthernetIndicator_Multi(ColorType, controlItems, color);
                    break;
                case IndicatorType.HddActivity:
                    if (ColorType == ColorType.SingleColor)
                        return new HDDIndicator_Single(ColorType, controlItems, color);
                    else
                        return new HDDIndicator_Multi(ColorType, controlItems, color);

                case IndicatorType.PowerLimit:
                    if (ColorType != ColorType.SingleColor)
                        return new PowerLimitIndicator_Multi(ColorType, controlItems, color);
                    break;
                case IndicatorType.PowerState:
                    if (ColorType == ColorType.SingleColor)
                        return new PowerStateIndicator_Single(ColorType, controlItems, color);

                    PowerStateIndicator_Multi multi = new PowerStateIndicator_Multi(ColorType, controlItems, color);
                    // Takes this LED's S0Supported from the candidate while it builds it; the
                    // active indicator is never a power state here.
                    S0Supported = multi.S0Supported;
                    return multi;
                
                case IndicatorType.Software:
                    if (ColorType != ColorType.SingleColor)
                        return new SoftwareIndicator_Multi(ColorType, controlItems, color);
                    break;
                case IndicatorType.Wifi:
                    if (ColorType != ColorType.SingleColor)
                        return new WifiIndicator_Multi(ColorType, controlItems, color);
                    break;
                case IndicatorType.Disable:
                    return new DisableIndicator(ColorType, controlItems);
            }

            return null;
        }

        /// <summary>
        /// Both the highlight and the unhighlight command run this toggle, so the state depends on
        /// how many times it was run rather than on which command ran.
        /// </summary>
        private void ToggleHighlight()
        {
            if (_lightup == LedType.Error)
            {
                _lightup = LedType;
            }
            else
            {
                _lightup = LedType.Error;
            }

            RaisePropertyChanged("Lightup");
        }

        /// <summary>
        /// Unknown LED types get an empty name.
        /// </summary>
        private string GetLedName()
        {
            switch (LedType)
            {
                case LedType.Eyes:
                    return LedConstants.EYES_NAME;

                case LedType.Front1:
                    return LedConstants.FRONT1_NAME;

                case LedType.Front2:
                    return LedConstants.FRONT2_NAME;

                case LedType.Front3:
                    return LedConstants.FRONT3_NAME;

                case LedType.Skull:
                    return LedConstants.SKULL_NAME;

                case LedType.PowerButton:
                    return LedConstants.POWER_BUTTON_NAME;

                case LedType.Hdd:
                    return "Hdd";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Merges SelectedBehavior and SelectedFrequency into the indicator's own list in place,
        /// then writes the whole list to the device. The default index is 0 for PowerState,
        /// HddActivity and Software, and 1 for Ethernet and PowerLimit; other types get none.
        /// </summary>
        private void UpdateControlItems()
        {
            if(SelectedIndicator.IndicatorType == IndicatorType.Wifi)
            {
                return;
            }

            List<ControlItem> items = SelectedIndicator.ControlItems;
            byte? index;
            switch (SelectedIndicator.IndicatorType)
            {
                case IndicatorType.PowerState:
                case IndicatorType.HddActivity:
                case IndicatorType.Wifi:
                case IndicatorType.Software:
                    index = 0;
                    break;
                case IndicatorType.Ethernet:
                case IndicatorType.PowerLimit:
                    index = 1;
                    break;
                default:
                    index = null;
                    break;
            }

            // The loop stops at the behaviour item, so only default-index items visited before it
            // are reset to 50, the same value as the 0x32 written in SetBehaviorAndFrequency. For
            // example, items [0,1,2] with behaviour at index 1 set item 0 to 50 and item 1 to the
            // behaviour value.
            bool found = false;
            foreach (ControlItem item in items)
            {
                if (_selectedBehavior != null && _selectedBehavior.Index == item.Index)
                {
                    item.Value = _selectedBehavior.Value;
                    found = true;
                    break;
                }
                else if (item.Index == index)
                {
                    item.Value = 50;
                }
            }

            // A missing behaviour or frequency is appended as the same object, so later in-place
            // edits such as Increase change the list entry directly.
            if (!found && _selectedBehavior != null)
            {
                items.Add(_selectedBehavior);
            }

            found = false;
            foreach (ControlItem item in items)
            {
                if (_selectedFrequency != null && _selectedFrequency.Index == item.Index)
                {
                    item.Value = _selectedFrequency.Value;
                    found = true;
                    break;
                }
            }

            if (!found && _selectedFrequency != null)
            {
                items.Add(_selectedFrequency);
            }

            ControlItems = new List<ControlItem>(items);
        }

        /// <summary>
        /// Finds the behaviour and frequency items for the indicator and power slot, first in the
        /// indicator's list and otherwise by reading the device. Power-state slots use offsets 1
        /// and 2 of their 6-byte block, and the block's first byte is set to 0x32. For example,
        /// ready mode on a multi LED uses behaviour 13, frequency 14 and writes 0x32 at 12.
        /// </summary>
        public void SetBehaviorAndFrequency()
        {
            List<ControlItem> cItems = SelectedIndicator.ControlItems;
            byte? behaviorByte = null;
            byte? frequencyByte = null;
            byte? psIndexToSet = null;

            switch (SelectedIndicator.IndicatorType)
            {
                case IndicatorType.PowerState:
                    // The single-colour variant has only S0 and S3, so every option other than S3,
                    // including none, uses the S0 block.
                    if (SelectedIndicator is PowerStateIndicator_Single)
                    {
                        if (CurrentPowerOption == PowerStateOptions.s3)
                        {
                            behaviorByte = 7;
                            frequencyByte = 8;
                            psIndexToSet = 6;
                        }
                        else
                        {
                            behaviorByte = 1;
                            frequencyByte = 2;
                            psIndexToSet = 0;
                        }
                    }
                    else
                    {
                        switch (CurrentPowerOption)
                        {
                            case PowerStateOptions.s3:
                                behaviorByte = 7;
                                frequencyByte = 8;
                                psIndexToSet = 6;
                                break;
                            case PowerStateOptions.readyMode:
                                behaviorByte = 13;
                                frequencyByte = 14;
                                psIndexToSet = 12;
                                break;
                            case PowerStateOptions.s5:
                                behaviorByte = 19;
                                frequencyByte = 20;
                                psIndexToSet = 18;
                                break;
                            default:
                                behaviorByte = 1;
                                frequencyByte = 2;
                                psIndexToSet = 0;
                                break;
                        }
                    }

                    // A match from the list is stored in the field directly, with no device write;
                    // only a value read from the device goes through the setter, which with an
                    // aggregator attached merges it and publishes.
                    if (behaviorByte != null)
                        _selectedBehavior = cItems.FirstOrDefault(i => i.Index == behaviorByte);

                    if (_selectedBehavior == null)
                    {
                        byte? controlItemValue = WmiWrapper.GetControlItemValue(LedType,
                            SelectedIndicator.IndicatorType, (byte)behaviorByte).GetValueOrDefault();
                        if (controlItemValue.HasValue)
                            SelectedBehavior = new ControlItem((byte)behaviorByte, controlItemValue.Value, true);
                    }

                    if (frequencyByte != null)
                        _selectedFrequency = cItems.FirstOrDefault(i => i.Index == frequencyByte);

                    if (_selectedFrequency == null)
                    {
                        byte? controlItemValue = WmiWrapper.GetControlItemValue(LedType,
                            SelectedIndicator.IndicatorType, (byte)frequencyByte).GetValueOrDefault();

                        if (controlItemValue.HasValue)
                            SelectedFrequency = new ControlItem((byte)frequencyByte, controlItemValue.Value, true);
                    }

                    if (psIndexToSet.HasValue)
                    {
                        WmiWrapper.SetControlItem(LedType, SelectedIndicator.IndicatorType, (byte)psIndexToSet, 0x32);
                    }
                    break;
                // Ethernet and PowerLimit keep their behaviour at index 0 and HddActivity at index
                // 4; none of these sets a frequency here, and other indicator types leave both
                // untouched.
                case IndicatorType.Ethernet:
                case IndicatorType.PowerLimit:
                    _selectedBehavior = cItems.FirstOrDefault(i => i.Index == 0);

                    if (_selectedBehavior == null)
                    {
                        byte? controlItemValue = WmiWrapper.GetControlItemValue(LedType,
                            SelectedIndicator.IndicatorType, 0).GetValueOrDefault();
                        if (controlItemValue.HasValue)
                            SelectedBehavior = new ControlItem(0, controlItemValue.Value, true);
                    }
                    break;
                case IndicatorType.HddActivity:
                    _selectedBehavior = cItems.FirstOrDefault(i => i.Index == 4);
                    if (_selectedBehavior == null)
                    {
                        byte? controlItemValue = WmiWrapper.GetControlItemValue(LedType,
                            SelectedIndicator.IndicatorType, 4).GetValueOrDefault();
                        if (controlItemValue.HasValue)
                            SelectedBehavior = new ControlItem(4, controlItemValue.Value, true);
                    }
                    break;
            }

            // Raised in every case because the fields above may have changed without going through
            // the setters.
            RaisePropertyChanged("SelectedBehavior");
            RaisePropertyChanged("SelectedFrequency");

            if (_events != null)
                _events.GetEvent<LedColorBehaviorChangeEvent>().Publish(this);
        }

        /// <summary>
        /// Re-announces every derived and bound property, for use after background loads or changes
        /// that bypass the setters.
        /// </summary>
        public void RefreshUi()
        {
            RaisePropertyChanged("SelectedColor");
            RaisePropertyChanged("SelectedColors");
            RaisePropertyChanged("SelectedIndicator");
            RaisePropertyChanged("IndicatorName");
            RaisePropertyChanged("SelectedBehavior");
            RaisePropertyChanged("SelectedFrequency");
            RaisePropertyChanged("CurrentPowerOption");
            RaisePropertyChanged("SupportedIndicators");
        }

        /// <summary>
        /// The copy is shallow: it shares the indicator, lists, pickers and services with the
        /// original, and its commands are the original's, whose delegates still act on the original
        /// instance.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
