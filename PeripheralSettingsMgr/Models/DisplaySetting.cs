/*
 * Holds one monitor's display adjustments (brightness, contrast, color temperature and red, green
 * and blue gamma values) with flags for which of them the monitor supports, and pushes changes out
 * through an optional delegate. Each value setter stores the value through Prism's SetProperty and
 * then invokes SetDisplay with the whole object, so any slider move re-applies the full setting;
 * the support-flag setters never call it. UpdateColor and UpdateColorTemperature refresh bound
 * values without the delegate, and ApplySettings invokes it once and then notifies the value
 * properties. Instances come from JSON through the attributed constructor, or from the
 * parameterless constructor, which marks values as unset with -1.
 */
using PeripheralSettingsMgr.Models.DisplayModes;
using Prism.Mvvm;

namespace PeripheralSettingsMgr.Models
{
    public class DisplaySetting : BindableBase
    {
        //
        //Locals
        //
        private bool _brightnessSupported;
        private double _brightness;

        private bool _contrastSupported;
        private double _contrast;

        private bool _colorTemperatureSupported;
        /// <summary>
        /// The enum and the numeric temperature mirror each other: the number is the enum cast to
        /// int, and both setters keep them in step.
        /// </summary>
        private ColorTemperatureType _colorTempType;
        private double _colorTemperature;

        private bool _gammaRampSupported;
        private double _red;
        private double _green;
        private double _blue;

        public struct RGB
        {
            public double Red;
            public double Green;
            public double Blue;
        }

        //
        //Properties
        //
        [Newtonsoft.Json.JsonIgnore] public MonitorDisplayModeProfile.MonitorSetDisplayDelegate SetDisplay { get; private set; }

        public bool BrightnessSupported
        {
            get { return _brightnessSupported; }
            set { SetProperty(ref _brightnessSupported, value); }
        }
        public double Brightness
        {
            get { return _brightness; }
            set
            {
                SetProperty(ref _brightness, value);
                // SetProperty's result is not checked, so SetDisplay runs even when the value did
                // not change; with a null delegate the value is only stored.
                SetDisplay?.Invoke(this);
            }
        }
        
        /// <summary>
        /// The slider bounds come from GammaRampControl constants and are kept out of JSON, since
        /// they are not per-instance state.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public double BrightnessMin { get { return GammaRampControl.MIN_BRIGHTNESS; } }
        [Newtonsoft.Json.JsonIgnore] public double BrightnessMax { get { return GammaRampControl.MAX_BRIGHTNESS; } }

        public bool ContrastSupported
        {
            get { return _contrastSupported; }
            set { SetProperty(ref _contrastSupported, value); }
        }
        public double Contrast
        {
            get { return _contrast; }
            set
            {
                SetProperty(ref _contrast, value);
                SetDisplay?.Invoke(this);
            }
        }
        
        [Newtonsoft.Json.JsonIgnore] public double ContrastMin { get { return GammaRampControl.MIN_CONTRAST; } }
        [Newtonsoft.Json.JsonIgnore] public double ContrastMax { get { return GammaRampControl.MAX_CONTRAST; } }

        public bool ColorTemperatureSupported
        {
            get { return _colorTemperatureSupported; }
            set { SetProperty(ref _colorTemperatureSupported, value); }
        }
        public ColorTemperatureType ColorTempType
        {
            get { return _colorTempType; }
            set
            {
                SetProperty(ref _colorTempType, value);
                // The numeric backing field is written directly and its notification is raised by
                // hand, so the ColorTemperature setter is not re-entered and SetDisplay is not
                // called from here.
                _colorTemperature = (int)_colorTempType;
                RaisePropertyChanged("ColorTemperature");
            }
        }
        public double ColorTemperature
        {
            get { return _colorTemperature; }
            set
            {
                SetProperty(ref _colorTemperature, value);
                // Casting back keeps the enum in step. For example, a slider value of 3.7
                // truncates to enum value 3, and the ColorTempType setter then rewrites
                // _colorTemperature to 3.0 and raises ColorTemperature again, so the stored number
                // ends up whole.
                ColorTempType = (ColorTemperatureType)_colorTemperature;
                SetDisplay?.Invoke(this);
            }
        }

        /// <summary>
        /// The color temperature slider spans the enum's numeric values 1 to 8, and the gamma color
        /// sliders span 0 to 255.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] public double ColorTempMin { get { return 1.0; } }
        [Newtonsoft.Json.JsonIgnore] public double ColorTempMax { get { return 8.0; } }
        [Newtonsoft.Json.JsonIgnore] public double ColorMin { get { return 0.0; } }
        [Newtonsoft.Json.JsonIgnore] public double ColorMax { get { return 255.0; } }
        

        public bool GammaRampSupported
        {
            get { return _gammaRampSupported; }
            set { SetProperty(ref _gammaRampSupported, value); }
        }
        public double Red
        {
            get { return _red; }
            set
            {
                SetProperty(ref _red, value);
                SetDisplay?.Invoke(this);
            }
        }
        public double Green
        {
            get { return _green; }
            set
            {
                SetProperty(ref _green, value);
                SetDisplay?.Invoke(this);
            }
        }
        public double Blue
        {
            get { return _blue; }
            set
            {
                SetProperty(ref _blue, value);
                SetDisplay?.Invoke(this);
            }
        }
        

        /// <summary>
        /// Constructor used by JSON (Newtonsoft) deserialization.
        /// </summary>
        /// <param name="capabilities"></param>
        /// <param name="brightness"></param>
        /// <param name="contrast"></param>
        /// <param name="colorTemperatureType"></param>
        /// <param name="red"></param>
        /// <param name="green"></param>
        /// <param name="blue"></param>
        /// <param name="setDisplay"></param>
        [Newtonsoft.Json.JsonConstructor] public DisplaySetting(MonitorCapabilities capabilities, double brightness,
            double contrast, ColorTemperatureType colorTemperatureType,
            double red, double green, double blue, MonitorDisplayModeProfile.MonitorSetDisplayDelegate setDisplay = null)
        {
            // Everything here is written to backing fields, bypassing the setters, so construction
            // raises no notifications and never invokes SetDisplay, even when a delegate is
            // passed.
            SetDisplay = setDisplay;

            //Set properties from arguments
            _brightnessSupported = capabilities.BrightnessSupported;
            _brightness = brightness;
            _contrast = contrast;
            _contrastSupported = capabilities.ContrastSupported;

            _colorTempType = colorTemperatureType;
            // The numeric temperature is derived from the enum argument rather than passed
            // separately.
            _colorTemperature = (int)colorTemperatureType;
            _colorTemperatureSupported = capabilities.ColorTemperatureSupported;

            _red = red;
            _green = green;
            _blue = blue;
            _gammaRampSupported = capabilities.GammaRampSupported;
        }

        /// <summary>
        /// Creates a DisplaySetting with all values set to invalid.
        /// </summary>
        public DisplaySetting()
        {
            //Set everything to invalid values
            _brightness = -1.0f;
            // The -1 values mark every numeric value as unset. The support flags stay false and
            // SetDisplay stays null, so the setters apply nothing until UpdateDisplayDelegate
            // supplies a delegate.
            _red = -1.0f;
            _green = -1.0f;
            _blue = -1.0f;
            _contrast = -1.0f;
            _colorTempType = ColorTemperatureType.MC_COLOR_TEMPERATURE_UNKNOWN;
        }

        /// <summary>
        /// Updates the display delegate.
        /// </summary>
        /// <param name="setDisplay"></param>
        public void UpdateDisplayDelegate(MonitorDisplayModeProfile.MonitorSetDisplayDelegate setDisplay)
        {
            // Replacing the delegate does not re-apply the current values; ApplySettings does
            // that.
            SetDisplay = setDisplay;
        }

        /// <summary>
        /// Updates the values specific to gamma ramp color sliders.
        /// </summary>
        /// <param name="Red"></param>
        /// <param name="Green"></param>
        /// <param name="Blue"></param>
        public void UpdateColor(double Red, double Green, double Blue)
        {
            _red = Red;
            _green = Green;
            _blue = Blue;
            // Raising property changed for the three sliders but not setting SetDisplay.
            RaisePropertyChanged("Red");
            // Unlike the setters, these notifications fire even when the values are unchanged.
            RaisePropertyChanged("Green");
            RaisePropertyChanged("Blue");
        }

        public void UpdateColorTemperature(double Temp)
        {
            // Only the number is set: ColorTempType keeps its old value until one of the two
            // temperature setters runs, and SetDisplay is not invoked.
            _colorTemperature = Temp;
            RaisePropertyChanged("ColorTemperature");
        }

        /// <summary>
        /// Manually apply the settings.
        /// </summary>
        public void ApplySettings()
        {
            SetDisplay?.Invoke(this);
            
            // These run after the delegate, so bindings re-read the values it just applied.
            // ColorTempType and the support flags are not re-announced.
            RaisePropertyChanged("Red");
            RaisePropertyChanged("Green");
            RaisePropertyChanged("Blue");
            RaisePropertyChanged("ColorTemperature");
            RaisePropertyChanged("Brightness");
            RaisePropertyChanged("Contrast");
        }
    }
}
